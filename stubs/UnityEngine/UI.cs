// Stand-in for Unity's UnityEngine.UI widgets and UnityEngine.Events: state and events only, nothing drawn.
// A listener that throws is logged to stderr and the others still run (Unity's event system logs and goes on).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		internal List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) Engine.Guard(a, () => a()); }
	}

	public class UnityEvent<T0>
	{
		internal List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) Engine.Guard(a, () => a(arg0)); }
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

	public class Selectable : Behaviour { public bool interactable = true; }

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
		public float minValue, maxValue = 1;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		/// <summary>Clamped to [minValue, maxValue]; a change fires onValueChanged.</summary>
		public float value
		{
			get => v;
			set
			{
				float n = System.Math.Clamp(value, minValue, System.Math.Max(minValue, maxValue));
				if (n == v) return;
				v = n;
				onValueChanged.Invoke(n);
			}
		}
	}
}
