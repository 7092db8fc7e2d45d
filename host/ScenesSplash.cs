// The "Splash" scene: the objects that live across scenes (MainTimer first: the save keeps the
// first timer it finds), then SplashLoader, which loads the data and the save and opens the menu.
using UnityEngine;

static class ScenesSplash
{
	public static void Build()
	{
		Make.Kept<MainTimer>("MainTimer");
		Make.Kept<GSManager>("GSManager");
		Make.Kept<DownloadManager>("DownloadManager");
		Make.MainCamera();
		Make.Add<SplashLoader>("SplashLoader");
		Make.Done();
	}
}
