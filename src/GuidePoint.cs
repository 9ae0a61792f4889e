/*
 * A trigger point that holds parallel lists of pending actions and their guides. Apply stores the
 * object it was reached with, then runs at most one entry. While a guide is running, only that
 * guide's entry can run. Otherwise the first guide whose ShouldApply is true runs, becomes
 * GuideManager.guiding, and has its entry removed before the action is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class GuidePoint {
	public GameObject gameObject;
	public List<Action> guideActions = new List<Action>();
	public List<Guide> guides = new List<Guide>();
	
	public void Apply(GameObject go) {
		gameObject = go;

		if (guideActions == null || guideActions.Count == 0) {
			return;
		}

		int i = 0;
		if (GuideManager.Instance.guiding != null) {
			// A point reached while another guide is running does nothing unless that guide has an
			// entry here.
			i = guides.IndexOf(GuideManager.Instance.guiding);
			if (i < 0) {
				return;
			}
		} else {
			for(; i < guides.Count; ++i) {
				if (guides[i].ShouldApply()) {
					break;
				}
			}
			if (i >= guides.Count) {
				return;
			}
		}

		var action = guideActions[i];
		var guide = guides[i];
		GuideManager.Instance.guiding = guide;
		// Removing the entry before calling it keeps the indexes valid if the action adds new
		// entries, for example through NextGuideNode.
		guideActions.RemoveAt(i);
		guides.RemoveAt(i);

		action();
	}

	public void Add(GuidePage page, Guide guide) {
		Add(() => {
			page.gameObject.SetActive(true);
		}, guide);
	}

	public void Add(Action action, Guide guide) {
		guideActions.Add(action);
		guides.Add(guide);
	}
}
