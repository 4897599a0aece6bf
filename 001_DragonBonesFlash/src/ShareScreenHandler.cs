using System.Collections;
using System.IO;
using UnityEngine;

// DESC: Shares the result screen that it sits on: at the end of the frame the screen is saved as a PNG and handed to Android's share sheet
public class ShareScreenHandler : MonoBehaviour
{
	private const string FILENAME = "share.png";

	public void OnShare()
	{
		StartCoroutine(ShareScreen());
	}

	private IEnumerator ShareScreen()
	{
		yield return new WaitForEndOfFrame();

		Texture2D screen = new Texture2D(Screen.width, Screen.height);
		screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screen.Apply();
		string path = Application.persistentDataPath + "/" + FILENAME;
		File.WriteAllBytes(path, screen.EncodeToPNG());
		Destroy(screen);

#if UNITY_ANDROID
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
		intent.Call<AndroidJavaObject>("setAction", "android.intent.action.SEND");
		intent.Call<AndroidJavaObject>("setType", "image/png");
		AndroidJavaObject uri = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("parse", "file://" + path);
		intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", uri);
		AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call("startActivity", intent);
#endif
	}
}
