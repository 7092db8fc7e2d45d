// The "Loader" scene: the loading screen that opens the scene SceneController names.
using UnityEngine;

static class ScenesLoader
{
	public static void Build()
	{
		Make.MainCamera();
		Make.Add<Loader>("Loader");
		Make.Done();
	}
}
