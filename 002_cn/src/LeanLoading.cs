/*
 * Reports download progress from the attached WWW request if there is one, otherwise from
 * fakeProgress once it is 0 or more, and otherwise 0.
 */
using UnityEngine;

public class LeanLoading
{
	public LeanLoading ()
	{
		fakeProgress = -1;
	}

	public float progress {
		get {
			if (www != null) {
				return www.progress;
			} else if (fakeProgress >= 0) {
				return fakeProgress;
			} else {
				return 0;
			}
		}
	}

	public string cacheName;
	public bool cacheUsed;
	public WWW www;
	public float fakeProgress;
}
