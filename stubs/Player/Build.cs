// Console player: helpers that build scene objects the way a Unity scene file would hold them
// (named objects, UI components with their usual children, Inspector-style wired events). No layout, no art.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PishtiPlayer
{
	public static class Make
	{
		/// <summary>A named object under parent (null = scene root), at local position (x,y), with an optional tag.</summary>
		public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, string tag = null)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent.transform);
			go.transform.localPosition = new Vector3(x, y, 0);
			if (tag != null) go.tag = tag;
			return go;
		}

		/// <summary>An object that starts inactive (e.g. a hidden panel or help screen).</summary>
		public static GameObject Hidden(string name, GameObject parent = null, float x = 0, float y = 0)
		{
			var go = Obj(name, parent, x, y);
			go.SetActive(false);
			return go;
		}

		public static Text Text(string name, GameObject parent, string text = "", float x = 0, float y = 0)
		{
			var t = Obj(name, parent, x, y).AddComponent<Text>();
			t.text = text;
			return t;
		}

		public static Image Image(string name, GameObject parent, float x = 0, float y = 0, Sprite sprite = null)
		{
			var i = Obj(name, parent, x, y).AddComponent<Image>();
			if (sprite != null) i.sprite = sprite;
			return i;
		}

		/// <summary>A button (with its child "Text") whose onClick calls the given action, e.g. () => screen.exit().</summary>
		public static Button Button(string name, GameObject parent, Action onClick, string label = "", float x = 0, float y = 0)
		{
			var go = Obj(name, parent, x, y);
			go.AddComponent<Image>();
			var b = go.AddComponent<Button>();
			Text("Text", go, label);
			if (onClick != null) b.onClick.AddListener(() => onClick());
			return b;
		}

		/// <summary>A toggle (with its child "Label") whose onValueChanged calls the given action.</summary>
		public static Toggle Toggle(string name, GameObject parent, Action<bool> onChange = null, string label = "", float x = 0, float y = 0)
		{
			var t = Obj(name, parent, x, y).AddComponent<Toggle>();
			Text("Label", t.gameObject, label);
			if (onChange != null) t.onValueChanged.AddListener(v => onChange(v));
			return t;
		}

		/// <summary>Toggles of one ToggleGroup (one always on): turning one on turns the others off first, then calls onOn(its index).</summary>
		public static void Group(Action<int> onOn, params Toggle[] toggles)
		{
			for (int i = 0; i < toggles.Length; i++)
			{
				int k = i;
				toggles[k].onValueChanged.AddListener(v =>
				{
					if (!v)
					{
						if (!System.Array.Exists(toggles, o => o.isOn)) toggles[k].isOn = true; // the group keeps one on
						return;
					}
					foreach (var o in toggles) if (o != toggles[k]) o.isOn = false;
					onOn(k);
				});
			}
		}

		/// <summary>An input field (children "Text" and "Placeholder") whose onEndEdit calls the given action.</summary>
		public static InputField Input(string name, GameObject parent, Action<string> onEndEdit = null, float x = 0, float y = 0)
		{
			var go = Obj(name, parent, x, y);
			go.AddComponent<Image>();
			var f = go.AddComponent<InputField>();
			Text("Text", go);
			f.placeholder = Text("Placeholder", go);
			if (onEndEdit != null) f.onEndEdit.AddListener(s => onEndEdit(s));
			return f;
		}

		public static Slider Slider(string name, GameObject parent, Action<float> onChange = null, float x = 0, float y = 0)
		{
			var s = Obj(name, parent, x, y).AddComponent<Slider>();
			if (onChange != null) s.onValueChanged.AddListener(v => onChange(v));
			return s;
		}
	}
}
