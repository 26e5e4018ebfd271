// Stand-in for UnityEngine.SceneManagement: LoadScene destroys the scene's objects at the end of
// the frame and builds the scene again with the builder the host registered (Engine.Start).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.sceneIndex }; }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
	}
}
