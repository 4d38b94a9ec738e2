// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour (lifecycle driven by Engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal string _name = "";

		public virtual string name => _name;

		// A destroyed object equals null, as in Unity.
		static bool Dead(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();

		public static void Destroy(Object obj) => Engine.DestroyLater(obj);
		/// <summary>
		/// Only a GameObject target is marked; a Component passed here is ignored, whereas Unity
		/// keeps the component's GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { if (target is GameObject g) g.keep = true; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation, true);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, default, default, false);
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset, keep, self = true;
		public Transform transform { get; }
		public string tag { get; set; } = "Untagged";

		public GameObject(string name)
		{
			_name = name;
			// Every GameObject gets a RectTransform here, while Unity gives a plain Transform to
			// one that is not a UI object.
			transform = new RectTransform();
			transform.go = this;
			components.Add(transform);
			Engine.Register(this);
		}

		public bool activeSelf => self;
		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT)
				{
					if (!t.go.self) return false;
					if (t.parentT == null) return !t.go.asset;
				}
				return false;
			}
		}

		public void SetActive(bool value)
		{
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			Engine.ActiveChanged(this, was);
		}

		public bool CompareTag(string t) => tag == t;

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return default;
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (Component c in components) if (c is T t && !c.destroyed) l.Add(t);
			return l.ToArray();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		internal Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}

		/// <summary>
		/// Any tag string is compared as it is, and a tag with no match gives null; Unity throws
		/// for a tag that is not defined.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject g in Engine.all) if (!g.destroyed && g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name => go?._name;
		public string tag => go.tag;
		public bool CompareTag(string t) => go.tag == t;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
	}

	public class Behaviour : Component
	{
		internal bool on = true;
		public bool enabled
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				if (this is MonoBehaviour m) Engine.EnabledChanged(m);
			}
		}
		internal bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enabledCalled, started;
		internal Engine.Messages msgs;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
		public void Invoke(string methodName, float time) => Engine.InvokeLater(this, methodName, time);
	}

	/// <summary>A running routine; yielding it waits until it ends.</summary>
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double until;
		internal int frame;
		internal bool done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class HideInInspector : Attribute { }
}
