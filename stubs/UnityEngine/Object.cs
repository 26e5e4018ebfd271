// Stand-in for UnityEngine.Object: names, Unity's null rule (a destroyed object equals null and
// is false), Instantiate (clones a whole hierarchy) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public int GetInstanceID() { return GetHashCode(); }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static implicit operator bool(Object o) { return Alive(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (!Alive(a) || !Alive(b)) return Alive(a) == Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		/// <summary>
		/// The delay t is ignored and this is handled exactly as the one-argument Destroy; Unity
		/// waits t seconds first.
		/// </summary>
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj); }
		public static void DontDestroyOnLoad(Object target) { }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = (T)Clone(original, null);
			Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

		// Copies the hierarchy with its components and their field values; links that point inside
		// the original hierarchy are pointed at the copy. The copy wakes at once if it is active.
		static Object Clone(Object original, Transform parent)
		{
			GameObject source = original is GameObject g ? g : ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyObject(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is Component c && !(c is Transform))
					CopyFields(pair.Key, c, map);
			copy.transform.SetParent(parent, false);
			copy.name = source.name + "(Clone)";
			Engine.WakeHierarchy(copy);
			return map[original];
		}

		static GameObject CopyObject(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name);
			map[source] = copy;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfValue = source.activeSelf;
			Transform from = source.transform, to = copy.transform;
			if (from is RectTransform) to = copy.AddComponent<RectTransform>();
			map[from] = to;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			if (from is RectTransform rf) ((RectTransform)to).sizeDelta = rf.sizeDelta;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in from.children.ToArray())
				CopyObject(child.gameObject, map).transform.SetParent(to, false);
			return copy;
		}

		/// <summary>
		/// Copies every instance field, private and unserialized ones too, of the component's own
		/// classes down to Component; value-type arrays and other non-Object references are shared
		/// with the original, not copied. Unity's Instantiate copies only serialized fields, so the
		/// others start at their defaults there.
		/// </summary>
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return o != null && map.TryGetValue(o, out Object n) ? n : value;
			if (value is Array a && !a.GetType().GetElementType().IsValueType)
			{
				Array c = (Array)a.Clone();
				for (int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
				return c;
			}
			if (value is IList l && value.GetType().IsGenericType && !(value is Array))
			{
				IList c = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in l) c.Add(Remap(item, map));
				return c;
			}
			return value;
		}
	}
}
