// Stand-in for the Unity engine loop itself: lifecycle messages, coroutines, Invoke, destroy, Instantiate,
// scene loading, input and the frame, driven by the console player (and tests) through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FixedStep = 0.02f;
		public static Action<int> SceneBuilder;
		public static event Action BetweenFrames;
		public static bool QuitRequested;

		internal static readonly List<GameObject> all = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<BoxCollider2D> colliders = new List<BoxCollider2D>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<(MonoBehaviour b, MethodInfo m, double at)> invokes = new List<(MonoBehaviour, MethodInfo, double)>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static bool building, anyDestroyed;
		static int pendingScene = -1, frame;
		static double fixedAcc;

		public static IEnumerable<GameObject> Roots => all.Where(g => !g.destroyed && g.transform.parentT == null && !g.asset).ToList();

		public static void Reset()
		{
			foreach (GameObject g in all) Kill(g, false);
			all.Clear(); behaviours.Clear(); colliders.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear();
			keys.Clear(); Input.held.Clear(); Input.heldBefore.Clear(); Input.mousePosition = Vector3.zero;
			Time.now = 0; Time.deltaTime = 0; fixedAcc = 0; frame = 0;
			pendingScene = -1; building = false; anyDestroyed = false; QuitRequested = false;
			BetweenFrames = null;
			PlayerPrefs.Forget();
			Advertisements.Advertisement.NextResult = Advertisements.ShowResult.Finished;
		}

		public static void LoadScene(int n) => pendingScene = n;

		public static GameObject Prefab(string name) => new GameObject(name) { asset = true };

		public static void PressKey(KeyCode key) => keys.Add(key);

		public static void MouseDown(Vector2 world)
		{
			Input.mousePosition = world;
			var seen = new HashSet<GameObject>();
			// Every object whose enabled box collider holds the point gets OnMouseDown, even where
			// colliders overlap. Unity sends it only to the collider that the camera ray hits
			// first.
			foreach (BoxCollider2D c in Hit(world))
				if (seen.Add(c.gameObject))
					foreach (Component comp in c.gameObject.components.ToArray())
						if (comp is MonoBehaviour b && b.isActiveAndEnabled && !b.destroyed) Call(b, M(b).OnMouseDown);
		}

		public static void SendToAll(string method, params object[] args)
		{
			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.destroyed || !b.awoken || !b.isActiveAndEnabled) continue;
				MethodInfo m = Find(b.GetType(), method, args.Length);
				if (m == null) continue;
				Call(b, m, m.GetParameters().Length == 0 ? null : args);
			}
		}

		public static void Frame(float dt)
		{
			frame++;
			Input.held.UnionWith(keys);
			keys.Clear();
			Time.now += dt;
			RunStarts();
			for (fixedAcc += dt; fixedAcc >= FixedStep - 1e-6; fixedAcc -= FixedStep)
			{
				Time.deltaTime = FixedStep;
				Each(m => m.FixedUpdate);
			}
			Time.deltaTime = dt;
			RunStarts();
			Each(m => m.Update);
			for (int i = 0; i < invokes.Count; i++)
			{
				var (b, m, at) = invokes[i];
				if (at > Time.now + 1e-9) continue;
				invokes.RemoveAt(i--);
				if (!b.destroyed) Call(b, m);
			}
			for (int i = 0, n = routines.Count; i < n; i++)
			{
				Coroutine c = routines[i];
				if (!c.done && c.frame != frame && Ready(c)) Step(c);
			}
			if (BetweenFrames != null) foreach (Delegate d in BetweenFrames.GetInvocationList()) Guard(d, (Action)d);
			for (int i = 0; i < doomed.Count; i++) DestroyNow(doomed[i]);
			doomed.Clear();
			if (pendingScene >= 0)
			{
				int n = pendingScene;
				pendingScene = -1;
				foreach (GameObject g in all.ToArray())
					if (!g.destroyed && g.transform.parentT == null && !g.keep && !g.asset) DestroyNow(g);
				building = true;
				try { SceneBuilder?.Invoke(n); }
				catch (Exception e) { Console.Error.WriteLine("Exception in scene builder " + n + ": " + e); }
				finally { building = false; }
				for (int i = 0; i < behaviours.Count; i++) Wake(behaviours[i]);
			}
			Input.heldBefore.Clear();
			Input.heldBefore.UnionWith(Input.held);
			Input.held.Clear();
			if (anyDestroyed)
			{
				anyDestroyed = false;
				all.RemoveAll(g => g.destroyed);
				behaviours.RemoveAll(b => b.destroyed);
				colliders.RemoveAll(c => c.destroyed);
			}
			routines.RemoveAll(c => c.done);
		}

		// ---- messages ----

		internal sealed class Messages
		{
			/// <summary>
			/// Unlike Unity, there is no slot here for LateUpdate or OnDestroy. Frames never call
			/// LateUpdate, and destroying an object never calls OnDestroy. Such methods run only
			/// when SendToAll names them.
			/// </summary>
			public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, OnDisable, OnMouseDown;
		}
		static readonly Dictionary<Type, Messages> msgCache = new Dictionary<Type, Messages>();
		static readonly Dictionary<(Type, string, int), MethodInfo> findCache = new Dictionary<(Type, string, int), MethodInfo>();

		static Messages M(MonoBehaviour b)
		{
			if (b.msgs != null) return b.msgs;
			Type t = b.GetType();
			if (!msgCache.TryGetValue(t, out Messages m))
			{
				m = new Messages();
				foreach (FieldInfo f in typeof(Messages).GetFields()) f.SetValue(m, Find(t, f.Name, 0));
				msgCache[t] = m;
			}
			return b.msgs = m;
		}

		/// <summary>The method of that name on the most derived type declaring it, any access; among overloads the
		/// one taking argc parameters, else one taking none.</summary>
		static MethodInfo Find(Type t, string name, int argc)
		{
			if (findCache.TryGetValue((t, name, argc), out MethodInfo r)) return r;
			for (Type k = t; r == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
			{
				MethodInfo[] ms = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethodDefinition).ToArray();
				if (ms.Length > 0)
					r = ms.FirstOrDefault(x => x.GetParameters().Length == argc) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
			}
			return findCache[(t, name, argc)] = r;
		}

		static void Call(MonoBehaviour b, MethodInfo m, object[] args = null)
		{
			if (m == null) return;
			try
			{
				object r = m.Invoke(b, args);
				if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator)) StartRoutine(b, e);
			}
			catch (Exception e)
			{
				Exception x = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
				Console.Error.WriteLine("Exception in " + b.GetType().Name + "." + m.Name + ": " + x);
			}
		}

		internal static void Guard(Delegate d, Action run)
		{
			try { run(); }
			catch (Exception e) { Console.Error.WriteLine("Exception in " + d.Method.DeclaringType?.Name + "." + d.Method.Name + ": " + e); }
		}

		static void Each(Func<Messages, MethodInfo> pick)
		{
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (!b.started || b.destroyed || !b.isActiveAndEnabled) continue;
				MethodInfo m = pick(M(b));
				if (m != null) Call(b, m);
			}
		}

		static void RunStarts()
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.started || !b.awoken || b.destroyed || !b.isActiveAndEnabled) continue;
				b.started = true;
				Call(b, M(b).Start);
			}
		}

		// ---- lifecycle ----

		internal static void Register(GameObject g) => all.Add(g);

		internal static void Added(Component c)
		{
			if (c is BoxCollider2D bc) colliders.Add(bc);
			if (c is MonoBehaviour b)
			{
				behaviours.Add(b);
				Wake(b);
			}
		}

		static void Wake(MonoBehaviour b)
		{
			if (building || b.destroyed || !b.gameObject.activeInHierarchy) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, M(b).Awake);
			}
			if (b.on && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
			{
				b.enabledCalled = true;
				Call(b, M(b).OnEnable);
			}
		}

		static void Sleep(MonoBehaviour b)
		{
			if (!b.enabledCalled) return;
			b.enabledCalled = false;
			Call(b, M(b).OnDisable);
		}

		static void Collect(GameObject g, List<MonoBehaviour> into)
		{
			foreach (Component c in g.components) if (c is MonoBehaviour b && !b.destroyed) into.Add(b);
			foreach (Transform t in g.transform.children.ToArray()) Collect(t.go, into);
		}

		/// <summary>After SetActive or SetParent: Awake/OnEnable or OnDisable (and coroutines stop) as the hierarchy's state changed.</summary>
		internal static void ActiveChanged(GameObject g, bool was)
		{
			bool now = g.activeInHierarchy;
			if (was == now || building) return;
			var list = new List<MonoBehaviour>();
			Collect(g, list);
			if (now) { foreach (MonoBehaviour b in list) Wake(b); return; }
			foreach (MonoBehaviour b in list) Sleep(b);
			for (int i = 0; i < routines.Count; i++) if (!routines[i].owner.gameObject.activeInHierarchy) routines[i].done = true;
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (b.on) Wake(b);
			else Sleep(b);
		}

		// ---- destroy ----

		internal static void DestroyLater(Object o)
		{
			if (!(o is null) && !o.destroyed) doomed.Add(o);
		}

		static void DestroyNow(Object o)
		{
			if (o is null || o.destroyed) return;
			if (o is GameObject g)
			{
				var list = new List<MonoBehaviour>();
				Collect(g, list);
				foreach (MonoBehaviour b in list) Sleep(b);
				g.transform.parentT?.children.Remove(g.transform);
				g.transform.parentT = null;
				Kill(g, true);
			}
			else if (o is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour b) Sleep(b);
				c.gameObject.components.Remove(c);
				c.destroyed = anyDestroyed = true;
			}
			else if (!(o is Component)) o.destroyed = true;
		}

		static void Kill(GameObject g, bool mark)
		{
			g.destroyed = true;
			anyDestroyed |= mark;
			foreach (Component c in g.components) c.destroyed = true;
			foreach (Transform t in g.transform.children) Kill(t.go, mark);
		}

		// ---- coroutines and Invoke ----

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Console.Error.WriteLine("StartCoroutine on inactive object " + owner.name + ": not started");
				return null;
			}
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			routines.Add(c);
			c.frame = frame;
			Step(c);
			return c;
		}

		static bool Ready(Coroutine c)
		{
			if (c.owner.destroyed) { c.done = true; return false; }
			switch (c.wait)
			{
				case WaitForSeconds _: return Time.now + 1e-9 >= c.until;
				case WWW w: return w.done;
				case Coroutine other: return other.done;
				default: return true;
			}
		}

		static void Step(Coroutine c)
		{
			c.frame = frame;
			while (c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Console.Error.WriteLine("Exception in " + c.owner.GetType().Name + " coroutine: " + e);
					break;
				}
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
				c.wait = y;
				if (y is WaitForSeconds s) c.until = Time.now + s.seconds;
				return;
			}
			c.done = true;
		}

		internal static void InvokeLater(MonoBehaviour b, string name, float t)
		{
			MethodInfo m = Find(b.GetType(), name, 0);
			if (m == null) Console.Error.WriteLine("Invoke: no parameterless " + b.GetType().Name + "." + name);
			else invokes.Add((b, m, Time.now + t));
		}

		// ---- raycast ----

		internal static List<BoxCollider2D> Hit(Vector2 p) =>
			colliders.Where(c => !c.destroyed && c.on && c.gameObject.activeInHierarchy && c.Holds(p)).ToList();

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3 pos, Quaternion rot, bool place)
		{
			// Only a GameObject can be cloned here. Passing a component throws the same "original
			// is null" ArgumentException, whereas Unity's Instantiate clones the component's
			// object and returns the matching component of the copy.
			GameObject src = original as GameObject ?? throw new ArgumentException("Instantiate: original is null");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component from, Component to)>();
			GameObject copy = CloneTree(src, map, pairs);
			copy._name = src._name + "(Clone)";
			if (place || src.transform.parentT != null)
			{
				copy.transform.position = place ? pos : src.transform.position;
				copy.transform.rotation = place ? rot : src.transform.rotation;
			}
			foreach (var (from, to) in pairs) CopyFields(from, to, map);
			if (!building)
			{
				var list = new List<MonoBehaviour>();
				Collect(copy, list);
				foreach (MonoBehaviour b in list) Wake(b);
			}
			return copy;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(src._name) { tag = src.tag, self = src.self };
			map[src] = g;
			map[src.transform] = g.transform;
			Transform st = src.transform, gt = g.transform;
			gt.localPosition = st.localPosition;
			gt.localRotation = st.localRotation;
			gt.localScale = st.localScale;
			if (st is RectTransform sr && gt is RectTransform gr) gr.sizeDelta = sr.sizeDelta;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				if (c is Behaviour cb) ((Behaviour)n).on = cb.on;
				map[c] = n;
				pairs.Add((c, n));
			}
			// Components join after the whole object exists; their lifecycle runs once everything is wired.
			foreach (var (from, to) in pairs) if (to.go == g) { g.components.Add(to); if (to is BoxCollider2D bc) colliders.Add(bc); if (to is MonoBehaviour mb) behaviours.Add(mb); }
			foreach (Transform child in st.children)
			{
				if (child.destroyed) continue;
				GameObject cg = CloneTree(child.go, map, pairs);
				cg.transform.parentT = gt;
				gt.children.Add(cg.transform);
			}
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		static readonly object Skip = new object();

		/// <summary>The fields Unity would serialize: for scripts the public non-static ones (not [NonSerialized],
		/// not readonly); for the engine's own components all of their own fields.</summary>
		static FieldInfo[] Fields(Type t)
		{
			if (fieldCache.TryGetValue(t, out FieldInfo[] fs)) return fs;
			var l = new List<FieldInfo>();
			for (Type k = t; k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != null; k = k.BaseType)
			{
				bool engine = k.Assembly == typeof(Engine).Assembly;
				// For scripts, private fields marked [SerializeField] are not copied, so the clone
				// keeps their initializer values. Unity does serialize such fields and copies them
				// on Instantiate.
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)) l.Add(f);
			}
			return fieldCache[t] = l.ToArray();
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				object v = CopyValue(f.GetValue(from), map);
				if (v != Skip) f.SetValue(to, v);
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object m) ? m : o;
				case string _: return v;
				case ValueType _: return v;
				case UnityEventBase e:
					{
						var n = (UnityEventBase)Activator.CreateInstance(v.GetType());
						// Every listener is carried over to the clone, including those added from
						// code with AddListener. Unity's Instantiate copies only persistent
						// listeners, so code-added listeners do not reach the clone.
						n.calls.AddRange(e.calls.Select(d => Rebind(d, map, 0)));
						return n;
					}
				case Array a when a.Rank == 1:
					{
						Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
						for (int i = 0; i < a.Length; i++) { object x = CopyValue(a.GetValue(i), map); n.SetValue(x == Skip ? null : x, i); }
						return n;
					}
				case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					{
						var n = (IList)Activator.CreateInstance(v.GetType());
						foreach (object e in list) { object x = CopyValue(e, map); n.Add(x == Skip ? null : x); }
						return n;
					}
			}
			// Fields of any other reference type, such as a [Serializable] class, are left as the
			// clone's constructor set them. Unity deep-copies serializable classes into the clone.
			return Skip;
		}

		/// <summary>A listener bound to an object of the cloned hierarchy (directly, or through a lambda's captured
		/// variables) is bound to its clone, as Unity's wired (persistent) listeners are.</summary>
		static Delegate Rebind(Delegate d, Dictionary<Object, Object> map, int depth)
		{
			object target = d.Target;
			if (target is Object o) return map.TryGetValue(o, out Object m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d;
			if (target == null || depth > 3 || !target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute))) return d;
			object copy = null;
			foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				object v = f.GetValue(target), n = v;
				if (v is Object fo && map.TryGetValue(fo, out Object fm)) n = fm;
				else if (v is Delegate fd) n = Rebind(fd, map, depth + 1);
				if (n == v) continue;
				copy ??= typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
				f.SetValue(copy, n);
			}
			return copy == null ? d : Delegate.CreateDelegate(d.GetType(), copy, d.Method);
		}
	}
}
