/*
 * Helpers for bone animations, scroll bars and fading. Fading works through alpha updaters:
 * closures that remember a renderer's alpha when made and, given a value from 0 to 1, set its
 * alpha to that fraction. GetAlphaUpdater joins one updater for every sprite and text under a
 * transform, and FadeOut drives it with a tween from 1 to 0.
 */
using UnityEngine;
using System;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;

public static class UIExtensions 
{
	/// <summary>
	/// Cross-fades only while an animation is playing; otherwise starts the new one directly.
	/// </summary>
	public static void PlayCrossFade(this SmoothMoves.BoneAnimation bone, string animName, float time = 0.1f)
	{
		if (bone.isPlaying) 
		{
			bone.CrossFade(animName, time);
		}
		else 
		{
			bone.Play(animName);
		}
	}
	
	/// <summary>
	/// reset treats the starting alpha as 1. With a starting alpha of 0.5, a value of 0.4 gives
	/// 0.2. The colour is captured here, so later RGB changes to the renderer are overwritten.
	/// </summary>
	public static Action<float> FadeOutSpriteRenderer(SpriteRenderer renderer, bool reset = false)
	{
		float origAlpha = reset ? 1 : renderer.color.a;
		Color color = renderer.color;
		return (float alpha) => { 
			color.a = alpha * origAlpha; 
			renderer.color = color; 
		};
	}
	
	public static Action<float> FadeOutTextMesh(TextMesh textMesh, bool reset = false)
	{
		float origAlpha = reset ? 1 : textMesh.color.a;
		Color color = textMesh.color;
		return (float alpha) => { 
			color.a = alpha * origAlpha; 
			textMesh.color = color; 
		};
	}
	
	public static Action<float> FadeOutTk2dSprite(tk2dBaseSprite sprite, bool reset = false)
	{
		float origAlpha = reset ? 1 : sprite.color.a;
		Color color = sprite.color;
		return (float alpha) => { 
			color.a = alpha * origAlpha; 
			sprite.color = color; 
		};
	}
	
	public static Action<float> FadeOutTk2dTextMesh(tk2dTextMesh textMesh, bool reset = false)
	{
		float origAlpha = reset ? 1 : textMesh.color.a;
		Color color = textMesh.color;
		return (float alpha) => { 
			color.a = alpha * origAlpha; 
			textMesh.color = color; 
		};
	}
	
	public static void UpdateScrollBar(this tk2dUIScrollableArea scrollableArea)
	{
		tk2dUIScrollbar scroll = scrollableArea.scrollBar;
		// The thumb is the visible share of the bar, capped at 20: a visible length of 10, content
		// of 40 and bar length of 30 give 7.5.
		float trackLength = Mathf.Min(20.0f, scrollableArea.VisibleAreaLength / scrollableArea.ContentLength * scroll.scrollBarLength);
		scroll.thumbLength = trackLength;
		tk2dSlicedSprite sprite = scroll.thumbTransform.GetComponent<tk2dSlicedSprite>();
		if (sprite != null)
		{
			// Sliced sprite dimensions are in pixels, so the world length is converted with the
			// camera's pixels-per-meter.
			sprite.dimensions = new Vector2(sprite.dimensions.x, trackLength * tk2dCamera.Instance.CameraSettings.orthographicPixelsPerMeter);
		}
	}

	/// <summary>
	/// Components are collected at call time; children added later are not covered. Returns a no-op
	/// delegate when none are found.
	/// </summary>
	public static Action<float> GetAlphaUpdater(Transform go, bool reset = false)
	{
		Action<float> updater = null;
		foreach (var renderer in go.GetComponentsInChildren<SpriteRenderer>())
		{
			updater += FadeOutSpriteRenderer(renderer, reset);
		}
		foreach (var text in go.GetComponentsInChildren<TextMesh>())
		{
			updater += FadeOutTextMesh(text, reset);
		}
		foreach (var sprite in go.GetComponentsInChildren<tk2dBaseSprite>())
		{
			updater += FadeOutTk2dSprite(sprite, reset);
		}
		foreach (var text in go.GetComponentsInChildren<tk2dTextMesh>())
		{
			updater += FadeOutTk2dTextMesh(text, reset);
		}
		if (updater == null)
		{
			updater = (a) => {};
		}
		return updater;
	}
	
	public static Tweener FadeOut(this Transform go, float duration, EaseType easeType = EaseType.EaseOutSine)
	{
		Action<float> updater = GetAlphaUpdater(go);

		FadeHelper helper = new FadeHelper { a = 1 };
		
		// The tween animates the helper's field and each update pushes its value through the
		// updater built when the fade started.
		return HOTween.To(helper, duration, new TweenParms()
			.Ease(easeType)
			.Prop("a", 0)
			.OnUpdate(delegate(TweenEvent data) { updater(helper.a); }));
	}
	
	public static IEnumerator PlayFadeOut(Transform go, float duration, EaseType easeType = EaseType.EaseOutSine)
	{
		// Runs the wait on the AnimHelper singleton, so the caller yields until the fade finishes.
		yield return Singleton<AnimHelper>.Instance.StartCoroutine(FadeOut(go, duration, easeType).WaitForCompletion());
	}
	
	/// <summary>
	/// A fresh updater reads the current alpha on every call, so without reset repeated calls
	/// compound: 0.5 twice leaves a quarter of the starting alpha.
	/// </summary>
	public static void UpdateAlpha(this Transform go, float value, bool reset = false)
	{
		Action<float> updater = GetAlphaUpdater(go, reset);
		updater(value);
	}
}

/// <summary>
/// Holds the value FadeOut tweens from 1 to 0.
/// </summary>
public class FadeHelper 
{
	public float a;
}
