/*
 * Queues a C# action on the current Android activity's UI thread, then disposes of the Java
 * handles.
 */
using UnityEngine;

class AndroidUtils
{
	public static void runOnAndroidUiThread(System.Action target)
	{
		using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
		activity.Call("runOnUiThread", new AndroidJavaRunnable(target));
	}
}
