using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs animation coroutines in parallel on one lasting object. boardAnim counts the animations
/// the board must wait for before its next phase (bodies raise and lower it).
/// </summary>
public class AnimHelper : SingletonAuto<AnimHelper> {
	public static int boardAnim = 0;

	/// <summary>
	/// Starts all at once and returns a Coroutine that ends when every one has ended.
	/// </summary>
	public static Coroutine PlayIEnumerators(params IEnumerator[] ienumerators) {
		return Instance.StartCoroutine(DoPlayIEnumerators(ienumerators));
	}

	/// <summary>
	/// The same as an enumerator; null entries (cards kept for a buff) are skipped.
	/// </summary>
	public static IEnumerator DoPlayIEnumerators(params IEnumerator[] ienumerators) {
		var running = new List<Coroutine>();
		foreach (var e in ienumerators) {
			if (e != null) {
				running.Add(Instance.StartCoroutine(e));
			}
		}
		foreach (var c in running) {
			yield return c;
		}
	}
}
