// Stand-in for Unity's UnityEngine.UI widgets and UnityEngine.Events: state and events only, nothing drawn.
// A listener that throws is logged to stderr and the others still run (Unity's event system logs and goes on).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public abstract class UnityEventBase { internal readonly List<Delegate> calls = new List<Delegate>(); }

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(Action call) => calls.Add(call);
		public void Invoke() { foreach (Action a in calls.ToArray()) Engine.Guard(a, a); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(Action<T0> call) => calls.Add(call);
		public void Invoke(T0 arg0) { foreach (Action<T0> a in calls.ToArray()) Engine.Guard(a, () => a(arg0)); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour { public Color color = Color.white; }
	public class Text : Graphic { public string text = ""; }
	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class Selectable : Behaviour { }

	public class Button : Selectable { public UnityEvent onClick = new UnityEvent(); }

	public class Toggle : Selectable
	{
		bool on;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		/// <summary>Setting a new value fires onValueChanged.</summary>
		public bool isOn
		{
			get => on;
			set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
		}
	}

	public class InputField : Selectable
	{
		public string text = "";
		public Graphic placeholder;
		public UnityEvent<string> onEndEdit = new UnityEvent<string>();
	}

	public class Slider : Selectable
	{
		float v;
		public float maxValue = 1;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		/// <summary>Clamped to [0, maxValue]; a change fires onValueChanged.</summary>
		public float value
		{
			get => v;
			set
			{
				float n = Math.Clamp(value, 0, Math.Max(0, maxValue));
				if (n == v) return;
				v = n;
				onValueChanged.Invoke(n);
			}
		}
	}
}
