// The small helpers the scene is built with: objects, components, and the reflective filler that
// gives every unset public link of a plain leaf type (texts, images, audio sources, sliding
// panels, child objects, art) an object of its own, named after the field.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Fill creates an object only for public link fields still empty, so links a caller sets before
/// filling are kept.
/// </summary>
public static class Kit
{
	/// <summary>
	/// Fill creates a child object for a field of any of these component types; fields of other
	/// component types stay null.
	/// </summary>
	static readonly HashSet<Type> leaves = new HashSet<Type> {
		typeof(Text), typeof(Image), typeof(Button), typeof(Toggle), typeof(TextMesh), typeof(AudioSource),
		typeof(AudioListener), typeof(AudioHighPassFilter), typeof(SpriteRenderer), typeof(MeshRenderer),
		typeof(ParticleSystem), typeof(Light), typeof(Rigidbody), typeof(Grayscale), typeof(NoiseAndScratches),
		typeof(SlidingTransform), typeof(PulseScale), typeof(RandomSoundTrigger), typeof(RotateSprite),
		typeof(RiggedWheel), typeof(TitleWheelSpin), typeof(MissionFlowIndicator),
	};

	public static GameObject Make(string name, Transform parent = null, bool active = true)
	{
		var g = new GameObject(name);
		// Passing false keeps the local position under the parent. The active state is set after
		// parenting.
		if (parent != null) g.transform.SetParent(parent, false);
		g.SetActive(active);
		return g;
	}

	public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
	{
		T c = Make(name, parent, active).AddComponent<T>();
		// A new AudioSource gets a silent clip named after its object before the fill.
		if (c is AudioSource source) source.clip = Clip(name);
		return Fill(c);
	}

	public static T Fill<T>(T c) where T : Component
	{
		// Only public instance fields are visited; properties and non-public fields are left
		// alone.
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			object value = f.GetValue(c);
			// Unity's overloaded comparison makes a destroyed object count as unset. A boxed
			// value-type field is never null, so such fields are always skipped.
			if (value is UnityEngine.Object o ? o != null : value != null) continue;
			Type t = f.FieldType;
			// Each new object is a child of the component's object and takes the field's name; for
			// example, a GameObject field named pivot gets a child "pivot".
			if (t == typeof(GameObject)) f.SetValue(c, Make(f.Name, c.transform));
			else if (t == typeof(Transform)) f.SetValue(c, Make(f.Name, c.transform).transform);
			else if (t == typeof(RectTransform)) f.SetValue(c, Make(f.Name, c.transform).AddComponent<RectTransform>());
			else if (t == typeof(Material)) f.SetValue(c, new Material { name = f.Name });
			else if (t == typeof(Sprite)) f.SetValue(c, new Sprite { name = f.Name });
			else if (t == typeof(AudioClip)) f.SetValue(c, Clip(f.Name));
			else if (leaves.Contains(t))
			{
				Component leaf = Make(f.Name, c.transform).AddComponent(t);
				f.SetValue(c, leaf);
				if (leaf is AudioSource source) source.clip = Clip(f.Name);
				// Leaves are filled in turn, so their own empty links get children one level
				// further down.
				Fill(leaf);
			}
		}
		return c;
	}

	/// <summary>A silent clip of two seconds.</summary>
	public static AudioClip Clip(string name) { return AudioClip.Create(name, 88200, 1, 44100, false); }

	public static Button Button(string name, Transform parent, UnityAction onClick)
	{
		Button b = Add<Button>(name, parent);
		b.onClick.AddListener(onClick);
		return b;
	}

	/// <summary>
	/// This adds to the existing listeners and returns the same component, so it can wrap an Add
	/// call inline.
	/// </summary>
	public static Button Wire(Button b, UnityAction onClick)
	{
		b.onClick.AddListener(onClick);
		return b;
	}

	public static Toggle Wire(Toggle t, UnityAction<bool> onChange)
	{
		t.onValueChanged.AddListener(onChange);
		return t;
	}

	/// <summary>A hold button: pointer down and up call the two handlers.</summary>
	public static EventTrigger Hold(GameObject g, Action down, Action up)
	{
		EventTrigger trigger = g.AddComponent<EventTrigger>();
		trigger.triggers.Add(Entry(EventTriggerType.PointerDown, down));
		trigger.triggers.Add(Entry(EventTriggerType.PointerUp, up));
		return trigger;
	}

	static EventTrigger.Entry Entry(EventTriggerType id, Action action)
	{
		var e = new EventTrigger.Entry { eventID = id };
		// The event data is dropped, since the handlers take no arguments.
		e.callback.AddListener(data => action());
		return e;
	}

	public static T[] Many<T>(string name, Transform parent, int count, Action<T, int> setUp = null) where T : Component
	{
		var list = new T[count];
		for (int i = 0; i < count; i++)
		{
			// Names are the base name plus the index, so "Slot" gives "Slot0", "Slot1", and so on.
			// setUp runs after Add has filled the component.
			list[i] = Add<T>(name + i, parent);
			if (setUp != null) setUp(list[i], i);
		}
		return list;
	}
}
