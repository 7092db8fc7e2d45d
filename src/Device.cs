using UnityEngine;

public static class Device
{
	public static float orthoScreenHeight
	{
		get
		{
			return Camera.main.orthographicSize * 2f;
		}
	}

	public static float orthoScreenWidth
	{
		get
		{
			return orthoScreenHeight * Screen.width / Screen.height;
		}
	}

	public static int GetAndoridSDKLevel()
	{
		return 21;
	}
}
