// Stand-in for UnityEngine.SceneManagement's SceneManager and Scene: LoadScene at the start of the next frame runs what
// the host registered for that name (UnityHost.RegisterScene), else nothing. Engine scenes are not part of this build:
// a scene is loaded once its registered action has run, until UnloadScene, which destroys nothing (Single and Additive
// behave alike). LoadScene(int) looks up the index written in decimal. GetSceneByName(name).isLoaded tells which.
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

		public static bool UnloadScene(string sceneName)
		{
			UnityHost.s_loadedScenes.Remove(sceneName);
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene(name);
		}
	}

	public struct Scene
	{
		private readonly string m_name;

		internal Scene(string name)
		{
			m_name = name;
		}

		public bool isLoaded { get { return UnityHost.s_loadedScenes.Contains(m_name); } }
	}
}
