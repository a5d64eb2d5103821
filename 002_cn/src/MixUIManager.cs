/*
 * Specializes MixGoSDKMain for this app. It names the page tags used as the main, login, register,
 * recovery, model, scan and DIY views, decides the first page at startup, and holds data shared by
 * pages, such as the profile stored by MePage. GetOne finds the instance in the scene on each
 * call, and most lifecycle overrides only forward to the base class.
 */
using UnityEngine;
using BestHTTP;
using LitJson;
using System.Collections.Generic;

public class MixUIManager : MixGoSDKMain
{
    /// <summary>
    /// Null until MePage stores a profile after a successful profile request.
    /// </summary>
    public ProfileData m_Profile = null;
    public List<CategoryItem> m_Categories = new List<CategoryItem>();
    public List<NotifyItem> m_Notifications = new List<NotifyItem>();

    /// <summary>
    /// Searches the scene with FindObjectOfType on each call and stores the result in
    /// PagesManager.mInstance before casting. The search runs every time, and the method returns
    /// null when no MixUIManager exists.
    /// </summary>
    public static MixUIManager GetOne()
    {
        PagesManager.mInstance = Object.FindObjectOfType<MixUIManager>();
        return (MixUIManager)PagesManager.mInstance;
    }

    override public void OnEnabled()
    {
        base.OnEnabled();
    }

    override public void Start()
    {
        base.Start();
    }

    override public void Update()
    {
        base.Update();
    }

    override public void OnDestroy()
    {
        base.OnDestroy();
    }

    override public void OnApplicationFocus(bool hasFocus)
    {
        base.OnApplicationFocus(hasFocus);

    }

    override public void OnApplicationPause(bool pauseStatus)
    {
        base.OnApplicationPause(pauseStatus);

    }

    override public void OnApplicationQuit()
    {
        base.OnApplicationQuit();

    }

    /// <summary>
    /// Base settings load first, then the view-page tags are replaced with this app's pages.
    /// </summary>
    override public void InitConfig()
    {
        base.InitConfig();
        MainViewPage = MixPageTag.TabMainPage;
        LoginViewPage = MixPageTag.AgentLoginPage;
        RegisterViewPage = MixPageTag.VisitRegisterPage;
        RecoverViewPage = MixPageTag.BackPawPage;
		ModelViewPage = PageTag.ModelViewerPage;
		ScanViewPage = PageTag.ScanViewerPage;
		DiyViewPage = MixPageTag.MyDiyViewerPage;
    }

    /// <summary>
    /// Without a stored UserId the main tab page opens at once; with one, a check request is sent
    /// first. Every branch of the callback pushes TabMainPage, so the check only changes when the
    /// main page appears.
    /// </summary>
    override public void StartUI()
    {
        if (string.IsNullOrEmpty(CoreConfig.GetOne().V.UserId))
        {
            PushPage(MixPageTag.TabMainPage);
        }
        else
        {
            string url = CoreConfig.HomeUrl + "/app/api/check?id=" + CoreConfig.GetOne().V.UserId + "&token=" + CoreConfig.GetOne().V.Token + CoreConfig.GetOne().ApiCommonParams();
            MixDebug.print(CoreConfig.HomeUrl + "/app/api/check?id=" + CoreConfig.GetOne().V.UserId);
            BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new System.Uri(url), (req, resp) =>
            {
                if (req.State == HTTPRequestStates.Finished)
                {
                    if (resp.IsSuccess)
                    {
                        // Parsing happens only on a successful response, and status 0 and any
                        // other status push the same page.
                        JsonData data = JsonMapper.ToObject(new JsonReader(resp.DataAsText));
                        if ((int)data["status"] == 0)
                        {
                            PushPage(MixPageTag.TabMainPage);
                        }
                        else
                        {
                            PushPage(MixPageTag.TabMainPage);
                        }
                    }
                    else
                    {
                        PushPage(MixPageTag.TabMainPage);
                    }
                }
                else
                {
                    PushPage(MixPageTag.TabMainPage);
                }
            });
            HTTPManager.SendRequest(request);
        }
    }

    override public void ShowMainPage(PageTag from)
    {
        PushPage(MixPageTag.TabMainPage);
    }
    
    /// <summary>
    /// After the base logout, resets to the first tab when a TabPage is an ancestor, then pops the
    /// current page. It then pushes LoginViewPage, which InitConfig set to the agent login page.
    /// </summary>
    override public void Logout()
    {
        base.Logout();
        TabPage tab = GetComponentInParent<TabPage>();
        if (tab != null)
        {
            tab.OnTab(0);
        }
        MixUIManager.GetOne().PopPage();
        MixUIManager.GetOne().PushPage(LoginViewPage);
    }

    /// <summary>
    /// Appends seven fixed categories with ids 32 to 36, 38 and 39, with name equal to cate. The
    /// list is not cleared, so a second call adds duplicates.
    /// </summary>
    private void AddDefaultCategories()
    {
        CategoryItem model = new CategoryItem();
        model.id = "32";
        model.name = "sofa";
        model.cate = "sofa";
        m_Categories.Add(model);

        model = new CategoryItem();
        model.id = "33";
        model.name = "chair";
        model.cate = "chair";
        m_Categories.Add(model);

        model = new CategoryItem();
        model.id = "34";
        model.name = "table";
        model.cate = "table";
        m_Categories.Add(model);

        model = new CategoryItem();
        model.id = "35";
        model.name = "chaji";
        model.cate = "chaji";
        m_Categories.Add(model);

        model = new CategoryItem();
        model.id = "36";
        model.name = "pedal";
        model.cate = "pedal";
        m_Categories.Add(model);

        model = new CategoryItem();
        model.id = "38";
        model.name = "swing";
        model.cate = "swing";
        m_Categories.Add(model);

        model = new CategoryItem();
        model.id = "39";
        model.name = "other";
        model.cate = "other";
        m_Categories.Add(model);
    }
}
