/*
 * Shows one item's detail web page with a bottom bar of actions. Start builds the page URL from
 * the item and user ids, sets up the bottom bar, and then calls base.Start. The bar depends on the
 * account type: type 2 gets BottomBar, with a contact button, and other types get CommonBottomBar.
 * The favorite check is re-read from CoreConfig on OnEnable and OnSetFront. Actions that open
 * another page or log out hide the web view first, and OnSetFront shows it again when this page
 * returns.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using LitJson;

public class ProductDetailPage : WebViewPage
{
    /// <summary>
    /// Used for the 3D-view image when the language is "us-en/"; c_Sprite is used for "zh-cn/".
    /// </summary>
    public Sprite e_Sprite;
    public Sprite c_Sprite;

    /// <summary>
    /// Must be set before Start runs, because Start reads its title and id immediately.
    /// </summary>
    public ItemInfo m_ItemInfo;
    /// <summary>
    /// Set only by RequestBrandInfo, and only when that request returns OK.
    /// </summary>
    private VendorItem m_VendorInfo;

    private Button m_BrandBtn;
    private Button m_ContactBtn;
    private Button m_FavoriteBtn;
    private Button m_PlayBtn;

    public override void Start()
    {
        m_Title = m_ItemInfo.title;
        // The detail URL carries the item id, the user id and the common API parameters. It and
        // the title are assigned before base.Start is called.
        m_Site = CoreConfig.HomeUrl + "/app/detail?id=" + m_ItemInfo.id + "&uid=" + CoreConfig.GetOne().V.UserId +
                    CoreConfig.GetOne().ApiCommonParams();
        MixDebug.Log(m_Site);
        InitAllEvents();
        base.Start();
    }

    /// <summary>
    /// Unity calls OnEnable before Start on the first activation, so m_FavoriteBtn is still null
    /// then; InitAllEvents sets the check state in that case.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();

        if (m_FavoriteBtn != null)
        {
            CheckButton check = m_FavoriteBtn.GetComponentInChildren<CheckButton>();
            if (check != null)
            {
                check.CheckedOn = CoreConfig.GetOne().IsFavoritedItem(m_ItemInfo.id);
            }
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        if (m_Webview != null)
        {
            m_Webview.Hide();
        }
    }

    private void InitAllEvents()
    {
        this.transform.Find("NavigationBar/Title").GetComponent<Text>().text = m_ItemInfo.title;

        this.transform.Find("ErrorPanel").gameObject.SetActive(false);
        // Type 2 accounts get BottomBar with contact and favorite buttons; all others get
        // CommonBottomBar with favorite only. The play button comes from whichever bar is shown.
        if (CoreConfig.GetOne().V.LoginInfo.type == 2)  // 厂家显示联系客户按键
        {
            this.transform.Find("BottomBar").gameObject.SetActive(true);
            this.transform.Find("CommonBottomBar").gameObject.SetActive(false);

            m_ContactBtn = this.transform.Find("BottomBar/Panel/Contact").GetComponent<Button>();
            // 多语言化
            m_ContactBtn.GetComponentInChildren<Text>().text = MultiLang.text("product/contact");

            m_FavoriteBtn = transform.Find("BottomBar/Panel/Favorite").GetComponent<Button>();
            m_FavoriteBtn.onClick.AddListener(() => OnFavoritesClick());
            // 多语言化
            m_FavoriteBtn.GetComponentInChildren<Text>().text = MultiLang.text("product/favorite");
            // Check状态初始化
            m_FavoriteBtn.GetComponentInChildren<CheckButton>().CheckedOn = CoreConfig.GetOne().IsFavoritedItem(m_ItemInfo.id);
            m_PlayBtn = transform.Find("BottomBar/Play").GetComponent<Button>();
        }
        else
        {
            this.transform.Find("CommonBottomBar").gameObject.SetActive(true);
            this.transform.Find("BottomBar").gameObject.SetActive(false);

            m_FavoriteBtn = transform.Find("CommonBottomBar/Panel/Favorite").GetComponent<Button>();
            m_FavoriteBtn.onClick.AddListener(() => OnFavoritesClick());
            // 多语言化
            m_FavoriteBtn.GetComponentInChildren<Text>().text = MultiLang.text("product/favorite");
            // Check状态初始化
            m_FavoriteBtn.GetComponentInChildren<CheckButton>().CheckedOn = CoreConfig.GetOne().IsFavoritedItem(m_ItemInfo.id);

            m_PlayBtn = transform.Find("CommonBottomBar/Play").GetComponent<Button>();
        }

        // The sprite is swapped in both bars, including the hidden one; Find and
        // GetComponentInChildren(true) both reach inactive objects. Any other language keeps the
        // prefab's sprite.
        if (CoreConfig.GetOne().V.Language.Equals("us-en/"))
        {
            this.transform.Find("BottomBar/Play/3DVeiwImage").GetComponentInChildren<Image>(true).sprite = e_Sprite;
            this.transform.Find("CommonBottomBar/Play/3DVeiwImage").GetComponentInChildren<Image>(true).sprite = e_Sprite;
        }
        if (CoreConfig.GetOne().V.Language.Equals("zh-cn/"))
        {
            this.transform.Find("BottomBar/Play/3DVeiwImage").GetComponentInChildren<Image>(true).sprite = c_Sprite;
            this.transform.Find("CommonBottomBar/Play/3DVeiwImage").GetComponentInChildren<Image>(true).sprite = c_Sprite;
        }

        // 无3D模型的情况下--屏蔽模型按键
        if (int.Parse(m_ItemInfo.linktype) == 0)
        {
            if (m_PlayBtn != null)
                m_PlayBtn.interactable = false;
        }
    }

    /// <summary>
    /// Insets scale from a 1136-pixel-tall portrait design: at a screen height of 2272, top is 176
    /// and bottom is 200, or 400 with a navigation bar. In landscape without a navigation bar the
    /// base height is 640, so a 1280-pixel screen also gets 176 and 200.
    /// </summary>
    public override UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
    {

        if (orientation == UniWebViewOrientation.Portrait)
        {
            int _top    = (int)(Screen.height / 1136.0f * 88.0f);
            int _bottom = (int)(Screen.height / 1136.0f * 100.0f);
            if(isNavigationBar())
            {
                _bottom = (int)(Screen.height / 1136.0f * 200.0f);
            }          
            return new UniWebViewEdgeInsets(_top, 0, _bottom, 0);
        }
        else
        {
            int _top    = (int)(Screen.height / 640.0f * 88.0f);
            int _bottom = (int)(Screen.height / 640.0f * 100.0f);
            if(isNavigationBar())
            {
                _bottom = (int)(Screen.height / 1136.0f * 200.0f);
            }    
            return new UniWebViewEdgeInsets(_top, 0, _bottom, 0);
        }
    }

    /// <summary>
    /// Unauthorized logs out through MixUIManager. KickOut shows a dialog and logs out through the
    /// SDK once the dialog's callback runs. Other errors are ignored.
    /// </summary>
    private void RequestBrandInfo()
    {
        string urlStr = CoreConfig.HomeUrl + "/app/api/vendorinfo?id=" + m_ItemInfo.vendor_id +
                            CoreConfig.GetOne().ApiCommonParams();
        HttpProxy.SendRequest<VendorInfoData>(urlStr, delegate (int status, string msg, VendorInfoData data)
        {
            if (status == (int)MixGoError.OK)
            {
                m_VendorInfo = data.data;
            }
            else if (status == (int)MixGoError.Unauthorized)
            {
                MixUIManager.GetOne().Logout();
            }
            else if (status == (int)MixGoError.KickOut)  // 账户已被禁用--强制登出
            {
                msg = MultiLang.text("login/kickout");
                MessageDialog.Show(MultiLang.text("warning/title"),
                                    MultiLang.text("login/kickout"), delegate () {
                    MixGoSDKMain.GetOne().Logout();
                });
            }
        },
        null);
    }

    public void OnShareClick()
    {
        // Requires at least one entry in image_urls, since the first URL is passed as two separate
        // arguments.
        MixUIManager.GetOne().ShowShareDialog(m_ItemInfo.title, 
            MultiLang.text("share/webpage"),
            m_ItemInfo.desc, 
            m_ItemInfo.image_urls[0], 
            m_ItemInfo.image_urls[0],
                CoreConfig.HomeUrl + "/app/share?id=" + m_ItemInfo.id + CoreConfig.GetOne().ApiCommonParams(),
                CoreConfig.GetOne().V.Site, (int)ShareType.WeChat_Fav_Type_Url);
    }

    public override void OnBackClick()
    {
        base.OnBackClick();
        if (m_Webview != null)
        {
            m_Webview.Hide();
        }
    }

    /// <summary>
    /// Requests the opposite of the check's current state; this method does not flip the check
    /// itself. With no user id, it hides the web view and logs out instead.
    /// </summary>
    public void OnFavoritesClick()
    {
        CoreConfig config = CoreConfig.GetOne();
        if (config.V.UserId != string.Empty)
        {
            CheckButton check = m_FavoriteBtn.GetComponentInChildren<CheckButton>();

            config.RequsetFavoriteOp(
                m_ItemInfo, !check.CheckedOn,
                delegate (ModelBase model)
                {
                    // 2017/5/12--多语言化
                    if (model.errcode == (int)MixGoError.Unauthorized)
                    {
                        MessageDialog.Show(MultiLang.text("me/not-login"), MultiLang.text("me/not-login-warning"),
                        null);
                    }
                });
        }
        else
        {
            if (m_Webview != null)
            {
                m_Webview.Hide();
            }
            MixGoSDKMain.GetOne().Logout();
        }
    }

    public void OnContactClick()
    {

        // The web view is a native overlay drawn above the Unity UI, so it is hidden before
        // another page is pushed.
        if (m_Webview != null)
        {
            m_Webview.Hide();
        }
        SingCustomers customer = MixUIManager.GetOne().NewPage(MixPageTag.CustomerManager) as SingCustomers;
        // The customer page is set to read-only and given this item between NewPage and PushPage,
        // so it has both before it appears.
        customer.m_Editable = false;
        customer.m_ItemInfo = m_ItemInfo;
        MixUIManager.GetOne().PushPage(MixPageTag.CustomerManager);
    }

    public void OnPlayClick()
    {
        // 带模型的大图进入查看
        if (m_Webview != null)
        {
            m_Webview.Hide();
        }

        ModelViewerPage nextPage = MixUIManager.GetOne().NewPage(PageTag.ModelViewerPage) as ModelViewerPage;
        nextPage.SetItemInfo(m_ItemInfo);
        MixUIManager.GetOne().PushPage(nextPage);
    }

    /// <summary>
    /// Runs when this page returns to the front. It re-reads the favorite state, which may have
    /// changed elsewhere, and shows the web view that was hidden when leaving.
    /// </summary>
    public override void OnSetFront()
    {
        base.OnSetFront();

        if (m_FavoriteBtn != null)
        {
            CheckButton check = m_FavoriteBtn.GetComponentInChildren<CheckButton>();
            if (check != null)
            {
                check.CheckedOn = CoreConfig.GetOne().IsFavoritedItem(m_ItemInfo.id);
            }
        }
        if (m_Webview != null)
        {
            m_Webview.Show();
        }
    }
}
