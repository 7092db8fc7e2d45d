// The engine stand-in's face to the host (host/ and tests/); it does what Unity's player does around the game's scripts.
//   RegisterScene(name, builder)   the code that creates a scene's objects; SceneManager.LoadScene(name) runs it at the end of the frame,
//                                  after destroying the old scene's roots (except DontDestroyOnLoad ones and registered Resources prefabs).
//                                  While a builder runs nothing wakes; after it: fill of null serialized fields, Awake/OnEnable in creation
//                                  order, then Start before each script's first Update.
//   Start(firstScene)              builds the first scene; objects made before it wake with it (nothing wakes before Start).
//   Frame()                        one frame of 1/60 s: touches, Start, FixedUpdate steps (0.02 s of scaled time; Rigidbody.StepAll),
//                                  Start, Update, coroutines, animation events (Animator/Animation.StepAll), LateUpdate,
//                                  OnBecameVisible/Invisible, end-of-frame coroutines, destroys, a requested scene load.
//   RunSeconds(s)                  frames for s seconds (stops early once Application.Quit was called).
//   TouchBegin/TouchMove/TouchEnd(x, y)  one finger in screen pixels; a begin and an end never land on the same frame.
//   PressKey(key)                  the key is down for the next frame (Input.GetKeyDown).
//   SetAcceleration(v), SetScreenSize(w, h) (default 720x1280), Pause(bool) (OnApplicationPause to every awake script).
//   MakePrefab(go)                 marks a tree as a prefab: never active, never found, never woken; fills its null references.
//                                  Call it inside a builder (or before Start) so the tree's scripts are not woken first.
//   Fill(go)                       fills a tree's null serialized references as a scene file would (SceneFill rules).
//   Resources.RegisterPrefab(path, go)  what Resources.Load(path) returns (made a prefab; kept across scene loads).
//   RootObjects()                  the live scene's root objects (no prefabs), in creation order; walk transform children for a tree.
//   ActiveScene, QuitRequested.
// Settings: GAME_DATA_PATH (Application.persistentDataPath, default "PersistentData" beside the build; PlayerPrefs.json lives there).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static void RegisterScene(string name, Action builder) { Engine.sceneBuilders[name] = builder; }

		public static void Start(string firstScene) { Engine.FirstScene(firstScene); }

		public static void Frame() { Engine.Frame(); }

		public static void RunSeconds(float seconds)
		{
			int frames = (int)Math.Round(seconds / Engine.FrameTime);
			for (int i = 0; i < frames && !Engine.quitRequested; i++) Engine.Frame();
		}

		public static void TouchBegin(float x, float y) { Input.Queue(0, x, y); }
		public static void TouchMove(float x, float y) { Input.Queue(1, x, y); }
		public static void TouchEnd(float x, float y) { Input.Queue(2, x, y); }
		public static void PressKey(KeyCode key) { Input.PressKey(key); }
		public static void SetAcceleration(Vector3 acceleration) { Input.acceleration = acceleration; }

		public static void SetScreenSize(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void MakePrefab(GameObject root)
		{
			root.isPrefab = true;
			SceneFill.Fill(root);
		}

		public static void Fill(GameObject root) { SceneFill.Fill(root); }

		public static List<GameObject> RootObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in Engine.AllObjects())
				if (go.transform.parent == null && !go.isPrefab) roots.Add(go);
			return roots;
		}

		public static string ActiveScene { get { return Engine.activeScene; } }

		public static bool QuitRequested { get { return Engine.quitRequested; } }

		public static void Pause(bool paused) { Engine.SendAll("OnApplicationPause", paused); }
	}
}
