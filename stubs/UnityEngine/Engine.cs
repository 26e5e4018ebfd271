// Stand-in for the Unity player itself: the scene's objects, the lifecycle messages (Awake,
// OnEnable, Start, OnDisable), the player loop at 60 frames a second (FixedUpdate and contacts,
// mouse messages, Update, Invoke and coroutines, LateUpdate, OnGUI) and scene loading.
// The host (example/) registers the scene builder, loads the scene and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float frameTime = 1f / 60f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static Action<int> builder;
		static int pendingScene = -1;
		static GameObject pressed;
		static bool building;
		internal static int sceneIndex;

		/// <summary>Every object of the scene, active or not, in the order they were made.</summary>
		public static GameObject[] Objects { get { return objects.ToArray(); } }

		/// <summary>The world object under the pointer (the host's click); it gets the OnMouse messages.</summary>
		public static GameObject mouseTarget;

		/// <summary>Starts the player: PlayerPrefs from their file, the clock at zero, scene 0 loaded.</summary>
		public static void Start(Action<int> sceneBuilder)
		{
			builder = sceneBuilder;
			PlayerPrefs.Open();
			Time.Reset();
			Input.Reset();
			GUI.clicked = null;
			mouseTarget = pressed = null;
			Load(0);
		}

		public static void Quit()
		{
			PlayerPrefs.Save();
			Clear();
		}

		internal static void RequestScene(int index) { pendingScene = index; }

		static void Clear()
		{
			foreach (GameObject g in objects.ToArray()) DestroyNow(g);
			objects.Clear();
			toDestroy.Clear();
			contacts.Clear();
		}

		static void Load(int index)
		{
			Clear();
			sceneIndex = index;
			building = true;
			try { builder(index); }
			finally { building = false; }
			Wake(objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList());
		}

		public static void Run(float seconds)
		{
			for (int i = Mathf.RoundToInt(seconds / frameTime); i > 0; i--) Frame();
		}

		public static void Frame()
		{
			Time.BeginFrame();
			Input.BeginFrame();
			StartPending();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				Send(Behaviours(), "FixedUpdate");
				Time.inFixedStep = false;
				Contacts();
			}
			MouseMessages();
			StartPending();
			Send(Behaviours(), "Update");
			StepRoutines();
			Send(Behaviours(), "LateUpdate");
			GUI.drawn.Clear();
			Send(Behaviours(), "OnGUI");
			GUI.clicked = null;
			foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
			toDestroy.Clear();
			if (pendingScene >= 0)
			{
				int index = pendingScene;
				pendingScene = -1;
				Load(index);
			}
		}

		// ---- lifecycle ----

		internal static void Register(GameObject g) { objects.Add(g); }

		internal static void Added(Component c)
		{
			SerializerDefaults(c);
			if (!building && c.gameObject.activeInHierarchy) Wake(new List<Component> { c });
		}

		internal static void WakeHierarchy(GameObject g)
		{
			if (!building && g.activeInHierarchy) Wake(Hierarchy(g).Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList());
		}

		internal static void ActiveChanged(GameObject g, bool active)
		{
			if (building) return;
			List<Component> list = Subtree(g).SelectMany(o => o.components).ToList();
			if (active) Wake(list);
			else
			{
				foreach (Component c in list)
				{
					c.routines.RemoveAll(r => r.invoke == null);
					if (c.awoken && c is Behaviour b && b.enabled) Call(c, "OnDisable");
				}
			}
		}

		internal static void EnabledChanged(Behaviour b, bool enabled)
		{
			if (!building && b.awoken && b.gameObject.activeInHierarchy) Call(b, enabled ? "OnEnable" : "OnDisable");
		}

		static void Wake(List<Component> list)
		{
			var woken = new List<Component>();
			foreach (Component c in list)
			{
				if (c.awoken || c.destroyed) continue;
				c.awoken = true;
				woken.Add(c);
				Call(c, "Awake");
			}
			foreach (Component c in list)
				if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
		}

		// The objects whose activity follows g's: g and its children that are active themselves.
		static IEnumerable<GameObject> Subtree(GameObject g)
		{
			yield return g;
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					foreach (GameObject o in Subtree(child.gameObject)) yield return o;
		}

		static IEnumerable<GameObject> Hierarchy(GameObject g)
		{
			yield return g;
			foreach (Transform child in g.transform.children.ToArray())
				foreach (GameObject o in Hierarchy(child.gameObject)) yield return o;
		}

		// Unity's serializer gives public array, List and string fields an empty value, and
		// serializable classes an instance.
		static void SerializerDefaults(Component c)
		{
			// Unity's serializer also fills private fields marked [SerializeField] and leaves
			// [NonSerialized] ones unset. This stub looks only at public instance fields and
			// ignores both attributes.
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.GetValue(c) != null || f.IsInitOnly) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}

		internal static void Destroy(Object o)
		{
			if (o && !toDestroy.Contains(o)) toDestroy.Add(o);
		}

		static void DestroyNow(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToArray()) DestroyNow(c);
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				objects.Remove(g);
			}
			else if (o is Component c)
			{
				if (c.awoken && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
				if (c.awoken) Call(c, "OnDestroy");
				c.routines.Clear();
			}
			o.destroyed = true;
		}

		// ---- messages ----

		static List<Behaviour> Behaviours()
		{
			var list = new List<Behaviour>();
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components)
						if (c is Behaviour b && b.enabled && b.awoken) list.Add(b);
			return list;
		}

		static void StartPending()
		{
			foreach (Behaviour b in Behaviours())
			{
				if (b.started || !b.isActiveAndEnabled || b.destroyed) continue;
				b.started = true;
				if (Call(b, "Start") is IEnumerator e && b is MonoBehaviour m) m.StartCoroutine(e);
			}
		}

		static void Send(List<Behaviour> list, string message, params object[] args)
		{
			foreach (Behaviour b in list)
				if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, message, args);
		}

		static MethodInfo Method(Type type, string name, int argCount)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
			return methods[(type, name)] = m;
		}

		/// <summary>Calls a message on one component, as Unity does: a thrown exception is logged.</summary>
		public static object Call(Component c, string name, params object[] args)
		{
			// The method is found by name and argument count alone. A message declared without its
			// parameter, such as OnCollisionEnter(), is therefore not called when an argument is
			// passed, unlike Unity, which allows that parameter to be left out.
			MethodInfo m = Method(c.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		/// <summary>Sends a message to every MonoBehaviour on a game object, enabled or not.</summary>
		public static void SendMessage(GameObject g, string name, params object[] args)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Call(c, name, args);
		}

		// ---- contacts: the plain stand-in for physics ----

		static void Contacts()
		{
			// Every collider is treated as a sphere of worldRadius around worldCenter, and any
			// overlapping pair counts even with no Rigidbody on either side. Unity uses the real
			// shapes and needs a Rigidbody on at least one of the two.
			Collider[] all = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (a.gameObject == b.gameObject || (ra != null && ra == rb)) continue;
					if ((a.worldCenter - b.worldCenter).sqrMagnitude > Mathf.Pow(a.worldRadius + b.worldRadius, 2)) continue;
					now.Add((a, b));
				}
			HashSet<(Collider, Collider)> before = contacts;
			contacts = now;
			// Only OnTriggerEnter, OnTriggerStay and OnCollisionEnter are sent here. Unity also
			// sends OnCollisionStay while a contact lasts and OnTriggerExit or OnCollisionExit
			// when it ends.
			foreach ((Collider a, Collider b) in now)
			{
				if (!a || !b || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
				bool first = !before.Contains((a, b));
				if (a.isTrigger || b.isTrigger)
				{
					if (first) { Touch(a, "OnTriggerEnter", b); Touch(b, "OnTriggerEnter", a); }
					if (a && b) { Touch(a, "OnTriggerStay", b); Touch(b, "OnTriggerStay", a); }
				}
				else if (first)
				{
					Touch(a, "OnCollisionEnter", new Collision(b));
					Touch(b, "OnCollisionEnter", new Collision(a));
				}
			}
		}

		static void Touch(Collider target, string message, object arg)
		{
			if (!target || !target.gameObject.activeInHierarchy) return;
			SendMessage(target.gameObject, message, arg);
			Rigidbody body = target.attachedRigidbody;
			if (body != null && body.gameObject != target.gameObject) SendMessage(body.gameObject, message, arg);
		}

		// ---- the pointer on world objects ----

		static void MouseMessages()
		{
			// The host picks the target rather than a raycast against colliders, and OnMouseEnter,
			// OnMouseExit and OnMouseDrag are never sent, unlike Unity.
			GameObject target = mouseTarget != null && mouseTarget.activeInHierarchy ? mouseTarget : null;
			if (target != null) SendMessage(target, "OnMouseOver");
			if (Input.GetMouseButtonDown(0) && target != null)
			{
				pressed = target;
				SendMessage(target, "OnMouseDown");
			}
			if (Input.GetMouseButtonUp(0) && pressed != null)
			{
				GameObject p = pressed;
				pressed = null;
				SendMessage(p, "OnMouseUp");
				if (p == target) SendMessage(p, "OnMouseUpAsButton");
			}
		}

		// ---- Invoke and coroutines ----

		internal sealed class Routine
		{
			public MonoBehaviour owner;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public string invoke;
			public Coroutine handle = new Coroutine();
			public float waitUntil;
			public Coroutine waitFor;
		}

		internal static Coroutine AddRoutine(MonoBehaviour owner, IEnumerator e, string invoke)
		{
			var r = new Routine { owner = owner, invoke = invoke };
			r.stack.Push(e);
			owner.routines.Add(r);
			if (!Step(r)) owner.routines.Remove(r);
			return r.handle;
		}

		internal static IEnumerator InvokeAfter(MonoBehaviour owner, string method, float time)
		{
			yield return new WaitForSeconds(time);
			Call(owner, method);
		}

		internal static IEnumerator InvokeRepeating(MonoBehaviour owner, string method, float time, float rate)
		{
			yield return new WaitForSeconds(time);
			while (true)
			{
				Call(owner, method);
				yield return new WaitForSeconds(rate);
			}
		}

		// Runs a routine to its next yield; false once it has ended.
		static bool Step(Routine r)
		{
			while (r.stack.Count > 0)
			{
				IEnumerator e = r.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); more = false; }
				if (!more) { r.stack.Pop(); continue; }
				object y = e.Current;
				// Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate among them,
				// falls through to a one-frame wait that resumes after the next Update. Unity
				// resumes those at the end of the current frame or after the next FixedUpdate.
				if (y is WaitForSeconds w) r.waitUntil = Time.time + w.seconds;
				else if (y is Coroutine c) r.waitFor = c;
				else if (y is IEnumerator inner) { r.stack.Push(inner); continue; }
				return true;
			}
			r.handle.done = true;
			return false;
		}

		static void StepRoutines()
		{
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components.ToArray())
					foreach (Routine r in c.routines.ToArray())
					{
						if (c.destroyed || !c.routines.Contains(r)) continue;
						if (r.invoke == null && !g.activeInHierarchy) continue;
						if (Time.time < r.waitUntil || (r.waitFor != null && !r.waitFor.done)) continue;
						r.waitFor = null;
						if (!Step(r)) c.routines.Remove(r);
					}
		}
	}
}
