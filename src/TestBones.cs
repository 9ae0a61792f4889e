/*
 * Lines up every BoneAnimation in the scene 90 units apart on x; those with a "GD" bone are
 * shifted so that bone sits at their slot and play "idle01", others are only logged.
 */
using UnityEngine;
using SmoothMoves;

public class TestBones : MonoBehaviour 
{
	private void Start()
	{
		BoneAnimation[] animations = FindObjectsOfType<BoneAnimation>();
		for (int i=0; i<animations.Length; ++i)
		{
			if (animations[i].GetBoneTransform("GD") == null)
			{
				Debug.Log(animations[i].name);
				animations[i].transform.localPosition = new Vector3(i * 90, 0, 0);
				continue;
			}
			animations[i].transform.localPosition = -animations[i].GetBoneTransform("GD").localPosition
				+ new Vector3(i * 90, 0, 0);
			animations[i].Play("idle01");
		}
	}
}
