// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the link to the game object,
// enabled, Invoke, coroutines and print. The engine (Engine.cs) sends the messages.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectValue;
		internal bool awoken, started;
		internal readonly List<Engine.Routine> routines = new List<Engine.Routine>();

		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public bool CompareTag(string t) { return gameObject.CompareTag(t); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue) return;
				enabledValue = value;
				Engine.EnabledChanged(this, value);
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { Engine.AddRoutine(this, Engine.InvokeAfter(this, methodName, time), methodName); }
		/// <summary>
		/// Unity throws for a repeat rate of 0 or less; this stub accepts it and then calls the
		/// method once a frame.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddRoutine(this, Engine.InvokeRepeating(this, methodName, time, repeatRate), methodName); }
		public void CancelInvoke() { routines.RemoveAll(r => r.invoke != null); }
		public void CancelInvoke(string methodName) { routines.RemoveAll(r => r.invoke == methodName); }
		public bool IsInvoking(string methodName) { return routines.Exists(r => r.invoke == methodName); }

		/// <summary>
		/// Starts even on an inactive game object: it runs to its first yield at once and then
		/// waits until the object is active. Unity logs an error and does not start it.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.AddRoutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Engine.Call(this, methodName)); }
		public void StopCoroutine(Coroutine routine) { routines.RemoveAll(r => r.handle == routine); }
		public void StopAllCoroutines() { routines.RemoveAll(r => r.invoke == null); }
	}

	public sealed class Coroutine
	{
		internal bool done;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
}
