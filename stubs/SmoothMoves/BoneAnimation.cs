// Stands in for SmoothMoves (bone animation plug-in): which clip plays or is queued, clip states, bone transforms; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
	public class AnimationStateSM
	{
		public string name;
		public float speed = 1, length = 1, time;
		public bool loop;
	}

	public class BoneAnimation : MonoBehaviour
	{
		public Color mMeshColor = Color.white;
		// Names of the clips this model has; null: every name is a clip.
		public string[] clips;
		[NonSerialized] Dictionary<string, AnimationStateSM> states;
		[NonSerialized] public AnimationStateSM current;
		[NonSerialized] string queued;

		// Made on first use: 1 s long; idle and run clips loop, the others play once.
		public AnimationStateSM this[string clip]
		{
			get
			{
				if (states == null) states = new Dictionary<string, AnimationStateSM>();
				AnimationStateSM s;
				if (!states.TryGetValue(clip, out s))
					states[clip] = s = new AnimationStateSM { name = clip, loop = clip.StartsWith("idle") || clip.StartsWith("run") };
				return s;
			}
		}

		public bool isPlaying { get { return current != null; } }

		public bool IsPlaying(string clip) { return current != null && current.name == clip; }

		public bool AnimationClipExists(string clip) { return clips == null || Array.IndexOf(clips, clip) >= 0; }

		// A clip already playing goes on without restarting; anything queued is dropped.
		public void Play(string clip)
		{
			queued = null;
			if (IsPlaying(clip)) return;
			current = this[clip];
			current.time = 0;
		}

		public void CrossFade(string clip, float fadeLength) { Play(clip); }

		// Starts when the current clip reaches its end (at once when nothing plays).
		public void CrossFadeQueued(string clip, float fadeLength)
		{
			if (current == null) Play(clip); else queued = clip;
		}

		// The descendant of that name, made as a child when missing.
		public Transform GetBoneTransform(string bone)
		{
			foreach (var t in GetComponentsInChildren<Transform>(true))
				if (t.name == bone) return t;
			var go = new GameObject(bone);
			go.transform.SetParent(transform, false);
			return go.transform;
		}

		void Update()
		{
			if (current == null) return;
			current.time += Time.deltaTime * current.speed;
			if (current.time < current.length) return;
			if (queued != null)
			{
				current = this[queued];
				current.time = 0;
				queued = null;
			}
			else if (current.loop) current.time %= current.length;
			else current = null;
		}
	}
}
