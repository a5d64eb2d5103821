/*
 * Keeps a navigation stack of UI pages on a MonoBehaviour singleton. m_DynamicPages holds page
 * enums in visit order, while m_StaticPages maps each enum to its live BasePage, so one instance
 * can appear in the stack more than once. NewPage and PushPage(enum) load a missing page from
 * Resources through CoreConfig. PushPage(BasePage) and PushDialogPage attach the page under
 * MainCanvas, initialise it and push it; PopPage undoes this. Start records the main thread id
 * that TaskLoom checks, and ParaseUrl splits URL strings into a UrlProtocal.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LitJson;
using UnityEngine;

public class PagesManager : MonoBehaviour
{
    /// <summary>
    /// Top of the stack is the page the user sees. An enum may occur more than once, for example A,
    /// B, A, with both A entries sharing one instance.
    /// </summary>
    protected Stack<HeritableEnum.HEnum> m_DynamicPages = new Stack<HeritableEnum.HEnum>();
    protected Dictionary<HeritableEnum.HEnum, BasePage> m_StaticPages = new Dictionary<HeritableEnum.HEnum, BasePage>();
    /// <summary>
    /// Stays -1 until Start runs. TaskLoom compares thread ids against it, so TaskLoom cannot
    /// create itself before then.
    /// </summary>
    protected static int mMainThreadID = -1;
    public Canvas MainCanvas = null;
    /// <summary>
    /// Whichever PagesManager runs Awake last becomes the instance GetOne returns; OnDestroy resets
    /// it to null.
    /// </summary>
    protected static PagesManager mInstance = null;

    protected bool mIsDeviceMode = false;

    protected virtual void Awake()
    {
        mInstance = this;
    }

    public virtual void Start()
    {
        // Unity calls Start on its main thread, so this id is what TaskLoom treats as the main
        // thread.
        mMainThreadID = Thread.CurrentThread.ManagedThreadId;
    }

    // Update is called once per frame
    public virtual void Update()
    {
        // Escape, which Unity also reports for the Android back button, only asks the top page to
        // handle back. Any popping is left to that page's OnBackClick.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBack();
        }
    }

    public virtual void OnDestroy()
    {
        // Destroys every registered page object, then empties both collections so no destroyed
        // page stays reachable.
        BasePage page = null;
        foreach (KeyValuePair<HeritableEnum.HEnum, BasePage> pageitem in m_StaticPages)
        {
            page = pageitem.Value;
            if (page != null && page.gameObject != null)
            {
                MonoBehaviour.Destroy(page.gameObject);
            }
        }
        m_DynamicPages.Clear();

        m_StaticPages.Clear();

        mInstance = null;
    }

    public static PagesManager GetOne()
    {
        // With no Awake-registered instance, this logs an error and creates one with new.
        if (mInstance == null)
        {
            MixDebug.LogError("Call From Base!");
            mInstance = new PagesManager();
        }
        return mInstance;
    }
    public int getMainThreadID()
    {
        return mMainThreadID;
    }

    public virtual bool IsARKitSupported()
    {
        return true;
    }

    public bool isDeviceMode()
    {
        return mIsDeviceMode;
    }
    public void setDeviceMode(bool isDevice)
    {
        mIsDeviceMode = isDevice;
    }

    public virtual void OnBack()
    {
        MixDebug.print("OnBack!");
        if (m_DynamicPages.Count > 0)
        {
            HeritableEnum.HEnum peek = m_DynamicPages.Peek();
            // If the top enum has no registered page, nothing happens.
            if (!m_StaticPages.ContainsKey(peek))
            {
                return;
            }
            BasePage page = m_StaticPages[peek];
            MixDebug.print("Trigger back Event for page:" + page.mPageName);
            page.OnBackClick();
        }
    }

    public int getPageCount()
    {
        return m_DynamicPages.Count;
    }

    /// <summary>
    /// Destroys every registered page except the one for except, which stays as the only stack
    /// entry and the only registry entry. If except is HEnum.None or unregistered, everything is
    /// cleared.
    /// </summary>
    public void clearPages(HeritableEnum.HEnum except)
    {
        BasePage exceptPage = null;
        if (except != HeritableEnum.HEnum.None && m_StaticPages.ContainsKey(except))
        {
            exceptPage = m_StaticPages[except];
            MixDebug.Log("Get Except Page:" + exceptPage);
        }

        MixDebug.Log("Dynamic Pages:" + m_DynamicPages.Count + ";Static Pages:" + m_StaticPages.Count);

        foreach (KeyValuePair<HeritableEnum.HEnum, BasePage> pageitem in m_StaticPages)
        {
            if (pageitem.Value != exceptPage)
            {
                MonoBehaviour.Destroy(pageitem.Value.gameObject);
            }
        }
        m_DynamicPages.Clear();
        m_StaticPages.Clear();

        // Re-adding after Clear leaves exactly one entry, so a following PopPage removes that
        // page.
        if (HeritableEnum.HEnum.None != except && exceptPage != null)
        {
            m_DynamicPages.Push(except);
            m_StaticPages.Add(except, exceptPage);
        }
    }
    public BasePage getTopPage()
    {
        if (m_DynamicPages.Count > 0 && m_StaticPages.ContainsKey(m_DynamicPages.Peek()))
        {
            return m_StaticPages[m_DynamicPages.Peek()];
        }
        return null;
    }
    public BasePage getPage(HeritableEnum.HEnum name)
    {
        if (m_StaticPages.ContainsKey(name))
        {
            return m_StaticPages[name];
        }
        return null;
    }
	
    /// <summary>
    /// Returns the page for an enum, loading and registering it if needed, but does not attach,
    /// activate or push it. Asking for the page already on top logs an error and returns that page
    /// unchanged.
    /// </summary>
    public BasePage NewPage(HeritableEnum.HEnum page)
    {
        BasePage top = getTopPage();
        if (top != null && top.mPageName.Equals(page))
        {
            MixDebug.LogError(String.Format("NewPage Error: {0}-{1}", "Duplicate Page", page.ToString()));
            return top;
        }

        if (!m_StaticPages.ContainsKey(page))
        {
            string loadPath = CoreConfig.GetOne().getPageLoadPath(page);
            GameObject pageObj = MonoBehaviour.Instantiate(Resources.Load(loadPath)) as GameObject;
            if (pageObj == null)
            {
                // The failing load path is logged and null is returned with nothing registered.
                MixDebug.LogError(String.Format("NewPage Error: {0}-{1}", "Instantiate Fail", loadPath));
                return null;
            }
            top = pageObj.GetComponent<BasePage>();
            if (top != null)
            {
                top.mPageName = page;
                m_StaticPages.Add(page, top);
            }
            else
            {
                // A prefab without a BasePage is destroyed again; top is then null, so null is
                // returned.
                MonoBehaviour.Destroy(pageObj);
            }
        }
        else
        {
            top = m_StaticPages[page];
        }
        return top;
    }

    /// <summary>
    /// Resolves the enum the same way as NewPage, then hands the page to PushPage(BasePage). If the
    /// prefab has no BasePage, top stays null and the overload rejects it with its own error.
    /// </summary>
    public void PushPage(HeritableEnum.HEnum page)
    {
        BasePage top = getTopPage();
        if (top != null && top.mPageName.Equals(page))
        {
            MixDebug.LogError(String.Format("PushPage Error: {0}-{1}", "Duplicate Page", page.ToString()));
            return;
        }
        if (!m_StaticPages.ContainsKey(page))
        {
            string loadPath = CoreConfig.GetOne().getPageLoadPath(page);
            GameObject pageObj = MonoBehaviour.Instantiate(Resources.Load(loadPath)) as GameObject;
            if (pageObj == null)
            {
                MixDebug.LogError(String.Format("PushPage Error: {0}-{1}", "Instantiate Fail", loadPath));
                return;
            }
            top = pageObj.GetComponent<BasePage>();
            if (top != null)
            {
                top.mPageName = page;
                m_StaticPages.Add(page, top);
            }
            else
            {
                MonoBehaviour.Destroy(pageObj);
                MixDebug.LogError(String.Format("Error Obj: {0}-{1}", "Lost Page Script", page.ToString()));
            }
        }
        else
        {
            top = m_StaticPages[page];
        }

        PushPage(top);
    }

    /// <summary>
    /// The page is initialised and its enter event fires before the stack changes. The previous top
    /// is read before the push, because getTopPage would return the new page afterwards.
    /// </summary>
    public void PushPage(BasePage page)
    {
        if (page == null || MainCanvas == null)
        {
            MixDebug.LogError(String.Format("PushPage Error: {0}", "Empty Page Or MainCanvas"));
            return;
        }
        // Passing false keeps the page's local layout instead of its world position when it is
        // moved under the canvas.
        page.transform.SetParent(MainCanvas.transform, false);
        page.gameObject.SetActive(true);
        page.Init();
        page.TriggerEnterEvent();
        MixDebug.print(String.Format("Page '{0}' Init Done In {1} Platform", page.mPageName.ToString(), MainCanvas.name));

        BasePage top = getTopPage();

        m_DynamicPages.Push(page.mPageName);

        BetweenBase tween = page.GetComponent<BetweenBase>();
        if (tween != null)
        {
            MixDebug.print("PushPage BP!");
            tween.PlayForward();
            if (top != null)
            {
                // Only this push's callback stays registered, so the page hidden when the tween
                // finishes is the one that was on top just before this push.
                tween.OnFinish.RemoveAllListeners();
                tween.OnFinish.AddListener(delegate () {
                    MixDebug.print("PushPage BP Remove Top!");
                    // With a tween, the old top stays visible until the animation ends; it is then
                    // hidden and OnSetBackground is called on it.
                    top.gameObject.SetActive(false);
                    top.OnSetBackground();
                });
            }
        }
        else
        {
            if (top != null)
            {
                top.gameObject.SetActive(false);
                top.OnSetBackground();
            }
        }
    }

    /// <summary>
    /// Like PushPage(BasePage), but it marks the page as a dialog and never hides or backgrounds
    /// the previous top, which stays visible beneath it.
    /// </summary>
    public void PushDialogPage(BasePage page)
    {
        if (page == null || MainCanvas == null)
        {
            MixDebug.LogError(String.Format("PushDialogPage Error: {0}", "Empty Page Or MainCanvas"));
            return;
        }
        page.isDialog = true;
        page.transform.SetParent(MainCanvas.transform, false);
        page.gameObject.SetActive(true);
        page.Init();
        page.TriggerEnterEvent();
        MixDebug.print(String.Format("Page '{0}' Init Done In {1} Platform", page.mPageName.ToString(), MainCanvas.name));

        BasePage top = getTopPage();

        m_DynamicPages.Push(page.mPageName);

        BetweenBase tween = page.GetComponent<BetweenBase>();
        if (tween != null)
        {
            MixDebug.print("PushDialogPage BP!");
            tween.PlayForward();
        }
    }

    /// <summary>
    /// Pops one entry: the page gets its back event and UnInit, and the page now on top is
    /// reactivated. The popped page is destroyed and unregistered, unless its enum still occurs
    /// deeper in the stack, in which case it is only hidden.
    /// </summary>
    public void PopPage()
    {
        if (m_DynamicPages.Count <= 0)
        {
            return;
        }

        BasePage top = getTopPage();
        // If the top enum has no registered page, the stack is left as it is and only the asset
        // unload below runs.
        if (top != null)
        {
            HeritableEnum.HEnum topEnum = m_DynamicPages.Pop();
            top.TriggerBackEvent();
            top.UnInit();
            BasePage newTop = getTopPage();
            if (newTop != null)
            {
                newTop.gameObject.SetActive(true);
            }
            // With the stack A, B, A, popping the top A finds another A below. The shared instance
            // is deactivated, not destroyed, and B becomes the front page.
            if (!m_DynamicPages.Contains(topEnum))
            {
                MonoBehaviour.Destroy(top.gameObject);
                if (m_StaticPages.ContainsKey(topEnum))
                {
                    m_StaticPages.Remove(topEnum);
                }
            }
            else
            {
                top.gameObject.SetActive(false);
            }
            if (newTop != null)
            {
                newTop.OnSetFront();
            }
        }
        // Frees assets that nothing references any more, such as those of a destroyed page.
        Resources.UnloadUnusedAssets();
    }

    public virtual void JumpToUrl(string url)
    {

    }
    public virtual UrlProtocal ParaseUrl(string url)
    {
        UrlProtocal urltoken = new UrlProtocal();
        int slashNum = 0;
        int andNum = 0;
        int colonNum = 0;

        foreach (char c in url.ToCharArray())
        {
            if (c.Equals('/'))
                slashNum++;
            if (c.Equals('&'))
                andNum++;
            if (c.Equals(':'))
                colonNum++;
        }

        char[] separators = new char[] { ':', '/', '?', '=', '&' };
        string[] urlarr = url.Split(separators);
        if (urlarr.Length >= 1) urltoken.head = urltoken.name = urlarr[0];

        int platIdx = 3;
        int portIdx = 4;
        int methodidx = slashNum + colonNum;
        if (urlarr.Length > platIdx) urltoken.site = urlarr[platIdx];
        // A second colon means a port token at index 4, which also moves the first path part from
        // index 4 to 5.
        if (urlarr.Length > portIdx && colonNum > 1) urltoken.port = urlarr[portIdx];
        if (urlarr.Length > methodidx) urltoken.method = urlarr[methodidx];

        int start = colonNum > 1 ? 5 : 4;
        int partCount = slashNum - 3;
        for (int i = start; i < start + partCount && i < urlarr.Length; i++)
        {
            urltoken.parts.Add(urlarr[i]);
        }

        // The +1 skips the method token. The remaining tokens are read as key and value pairs, and
        // a single leftover token is not used.
        for (int i = start + partCount + 1; i + 1 < urlarr.Length; i += 2)
        {
            urltoken.param.Add(new KeyValuePair<string, string>(urlarr[i], urlarr[i + 1]));
        }

        // Matching ignores case. http and https give type 1, file gives 2 and app gives 3; any
        // other scheme keeps the default 1.
        if (urltoken.head.ToLower().Equals("http") || urltoken.head.ToLower().Equals("https"))
        {
            urltoken.type = 1;
        }
        else if (urltoken.head.ToLower().Equals("file"))
        {
            urltoken.type = 2;
        }
        else if (urltoken.head.ToLower().Equals("app"))
        {
            urltoken.type = 3;
        }

        return urltoken;
    }
}

/// <summary>
/// Holds ParaseUrl's result. The defaults remain for any field the parse does not set, such as port
/// 80 when the URL has only one colon.
/// </summary>
public class UrlProtocal
{
    public string site;
    public string method;
    public int type = 1;
    public string name = "http";
    public string head = "http";
    public string port = "80";
    public List<string> parts = new List<string>();
    public List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>>();
}
