/*
 * Page hosting a native web view. Start fills the navigation bar (title and share button
 * visibility), hides the error panel, finds or instantiates a loading panel, fires onWebPageOpen,
 * and then loads m_Site. LoadUrl reuses or adds a UniWebView component and subscribes the page's
 * handlers. OnLoadComplete hides the loading panel and then shows either the view or the error
 * panel. CloseWeb unsubscribes the same handlers and destroys the component, and it runs from
 * OnDestory. m_Site, m_Title and m_EnableShare must be set before Start, since Start reads them.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebViewPage: BasePage
{
    public bool m_MarginTop = true;
    public string m_Site;
    public string m_Title;
    public bool m_EnableShare;
    protected UniWebView m_Webview;
    protected LoadingPanel m_LoadingCenter;
    public System.Action onWebPageOpen;
    public System.Action onWebPageClose;
    public override void Start()
    {
        base.Start();
        Transform title = transform.Find("NavigationBar/Title");
        Transform share = transform.Find("NavigationBar/Share");
        Transform errPanel = transform.Find("ErrorPanel");
        if (title != null)
        title.GetComponent<Text>().text = m_Title;
        if (share != null)
        share.gameObject.SetActive(m_EnableShare);
        if (errPanel != null)
        errPanel.gameObject.SetActive(false);
        // Inactive children are included, so a loading panel disabled in the prefab is found and
        // reused instead of a second one being instantiated.
        m_LoadingCenter = this.GetComponentInChildren<LoadingPanel>(true);
        if (m_LoadingCenter == null)
        {
            string loadpath = CoreConfig.GetOne().getPageLoadPath(PageTag.LoadingCenter);
            GameObject loading = Instantiate(Resources.Load(loadpath)) as GameObject;
            m_LoadingCenter = loading.GetComponentInChildren<LoadingPanel>();
            // A newly created panel is reparented under this page and given unit scale. Its
            // anchored position is zeroed just below, for both a found and a created panel.
            m_LoadingCenter.transform.parent = this.transform;
            m_LoadingCenter.transform.localScale = new Vector3(1, 1, 1);
        }
        RectTransform rtf =m_LoadingCenter.GetComponent<RectTransform>();
        rtf.anchoredPosition3D = new Vector3(0, 0, 0);
        m_LoadingCenter.gameObject.SetActive(true);
        if (onWebPageOpen != null)
        {
            onWebPageOpen();
        }
        this.LoadUrl();
    }
    public override void OnDestory()
    {
        base.OnDestory();
        this.CloseWeb();
    }
    public override void OnBackClick()
    {
        // The page is popped first, and only then are listeners told through onWebPageClose.
        MixGoSDKMain.GetOne().PopPage();
        if (onWebPageClose != null)
        {
            onWebPageClose();
        }
    }
    public virtual void CloseWeb()
    {
        // The null guard makes a repeated call, or a call before LoadUrl, do nothing. m_Webview is
        // cleared afterwards so the same holds for later calls.
        if (m_Webview != null)
        {
            m_Webview.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
            m_Webview.OnLoadBegin -= OnLoadBegin;
            m_Webview.OnLoadComplete -= OnLoadComplete;
            m_Webview.OnReceivedKeyCode -= OnReceivedKeyCode;
            m_Webview.OnReceivedMessage -= OnReceivedMessage;
            m_Webview.OnWebViewShouldClose -= OnWebViewShouldClose;
            m_Webview.OnEvalJavaScriptFinished -= OnEvalJavaScriptFinished;
            m_Webview.InsetsForScreenOreitation -= InsetsForScreenOreitation;
            MonoBehaviour.Destroy (m_Webview);
            m_Webview = null;
        }
    }
    public virtual void LoadUrl()
    {
        // Each call adds the handlers again. Calling LoadUrl twice without CloseWeb in between
        // therefore subscribes every handler twice.
        m_Webview = this.gameObject.GetComponent<UniWebView>();
        if (m_Webview == null)
        {
            m_Webview = this.gameObject.AddComponent<UniWebView>();
        }
        if (m_Webview != null)
        {
            m_Webview.OnLoadBegin += OnLoadBegin;
            m_Webview.OnLoadComplete += OnLoadComplete;
            m_Webview.OnReceivedKeyCode += OnReceivedKeyCode;
            m_Webview.OnReceivedMessage += OnReceivedMessage;
            m_Webview.OnWebViewShouldClose += OnWebViewShouldClose;
            m_Webview.OnEvalJavaScriptFinished += this.OnEvalJavaScriptFinished;
            m_Webview.InsetsForScreenOreitation += InsetsForScreenOreitation;
            m_Webview.zoomEnable = false;
            m_Webview.backButtonEnable = true;
            m_Webview.url = m_Site;
            m_Webview.Load();
        }
    }
    public virtual void OnEvalJavaScriptFinished(UniWebView webView, string result)
    {

    }
    public virtual bool OnWebViewShouldClose(UniWebView webView)
    {
        OnBackClick();
        // Returning true lets the view close, after the page has been popped through OnBackClick.
        return true;
    }
    public virtual void OnReceivedMessage(UniWebView webView, UniWebViewMessage message)
    {
    }
	public virtual void OnReceivedKeyCode(UniWebView webView, int keyCode)
	{
        // The page closes on this key only when the web view has no history to go back through.
        if (keyCode == (int)KeyCode.Escape && !webView.CanGoBack())
        {
            OnBackClick();
        }
	}
    public virtual void OnLoadBegin(UniWebView webView, string loadingUrl) {
        MixDebug.Log("call onLoadStart : " + loadingUrl);
    }
    public virtual void OnLoadComplete(UniWebView webView, bool success, string errorMessage) {
        MixDebug.Log("call onLoadFinish : " + errorMessage);
        // The loading panel is hidden for both outcomes. Only success shows the view, while
        // failure activates the ErrorPanel child that Start hid.
        m_LoadingCenter.gameObject.SetActive(false);
        if (success)
        {
            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
        }
        else
        {
            MixDebug.Log("call onLoadFail : " + errorMessage);
            m_LoadingCenter.gameObject.SetActive(false);
            transform.Find("ErrorPanel").gameObject.SetActive(true);
        }
    }
    public virtual UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
    {
        if (orientation == UniWebViewOrientation.Portrait)
        {
            // The top inset scales 88 by screen height against 1136 in portrait and 640 otherwise.
            // For example, a 2272-pixel-high portrait screen gives 2272 / 1136 * 88 = 176.
            int magrin = (int)(Screen.height / 1136f * 88f);
            return new UniWebViewEdgeInsets(magrin, 0, 0, 0);
        } else
        {
            int magrin = (int)(Screen.height / 640f * 88f);
            return new UniWebViewEdgeInsets(magrin, 0, 0, 0);
        }
    }
    public virtual bool isNavigationBar() 
    {
	    // Android only. It fetches the Unity player's current activity and asks a Java helper
	    // class whether the device has a navigation bar.
	    AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	    AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

	    AndroidJavaClass proxyMain = new AndroidJavaClass("com.ralrato.proxy.ProxyMain");
        return proxyMain.CallStatic<bool>("checkDeviceHasNavigationBar", currentActivity);
    }
}
