using UnityEngine;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// A card's own animations: Present pulses it when it takes effect, BeDefeated fades it out.
/// </summary>
public class CardAnimation : MonoBehaviour {
	public float presentTime = 0.3f;

	public IEnumerator Present() {
		var scale = transform.localScale;
		var seq = new Sequence();
		seq.Append(HOTween.To(transform, presentTime / 2, "localScale", new Vector3(scale.x * 1.2f, scale.y * 1.2f, 1)));
		seq.Append(HOTween.To(transform, presentTime / 2, "localScale", scale));
		seq.Play();
		yield return StartCoroutine(seq.WaitForCompletion());
	}

	public IEnumerator BeDefeated() {
		yield return StartCoroutine(transform.FadeOut(0.3f, EaseType.EaseOutSine).WaitForCompletion());
	}
}
