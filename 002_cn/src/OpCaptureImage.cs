using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OpCaptureImage : CaptureImage
{
    public string prefix = "ScreenShots";
    public int scale = 1;
    public bool useReadPixels = false;
    public bool storeToMemory = false;
    public bool triggerCapture = false;
    public Camera captureCamera = null;

    /// <summary>
    /// Holds the last ReadPixels result and is the same object passed to the callback, so
    /// stopCapture destroying it also destroys the caller's texture.
    /// </summary>
    Texture2D texture;
    string MOBILE_LOCAL_ROOT_PATH;

    Action<string , Texture2D> OnCaptureFinished;


    // Use this for initialization
    public OpCaptureImage(bool isMem)
    {
        this.storeToMemory = isMem;
    }

    public override void Start()
    {
        MOBILE_LOCAL_ROOT_PATH = Application.persistentDataPath;
    }

    public void OnEnable()
    {
        MOBILE_LOCAL_ROOT_PATH = Application.persistentDataPath;
    }

    public override void Update()
    {
        if (triggerCapture)
        {
            // Cleared before the coroutine starts so that the next frame does not begin a second
            // capture.
            triggerCapture = false;

            StartCoroutine(TakeShot());
        }
    }

    public override void startCapture(Action<string, Texture2D> onCaptrueDone)
    {
        triggerCapture = true;
        // A second call before the next Update only replaces the callback; one shot is still
        // taken.
        OnCaptureFinished = onCaptrueDone;
    }

    //手动清除掉生成的texture2D
    public override void stopCapture()
    {
        triggerCapture = false;

        // Only the ReadPixels path assigns this field, so textures from the WWW path are not
        // released here.
        if (texture != null)
        {
            GameObject.Destroy(texture);
        }
    }

    IEnumerator TakeShot()
    {
        // The name has one-second resolution, so two captures in the same second get the same file
        // name and the later one overwrites the earlier.
        string date = DateTime.Now.ToString("yyyyMMddHHmmss");
        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        Rect screenRect = new Rect(0f, 0f, screenWidth, screenHeight);
        if (useReadPixels)
        {
            // ReadPixels reads the active render target, so waiting for the end of the frame
            // ensures that the frame has finished rendering.
            yield return new WaitForEndOfFrame();

            RenderTexture rt = null;
            if (captureCamera != null)
            {
                // The camera renders into a screen-sized texture with a 24-bit depth buffer, and
                // that texture is made active so that ReadPixels reads it instead of the screen.
                rt = new RenderTexture(screenWidth, screenHeight, 24);
                captureCamera.targetTexture = rt;
                captureCamera.Render();

                yield return new WaitForEndOfFrame();
                RenderTexture.active = rt;
            }

            // RGB24 stores no alpha channel and no mipmaps are built. The read covers the full
            // screen rectangle from the origin.
            texture = new Texture2D(screenWidth, screenHeight, TextureFormat.RGB24, false);
            texture.ReadPixels(screenRect, 0, 0);
            texture.Apply();

            if (captureCamera != null)
            {
                // The camera target and the active render target are both cleared before rt is
                // destroyed, so no reference to the destroyed texture remains.
                captureCamera.targetTexture = null;
                RenderTexture.active = null; // added to avoid errors
                if (rt != null)
                    GameObject.Destroy(rt);
                yield return new WaitForEndOfFrame();
            }

            // Stays empty when storeToMemory is set, so the callback then gets an empty path
            // together with the in-memory texture.
            string local = string.Empty;

            if (!storeToMemory)
            {
                byte[] bytes = texture.EncodeToPNG();
                string fileName = prefix + date + ".png";

                local = MOBILE_LOCAL_ROOT_PATH + Path.DirectorySeparatorChar + fileName;

                File.WriteAllBytes(local, bytes);

                MixDebug.Log("ScreenShots save:" + local);

                if (Application.platform == RuntimePlatform.Android)
                {
                    // On Android a second copy goes to a fixed folder, which is created if needed.
                    // The current activity and that copy's path are then passed to the native
                    // proxy's RefreshGallery.
                    string gallery = "/mnt/sdcard/MixGo";
                    if (!Directory.Exists(gallery))
                    {
                        Directory.CreateDirectory(gallery);
                    }
                    gallery = gallery + "/" + fileName;

                    File.WriteAllBytes(gallery, bytes);

                    AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                    AndroidJavaClass proxyMain = new AndroidJavaClass("com.mixgo.proxy.ProxyMain");
                    proxyMain.CallStatic("RefreshGallery", currentActivity, gallery);
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    // On iOS the photo album save reads from the copy in the persistent data path.
                    SysWrapper.PhotoInterface.SaveImageToPhotosAlbum_W(local);
                }
            }


            if (OnCaptureFinished != null)
            {
                OnCaptureFinished(local, texture);
            }

        }
        else
        {
            string capturePath = MOBILE_LOCAL_ROOT_PATH + Path.DirectorySeparatorChar + prefix + date + ".png";

            // scale is the size factor: a value of 2 gives an image twice the screen width and
            // height.
            ScreenCapture.CaptureScreenshot(capturePath, scale);
            // The file is written at the end of the frame (or later on a device), so the load
            // waits until it is there.
            while (!File.Exists(capturePath))
            {
                yield return null;
            }

            string filePath = "file://" + capturePath;

            // Loads the written file back as a texture, and the callback runs only when a texture
            // was obtained.
            WWW www = new WWW(filePath);
            yield return www;

            if (OnCaptureFinished != null && www.texture != null)
            {
                OnCaptureFinished(capturePath, www.texture);
            }
        }
    }

}
