// Stands in for the GameSparks SDK's GameSparksUnity component: starts the SDK and pumps its request queue each frame.
using GameSparks.Core;
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
	void Start()
	{
		GS.Start();
	}

	void Update()
	{
		GS.Update();
	}
}
