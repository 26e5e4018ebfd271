// Stand-in for the Standard Assets image effects NoiseAndScratches and Grayscale: plain camera
// components, nothing is rendered.
namespace UnityStandardAssets.ImageEffects
{
	public class NoiseAndScratches : UnityEngine.MonoBehaviour
	{
	}

	public class Grayscale : UnityEngine.MonoBehaviour
	{
		public float rampOffset;
	}
}
