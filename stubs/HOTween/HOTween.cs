// Stands in for Holoville.HOTween (tween engine): tweens fields or properties by reflection, advanced every frame by a hidden object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	/// <summary>
	/// Only six ease types here, of the many HOTween has.
	/// </summary>
	public enum EaseType { Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseOutQuad, EaseOutElastic }

	/// <summary>
	/// Only two values here; HOTween also has LateUpdate and FixedUpdate.
	/// </summary>
	public enum UpdateType { Update, TimeScaleIndependentUpdate }

	/// <summary>
	/// Empty here, whereas HOTween's TweenEvent passes the tween and its parameters to the
	/// callback.
	/// </summary>
	public class TweenEvent { }

	// What Tweener and Sequence share: timing, callbacks, play state.
	public abstract class TweenBase
	{
		public float duration;
		internal float delay, elapsed;
		internal UpdateType updateType;
		internal Action onUpdate, onComplete;
		internal Action<TweenEvent> onUpdateW;
		internal bool paused, started, isComplete, killed;

		internal bool ended { get { return isComplete || killed; } }

		public void Play() { paused = false; }

		public void Kill() { killed = true; }

		public IEnumerator WaitForCompletion()
		{
			while (!ended) yield return null;
		}

		// Moves to local time t (delay included); true once the tween is over.
		internal bool Goto(float t)
		{
			if (ended) return true;
			elapsed = t;
			if (t < delay) return false;
			float k = duration > 0 ? Math.Min(1, (t - delay) / duration) : 1;
			if (!Apply(k)) { killed = true; return true; }
			if (onUpdate != null) onUpdate();
			if (onUpdateW != null) onUpdateW(new TweenEvent());
			if (k < 1) return false;
			isComplete = true;
			if (onComplete != null) onComplete();
			return true;
		}

		// Sets the state at progress k (0..1); false when the target is gone.
		protected abstract bool Apply(float k);
	}

	public class TweenParms
	{
		internal List<PropTween> props = new List<PropTween>();
		internal EaseType ease = EaseType.EaseOutQuad;
		internal UpdateType upd;
		internal Action onUpdate, onComplete;
		internal Action<TweenEvent> onUpdateW;

		public TweenParms Prop(string name, object value) { return Prop(name, value, false); }
		public TweenParms Prop(string name, object value, bool relative)
		{
			props.Add(new PropTween { name = name, value = value, relative = relative });
			return this;
		}
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		public TweenParms OnUpdate(Action f) { onUpdate = f; return this; }
		public TweenParms OnUpdate(Action<TweenEvent> f) { onUpdateW = f; return this; }
		public TweenParms OnComplete(Action f) { onComplete = f; return this; }
		public TweenParms UpdateType(UpdateType type) { upd = type; return this; }
	}

	public class SequenceParms
	{
		internal Action onComplete;

		public SequenceParms OnComplete(Action f) { onComplete = f; return this; }
	}

	// One named field or property: start and end values kept as float arrays.
	internal class PropTween
	{
		public string name;
		public object value;
		public bool relative, from;
		FieldInfo field;
		PropertyInfo prop;
		Type type;
		float[] a, b;

		public void Start(object target)
		{
			Type t = target.GetType();
			field = t.GetField(name);
			if (field == null) prop = t.GetProperty(name);
			if (field == null && prop == null) throw new MissingMemberException(t.Name, name);
			type = field != null ? field.FieldType : prop.PropertyType;
			a = Arr(field != null ? field.GetValue(target) : prop.GetValue(target));
			b = Arr(value);
			if (relative) for (int i = 0; i < b.Length; i++) b[i] += a[i];
			if (from) { float[] c = a; a = b; b = c; }
		}

		public void Set(object target, float e)
		{
			float[] r = new float[a.Length];
			for (int i = 0; i < r.Length; i++) r[i] = a[i] + (b[i] - a[i]) * e;
			object v = Obj(type, r);
			if (field != null) field.SetValue(target, v); else prop.SetValue(target, v);
		}

		static float[] Arr(object o)
		{
			if (o is Vector3 v) return new[] { v.x, v.y, v.z };
			if (o is Vector2 w) return new[] { w.x, w.y };
			if (o is Color c) return new[] { c.r, c.g, c.b, c.a };
			if (o is Rect r) return new[] { r.x, r.y, r.width, r.height };
			return new[] { Convert.ToSingle(o) };
		}

		static object Obj(Type t, float[] f)
		{
			if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
			if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
			if (t == typeof(Color)) return new Color(f[0], f[1], f[2], f[3]);
			if (t == typeof(Rect)) return new Rect(f[0], f[1], f[2], f[3]);
			if (t == typeof(int)) return (int)Math.Round(f[0]);
			return Convert.ChangeType(f[0], t);
		}
	}

	public class Tweener : TweenBase
	{
		internal object target;
		internal List<PropTween> props;
		internal Func<float, float> ease;

		internal Tweener(object target, float duration, TweenParms p)
		{
			this.target = target;
			this.duration = duration;
			props = p.props;
			EaseType et = p.ease;
			ease = k => Ease(et, k);
			updateType = p.upd;
			onUpdate = p.onUpdate;
			onUpdateW = p.onUpdateW;
			onComplete = p.onComplete;
		}

		protected override bool Apply(float k)
		{
			if (target is UnityEngine.Object o && o == null) return false;
			if (!started) { started = true; foreach (var p in props) p.Start(target); }
			float e = ease(k);
			foreach (var p in props) p.Set(target, e);
			return true;
		}

		static float Ease(EaseType t, float k)
		{
			switch (t)
			{
			case EaseType.Linear: return k;
			case EaseType.EaseInSine: return 1 - MathF.Cos(k * MathF.PI / 2);
			case EaseType.EaseOutSine: return MathF.Sin(k * MathF.PI / 2);
			case EaseType.EaseInOutSine: return (1 - MathF.Cos(k * MathF.PI)) / 2;
			case EaseType.EaseOutElastic: return k >= 1 ? 1 : MathF.Pow(2, -10 * k) * MathF.Sin((k - 0.075f) * 2 * MathF.PI / 0.3f) + 1;
			default: return k * (2 - k);
			}
		}
	}

	// Tweens placed on a time line; created paused, Play starts it.
	public class Sequence : TweenBase
	{
		List<KeyValuePair<float, TweenBase>> items = new List<KeyValuePair<float, TweenBase>>();

		public Sequence() : this(null) { }

		public Sequence(SequenceParms p)
		{
			paused = true;
			if (p != null) onComplete = p.onComplete;
			HOTween.Add(this);
		}

		public void Append(TweenBase t) { Insert(duration, t); }

		public void AppendInterval(float interval) { duration += interval; }

		public void Insert(float time, TweenBase t)
		{
			HOTween.running.Remove(t);
			items.Insert(items.FindLastIndex(x => x.Key <= time) + 1, new KeyValuePair<float, TweenBase>(time, t));
			duration = Math.Max(duration, time + t.delay + t.duration);
		}

		protected override bool Apply(float k)
		{
			float t = k * duration;
			foreach (var it in items)
				if (t >= it.Key) it.Value.Goto(k >= 1 ? float.MaxValue : t - it.Key);
			return true;
		}
	}

	public static class HOTween
	{
		internal static List<TweenBase> running = new List<TweenBase>();
		static HOTweenUpdater updater;

		internal static void Add(TweenBase t)
		{
			if (updater == null)
			{
				running.Clear();
				var go = new GameObject("HOTween");
				UnityEngine.Object.DontDestroyOnLoad(go);
				updater = go.AddComponent<HOTweenUpdater>();
			}
			running.Add(t);
		}

		internal static void Step()
		{
			foreach (var t in running.ToArray())
			{
				try
				{
					float dt = t.updateType == UpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
					if (t.ended || !t.paused && t.Goto(t.elapsed + dt)) running.Remove(t);
				}
				catch { t.Kill(); throw; }
			}
		}

		/// <summary>
		/// Does nothing in this stub; the first tween added creates the hidden updater instead.
		/// HOTween's Init sets up its manager with these options.
		/// </summary>
		public static void Init(bool permanentInstance, bool renameInstance, bool allowOverwriteManager) { }

		/// <summary>
		/// Ignored in this stub, so tweens on the same property never cancel each other, unlike
		/// HOTween with its overwrite manager enabled.
		/// </summary>
		public static void EnableOverwriteManager(bool enable) { }

		public static Tweener To(object target, float duration, string prop, object value)
		{
			return To(target, duration, new TweenParms().Prop(prop, value));
		}

		public static Tweener To(object target, float duration, string prop, object value, bool relative)
		{
			return To(target, duration, new TweenParms().Prop(prop, value, relative));
		}

		public static Tweener To(object target, float duration, string prop, object value, bool relative, EaseType ease, float delay)
		{
			var t = To(target, duration, new TweenParms().Prop(prop, value, relative).Ease(ease));
			t.delay = delay;
			return t;
		}

		public static Tweener To(object target, float duration, TweenParms p)
		{
			var t = new Tweener(target, duration, p);
			Add(t);
			return t;
		}

		// Starts at value (added to the current one when relative) and swings back to the current value, fading out.
		public static Tweener Shake(object target, float duration, string prop, object value, bool relative, float amplitude, float period)
		{
			var t = To(target, duration, prop, value, relative);
			t.props[0].from = true;
			t.ease = k => 1 - (1 - k) * MathF.Cos(2 * MathF.PI * k * duration / period);
			return t;
		}

		// Kills the given tween or sequence, or every running tween of the given target.
		public static void Kill(object o)
		{
			if (o is TweenBase tb) { tb.Kill(); return; }
			foreach (var t in running)
				if (t is Tweener tw && tw.target == o) t.Kill();
		}
	}

	internal class HOTweenUpdater : MonoBehaviour
	{
		void Update() { HOTween.Step(); }
	}
}
