// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: a UI element's colour and whether it
// takes pointer hits. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		protected Color m_Color = Color.white;
		bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable = true;
	}
}
