/*
 * Sets the text of the assigned tk2dTextMesh when asked.
 */
using UnityEngine;

public class TextEffect : MonoBehaviour {
	public tk2dTextMesh textMesh;

	public void UpdateText(string text)
	{
		textMesh.text = text;
	}

}
