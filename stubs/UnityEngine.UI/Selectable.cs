// Stand-in for UnityEngine.UI.Selectable and ColorBlock: whether a control can be used and its
// tint colours (kept, not drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color selectedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock c;
				c.normalColor = new Color(1f, 1f, 1f, 1f);
				c.highlightedColor = new Color(0.9608f, 0.9608f, 0.9608f, 1f);
				c.pressedColor = new Color(0.7843f, 0.7843f, 0.7843f, 1f);
				c.selectedColor = new Color(0.9608f, 0.9608f, 0.9608f, 1f);
				c.disabledColor = new Color(0.7843f, 0.7843f, 0.7843f, 0.502f);
				c.colorMultiplier = 1f;
				c.fadeDuration = 0.1f;
				return c;
			}
		}
	}

	public class Selectable : UIBehaviour
	{
		bool m_Interactable = true;
		ColorBlock m_Colors = ColorBlock.defaultColorBlock;

		public Graphic targetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

		/// <summary>
		/// Reads only the interactable flag; Unity's Selectable also returns false when a parent
		/// CanvasGroup blocks interaction.
		/// </summary>
		public virtual bool IsInteractable() { return m_Interactable; }
	}
}
