// Stands in for UnityEngine.Application: an Android player whose persistent data folder is set by GAME_DATA_PATH.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string dataFolder;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }

		public static string persistentDataPath
		{
			get
			{
				if (dataFolder == null)
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					dataFolder = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "PersistentData") : env);
					Directory.CreateDirectory(dataFolder);
				}
				return dataFolder;
			}
		}

		public static void Quit()
		{
			if (Engine.quitRequested) return;
			Engine.quitRequested = true;
			Engine.SendAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
	}
}
