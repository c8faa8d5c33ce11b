// Stand-in for UnityEngine.SceneManagement's SceneManager.LoadScene: at the start of the next frame it runs what the
// host registered for that name (UnityHost.RegisterScene), else nothing. Engine scenes are not part of this build, and
// no scene is ever unloaded (Single and Additive behave alike). LoadScene(int) looks up the index written in decimal.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive,
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex.ToString(), LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			UnityHost.QueueScene(sceneName);
		}

		public static void UnloadScene(string sceneName)
		{
		}
	}
}
