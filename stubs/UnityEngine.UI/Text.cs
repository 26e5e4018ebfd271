// Stand-in for UnityEngine.UI.Text: a label's string and font size.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		protected string m_Text = string.Empty;

		public virtual string text
		{
			get { return m_Text; }
			// Unity stores null as the empty string.
			set { m_Text = value ?? string.Empty; }
		}

		public int fontSize = 14;
	}
}
