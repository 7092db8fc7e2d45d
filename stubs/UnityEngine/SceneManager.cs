// Stands in for UnityEngine.SceneManagement.SceneManager: a scene load runs the host's builder for the scene's name at the end of the frame.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName, false); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName, true); }
	}
}
