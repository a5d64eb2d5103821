/*
 * Startup advert splash. Start asks the server for an advert. On success it loads the first image
 * with file caching, sets and starts the countdown, and on failure it fires OnDoneEvent at once.
 * Update ticks the countdown each frame and fires OnDoneEvent when it reaches zero. SkipAdv ends
 * early through OnDoneEvent. AdvClick stops the countdown and hands the first advert URL to
 * OnTriggerEvent without firing OnDoneEvent.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartAdvPage : BasePage
{
    public System.Action OnDoneEvent;
    public System.Action<string> OnTriggerEvent;
    public RawImage mAdvImage;
    public Text mAdvCount;
    protected bool mStartDownCount;
    protected string mUrl = string.Empty;
    /// <summary>
    /// Placeholder countdown used until the server reply replaces it with duration + 1.
    /// </summary>
    protected float mTimeCount = 4;
    public override void Start()
    {
        base.Start();
        mStartDownCount = false;
        string url = CoreConfig.HomeUrl + "/app/api/startadv?p=1" + CoreConfig.GetOne().ApiCommonParams();
        HttpProxy.SendRequest<StartAdvData>(url, (int status, string msg, StartAdvData data) =>
        {
            if (status == (int)MixGoError.OK )
            {
                LLOptions options = new LLOptions();
                options.onImageLoad = (Texture2D image) =>
                {
                    // The previous texture is destroyed before the new one is assigned, so
                    // repeated image loads do not pile up textures.
                    if (mAdvImage.texture != null)
                    {
                        GameObject.Destroy (mAdvImage.texture);
                    }
                    mAdvImage.texture = image;
                };
                mTimeCount = data.duration+1;
                mUrl = data.urls[0];
                mAdvCount.text = mTimeCount + "秒";
                options.setUseFile( true ).setUseCache(true).setCacheLife(432000);
                LeanLoader.load(data.images[0], options);
                mStartDownCount = true;
            }
            else
            {
                if (OnDoneEvent != null)
                {
                    OnDoneEvent();
                }
            }
        }, null);
    }
    public override void Update()
    {
        base.Update();
        if (mStartDownCount)
        {
            if (mTimeCount <= 0)
            {
                mStartDownCount = false;
                if (OnDoneEvent != null)
                {
                    OnDoneEvent();
                }
                return;
            }
            mTimeCount -= Time.deltaTime;
            // Shows the remaining whole seconds rounded up. With 2.3 s left, (int)2.3 + 1 gives 3.
            mAdvCount.text = (int)mTimeCount + 1 + "秒";
        }
    }
    public void SkipAdv()
    {
        mStartDownCount = false;
        if (OnDoneEvent != null)
        {
            OnDoneEvent();
        }
    }
    public void AdvClick()
    {
        mStartDownCount = false;
        if (OnTriggerEvent != null)
        {
            OnTriggerEvent(mUrl);
        }
    }
    /// <summary>
    /// Empty override, so the back action does nothing while the splash is up.
    /// </summary>
    public override void OnBackClick()
    {
    }
}
