// Stand-in for UnityEngine.GUI (immediate-mode OnGUI): nothing is drawn; a button returns true
// in the frame the host clicks its label, and what was drawn is kept for the host to show.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		/// <summary>The label of the button the host clicks in this frame.</summary>
		public static string clicked;
		/// <summary>The buttons and labels drawn in the last OnGUI pass.</summary>
		public static readonly List<string> drawn = new List<string>();
		public static Color color = Color.white;

		public static bool Button(Rect position, string text)
		{
			drawn.Add("[" + text + "]");
			return text == clicked;
		}

		public static void Label(Rect position, string text) { if (!drawn.Contains(text)) drawn.Add(text); }
	}
}
