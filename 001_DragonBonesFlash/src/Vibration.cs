using UnityEngine;

public static class Vibration
{
#if UNITY_ANDROID || UNITY_BLACKBERRY || UNITY_TIZEN
	public static AndroidJavaClass unityPlayer;
	public static AndroidJavaObject currentActivity;
	public static AndroidJavaObject vibrator;

	public static void Initialize()
	{
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		
		vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");
	}

	public static void Vibrate()
	{
		if (vibrator == null)
			return;
		Cancel();
		Handheld.Vibrate();
	}

	public static void Vibrate(long milliseconds)
	{
		if (vibrator == null)
			return;
		Cancel();
		vibrator.Call("vibrate", milliseconds);
	}

	public static void Vibrate(long[] pattern, int repeat)
	{
		if (vibrator == null)
			return;
		Cancel();
		vibrator.Call("vibrate", pattern, repeat);
	}

	public static bool HasVibrator()
	{
		return vibrator != null && vibrator.Call<bool>("hasVibrator");
    }

	public static void Cancel()
	{
		if (vibrator != null)
			vibrator.Call("cancel");
	}
#else
	public static void Vibrate()
	{
	}

	public static void Vibrate(long milliseconds)
	{
		Handheld.Vibrate();
	}

	public static void Vibrate(long[] pattern, int repeat)
	{
		Handheld.Vibrate();
	}

	public static bool HasVibrator()
	{
		return SystemInfo.supportsVibration;
	}

	public static void Cancel()
	{

	}
#endif
}
