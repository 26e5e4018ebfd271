// Stand-in for UnityEngine.UI.Image: the sprite shown and its fill amount.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public Sprite sprite;

		float m_FillAmount = 1f;

		/// <summary>Kept between 0 and 1.</summary>
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}
}
