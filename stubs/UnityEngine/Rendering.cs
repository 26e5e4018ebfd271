// Stand-in for Unity's rendering objects, none of which draw anything: Light, Material,
// Renderer / MeshRenderer / SpriteRenderer, Sprite and TextMesh.
using System;

namespace UnityEngine
{
	public class Light : Behaviour
	{
		public float intensity = 1f;
		public Color color = Color.white;
		public float range = 10f;
	}

	public class Material : Object
	{
		public Color color = Color.white;
		internal Renderer instanceOwner;   // the renderer whose .material(s) made this copy

		public Material() { }

		/// <summary>A copy of source.</summary>
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
		}
	}

	/// <summary>Unity's Renderer: shared materials per slot; .material/.materials hand out this
	/// renderer's own copies the first time, as Unity does.</summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;

		// Never changed in place, so an Instantiate copy that shares the array stays separate.
		Material[] slots = new Material[0];

		public Material sharedMaterial
		{
			get { return slots.Length > 0 ? slots[0] : null; }
			set
			{
				Material[] s = slots.Length > 0 ? (Material[])slots.Clone() : new Material[1];
				s[0] = value;
				slots = s;
			}
		}

		/// <summary>A copy of the slots; assigning replaces them.</summary>
		public Material[] sharedMaterials
		{
			get { return (Material[])slots.Clone(); }
			set { slots = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>The first slot as this renderer's own copy (made on first use).</summary>
		public Material material
		{
			get
			{
				if (slots.Length == 0) return null;
				Material[] s = (Material[])slots.Clone();
				s[0] = Own(s[0]);
				slots = s;
				return s[0];
			}
			set { sharedMaterial = value; }
		}

		/// <summary>All slots as this renderer's own copies (made on first use).</summary>
		public Material[] materials
		{
			get
			{
				Material[] s = (Material[])slots.Clone();
				for (int i = 0; i < s.Length; i++) s[i] = Own(s[i]);
				slots = s;
				return (Material[])s.Clone();
			}
			set { sharedMaterials = value; }
		}

		Material Own(Material m)
		{
			if (m == null || ReferenceEquals(m.instanceOwner, this)) return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			copy.instanceOwner = this;
			return copy;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
		public bool flipY;
	}

	public sealed class Sprite : Object { }

	/// <summary>Unity's 3D text: text and colour only.</summary>
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
	}
}
