/*
 * Serves as the app's root page manager. On Start it copies the debug and server fields into
 * MixDebug and the shared CoreConfig, wires the share and SMS result handlers, and pushes a
 * start-advert page. When the advert finishes, it leads to an intro page on first launch or to the
 * main viewer. Half a second later DelayInit runs one Vuforia init cycle that captures the
 * trackers, lets DatabaseConfig initialize and then unregisters the callbacks. The pause and focus
 * callbacks share four flags so the top page is told when the app goes to the background and comes
 * back. Other methods build share content, turn deep-link URLs into page pushes, detect AR-capable
 * devices by name and attach prefabs under MainObjRoot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using LitJson;
using Vuforia;
using Loader;
using UnityEngine.Networking;
using cn.SMSSDK.Unity;
//=====================================================================================
/// 主逻辑
//=====================================================================================
public class MixGoSDKMain : PagesManager
{
#region MACRO
    //测试型号
    public string TestModel = "656c4a50929241bf91954deb12af5840";
    //Debug开关
    public bool ISDEBUG = true;
    /// <summary>
    /// These switches, DEBUGLEVEL and OPENEDTAG are copied into the static MixDebug settings by
    /// InitConfig, so inspector changes take effect only if made before Start.
    /// </summary>
    public bool ISDLLDEBUG = true;
    public bool ISLANGDEBUG = true;
    public int DEBUGLEVEL = 0;

    /// <summary>
    /// The three version numbers are copied into ConfigInfo by InitConfig and are not read anywhere
    /// else in this class.
    /// </summary>
    public int APIVERSION = 3;
    public int MODELAPIVERSION = 3;
    public int MODELVERSION = 2;

    /// <summary>
    /// Passed unchanged into ConfigInfo.ConfigMagic.
    /// </summary>
    public string CONFIG_MAGIC = "SINGMR_20170417_1";
    /// <summary>
    /// Handed to CoreConfig as HomeUrl and ModelUrl by InitConfig.
    /// </summary>
    public string HOME_URL = "http://www.app-home.example";
    public string MODEL_URL = "http://www.model-host.example";
    public string VERSION = "60";

    /// <summary>
    /// Project, site, company and user directory names go into ConfigInfo as Project, Site,
    /// CompanyDir and UserDir.
    /// </summary>
    public string PROJECT = "mixgo";
    public string SITE = "default";
    public string COMPANY = "mixgo";
    public string USERDIR = "private";

    public Color ActiveColor;
    public Color NegtiveColor;
    public Color TitleColor;
    public Color DisableColor;

    /// <summary>
    /// Language package names, passed to CoreConfig as m_LangPackages.
    /// </summary>
    public List<string> LANGPACKAGES = new List<string>{"sdk","mixgo"};

    /// <summary>
    /// The main page is chosen through this field: StartUI, ShowMainPage and the deep-link routes
    /// in JumpToUrl all push MainViewPage, so a subclass or the inspector can redirect every one of
    /// them at once.
    /// </summary>
    public PageTag MainViewPage = PageTag.ModelViewerPage;
    public PageTag LoginViewPage = PageTag.LoginPage;
    public PageTag RegisterViewPage = PageTag.RegisterPage;
    public PageTag RecoverViewPage = PageTag.RecoveryPage;
    public PageTag RecoverNextViewPage = PageTag.RecoveryNextPage;

    /// <summary>
    /// Of this group only StartAdvViewPage is used here: StartAPP builds the advert page from it.
    /// </summary>
    public PageTag ModelViewPage = PageTag.ModelViewerPage;
    public PageTag ScanViewPage = PageTag.ScanViewerPage;
    public PageTag DiyViewPage = PageTag.DiyViewerPage;
    public PageTag StartAdvViewPage = PageTag.StartAdvPage;
    
    public PageTag ConfirmViewDialog = PageTag.ConfirmDialog;
    public PageTag MessageViewDialog = PageTag.MessageDialog;
    public PageTag RecViewDialog = PageTag.RecDialog;
    public PageTag SnapViewDialog = PageTag.SnapDialog;

    public PageTag WebViewPage = PageTag.WebPage;

    /// <summary>
    /// Assigned to MixDebug.OpendTags in InitConfig.
    /// </summary>
    public List<string> OPENEDTAG = new List<string>{ "MixUIManager", "DownloadUser", "DIYViewerPage", "DatabasePage" };
#endregion

#region CORE
    /// <summary>
    /// The shared CoreConfig singleton, set by InitConfig.
    /// </summary>
    protected CoreConfig m_Config;
    /// <summary>
    /// Only written by setTimeStamp and read by getTimeStamp.
    /// </summary>
    protected float m_GameTime = 0f;

    // ARKIT
    protected bool isARKitDone = false;
    /// <summary>
    /// isARKitDone caches the device check in IsARKitSupported, and the first call overwrites
    /// isARkitSupport, so its initial true is not a result. isARInit becomes true in the Vuforia
    /// started callback and false on failure or UnInitVuforiaAR.
    /// </summary>
    protected bool isARkitSupport = true;
    protected bool isARInit = false;

    /// <summary>
    /// Pause and focus bookkeeping shared by OnApplicationPause, OnApplicationFocus,
    /// OnApplicationQuit and OnEnabled. isPauseGame marks that a pause should notify the top page,
    /// and isGamePaused records that it was notified.
    /// </summary>
    protected bool isPause = false;
    protected bool isFocus = false;
    protected bool isPauseGame = false;
    protected bool isGamePaused = false;
#endregion

#region DATABASE
    /// <summary>
    /// Optional. DelayInit calls its Init only when it is assigned.
    /// </summary>
    public DatabasePage DatabaseConfig;
#endregion

#region WORLD
    /// <summary>
    /// The single instance of TargetGround, created under MainObjRoot by InitVuforiaAR. Later calls
    /// reactivate it instead of creating another.
    /// </summary>
    protected GameObject m_GroundConfig = null;
    /// <summary>
    /// Filled in by the Vuforia started callback and left in place after UnInitVuforiaAR.
    /// </summary>
    protected ObjectTracker m_ObjectTracker;
    protected PositionalDeviceTracker m_PosDeviceTracker;

    /// <summary>
    /// The delegates are kept in fields so UnInitVuforiaAR can unregister the exact instances that
    /// InitVuforiaAR registered.
    /// </summary>
    protected Action onVuforiaInited;
    protected Action onVuforiaStarted;
    protected Action<VuforiaUnity.InitError> onVuforiaFailed;
#endregion

#region OutGame
    /// <summary>
    /// The success callback fires only for a successful CommitCode action. The fail callback fires
    /// for a failure of any action.
    /// </summary>
    public Action onSMSSuccessCallback;
    public Action onSMSFailCallback;
#endregion

    //=====================================================================================
    // PREFAB
    //----------------------------
    public Camera ARCamera;                         //AR场景摄像头

    /// <summary>
    /// Parent for the ground instance, bound objects and the DownloadGlobal that the database
    /// methods toggle.
    /// </summary>
    public GameObject MainObjRoot;                  // ROOT路径
    public GameObject TargetGround;                 // 地面求
    public GameObject TargetOutline;                // 轮廓
    public GameObject TargetSucker;                 // 吸盘
    public GameObject GlobalSunlight;               // 太阳光

    //=====================================================================================
    // PAGES
    //----------------------------
    public OpCaptureImage MainCapture;
    /// <summary>
    /// StartAPP fetches both SDK components from this GameObject, so both must be attached to it.
    /// </summary>
    public cn.sharesdk.unity3d.ShareSDK ShareSDK;
    public cn.SMSSDK.Unity.SMSSDK SmsSDK;

//=======================================
// 核心逻辑
    public virtual void OnEnabled()
    {
        // Resets the pause, focus and pause-game flags. isGamePaused is left as it is.
        isPause = false;
        isFocus = false;
        isPauseGame = false;
    }

    /// <summary>
    /// Finds the scene instance on the first call and caches it in the inherited mInstance. Returns
    /// null if there is none or if the cached object is not a MixGoSDKMain.
    /// </summary>
    public static MixGoSDKMain GetOne()
    {
        if (mInstance == null)
        {
            mInstance = FindObjectOfType<MixGoSDKMain>();
        }

        return mInstance as MixGoSDKMain;
    }

    /// <summary>
    /// Plain accessors for the camera and for the trackers that InitVuforiaAR captures. The
    /// trackers are null until Vuforia has started at least once.
    /// </summary>
    public Camera getARCamera()
    {
        return ARCamera;
    }

    public ObjectTracker getObjectTracker()
    {
        return m_ObjectTracker;
    }

    public PositionalDeviceTracker getPosDeviceTracker()
    {
        return m_PosDeviceTracker;
    }

    /// <summary>
    /// StartAPP needs the base setup to run first. DelayInit is invoked by its name as a string, so
    /// renaming that method silently stops AR and database initialization.
    /// </summary>
    public override void Start()
    {
        base.Start();
        StartAPP();
        Invoke("DelayInit", 0.5f);
    }

    public override void Update()
    {
        base.Update();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void OnBack()
    {
        base.OnBack();
    }

    /// <summary>
    /// pauseStatus is ignored; the flags decide what happens. The first call notifies the top page
    /// only if isPauseGame is set, then marks isPause. A call while isPause is already set only
    /// arms isFocus. Example: pause(true) sets isPause; pause(false) then sets isFocus; focus(true)
    /// clears both and calls OnSetFront if isGamePaused.
    /// </summary>
    public virtual void OnApplicationPause(bool pauseStatus)
    {
        if (isPause == false)
        {
            if (isPauseGame)
            {
                isPauseGame = false;
                isGamePaused = true;
                var top = getTopPage();
                if (top != null)
                {
                    top.OnSetBackground();
                }
            }
        }
        else
        {
            isFocus = true;
        }

        isPause = true;
    }

    /// <summary>
    /// A focus event does something only once isFocus has been armed. It clears both flags and
    /// brings the top page back to the front if it was sent to the background.
    /// </summary>
    public virtual void OnApplicationFocus(bool hasFocus)
    {
        if (isFocus)
        {
            isPause = false;
            isFocus = false;

            if (isGamePaused)
            {
                isGamePaused = false;
                var top = getTopPage();
                if (top != null)
                {
                    top.OnSetFront();
                }
            }
        }

        // If isPause is still set, for example on focus loss while paused, isFocus is armed so the
        // next focus event completes the resume.
        if (isPause)
        {
            isFocus = true;
        }
    }

    /// <summary>
    /// Clears the pause bookkeeping on exit. isGamePaused is left untouched.
    /// </summary>
    public virtual void OnApplicationQuit()
    {
        isPause = false;
        isFocus = false;
        if (isPauseGame)
        {
            isPauseGame = false;
        }
    }

    /// <summary>
    /// InitAR calls this callback on both success and failure, so DatabaseConfig.Init runs whatever
    /// the AR outcome. UnInitAR afterwards only unregisters callbacks and clears isARInit; the
    /// trackers stay stored.
    /// </summary>
    public virtual void DelayInit()
    {
        InitAR(delegate()
        {
            if(DatabaseConfig != null)
            {
                DatabaseConfig.Init();
            }
            UnInitAR();
        });
    }

    /// <summary>
    /// Must run before anything reads CoreConfig. StartAPP calls it before the advert's done
    /// handler queries CheckFirstLaunch.
    /// </summary>
    public virtual void InitConfig()
    {
        MixDebug.isDebug = ISDEBUG;
        MixDebug.isDLLDebug = ISDLLDEBUG;
        MixDebug.isLangDebug = ISLANGDEBUG;
        MixDebug.logLevel = DEBUGLEVEL;
        MixDebug.OpendTags = OPENEDTAG;

        ConfigInfo cconfig = new ConfigInfo();
        cconfig.ConfigMagic = CONFIG_MAGIC;
        cconfig.Version = VERSION;
        cconfig.APIVersion = APIVERSION;
        cconfig.ModelAPIVersion = MODELAPIVERSION;
        cconfig.ModelVersion = MODELVERSION;
        cconfig.Site = SITE;
        cconfig.Project = PROJECT;
        cconfig.CompanyDir = COMPANY;
        cconfig.UserDir = USERDIR;
        cconfig.HomeUrl = HOME_URL;
        cconfig.ModelUrl = MODEL_URL;
        cconfig.m_LangPackages = LANGPACKAGES;

        // Lets CoreConfig start coroutines through this MonoBehaviour. m(u, v) is called here to
        // produce the IEnumerator that StartCoroutine then drives.
        cconfig.Coroutine_Event = delegate (Func<string, int, IEnumerator> m, string u, int v)
        {
            StartCoroutine(m(u,v));
        };

        m_Config = CoreConfig.GetOne();
        m_Config.InitConfig(cconfig);
    }

    // Use this for initialization
    public virtual void StartAPP()
    {
        // Sets full screen at the current width and height and hides the status and navigation
        // bars before any page is shown.
        MixDebug.Log("MixUIManager Start()");
        UnityEngine.Screen.SetResolution(UnityEngine.Screen.width, UnityEngine.Screen.height, true);
        ApplicationChrome.statusBarState = ApplicationChrome.States.Hidden; 
        ApplicationChrome.navigationBarState = ApplicationChrome.States.Hidden;

        // The capture component must be on this same GameObject; otherwise MainCapture is null.
        MainCapture = GetComponent<OpCaptureImage>();
        MainCanvas.gameObject.SetActive(true);

        MixDebug.Log("MixUIManager Start()---->ssdk");
        InitConfig();

        // GetComponent returns null when a component is missing, and the next two lines would then
        // fail with a NullReferenceException.
        ShareSDK = GetComponent<cn.sharesdk.unity3d.ShareSDK>();
        SmsSDK = GetComponent<cn.SMSSDK.Unity.SMSSDK>();
        ShareSDK.shareHandler = OnShareResultHandler;
        SmsSDK.setHandler(new MixSMSHandler(OnSMSResultSuccess, OnSMSResultFail));

        // The advert is the first page pushed. Its events decide what follows.
        StartAdvPage adv = NewPage(StartAdvViewPage) as StartAdvPage;
        // Pops the advert before pushing the next page, so the intro (on first launch) or the main
        // page becomes the top page.
        adv.OnDoneEvent = delegate () { PopPage(); if (CoreConfig.GetOne().CheckFirstLaunch()) PushPage(MixPageTag.IntroducePage); else StartUI(); };
        // Tapping the advert opens its URL externally and then finishes the advert exactly as if
        // it had completed.
        adv.OnTriggerEvent = delegate (string url) { Application.OpenURL(url); adv.OnDoneEvent(); };
        PushPage(adv);
    }

    /// <summary>
    /// Subclasses can override this to choose the first page after the intro or advert.
    /// </summary>
    public virtual void StartUI()
    {
        PushPage(MainViewPage);
    }

    public void setTimeStamp(float stamp)
    {
        m_GameTime = stamp;
    }

    public float getTimeStamp()
    {
        return m_GameTime;
    }

    public Canvas GetMainCanvas()
    {
        return MainCanvas;
    }

    /// <summary>
    /// Fills one ShareContent according to stype. The URL type also sets an image path. The private
    /// AR type sets no text or title on the main message and instead attaches a customized message
    /// for the three WeChat platform types. Every other type gets image URL, title, text and links.
    /// </summary>
    public void ShowShareDialog(String title, String content, String comment, String thumbUrl, String imgurl, String url, String site, int stype)
    {
        cn.sharesdk.unity3d.ShareContent msg = new cn.sharesdk.unity3d.ShareContent();

        if (stype == (int)ShareType.WeChat_Fav_Type_Url)
        {
            msg.SetText(content);
            msg.SetTitle(title);
            msg.SetTitleUrl(url);

            //图片
            msg.SetThumbImageUrl(thumbUrl);//微信朋友圈
            msg.SetImagePath(imgurl);//微信收藏
            msg.SetUrl(url);
            msg.SetComment(comment);
            msg.SetSite(site);
            msg.SetSiteUrl(CoreConfig.HomeUrl);

        }
        else if (stype == (int)ShareType.WeChat_Fav_Type_Private_Ar)
        {
            msg.SetImagePath(imgurl);//微信收藏
            msg.SetUrl(url);
            msg.SetComment(comment);
            msg.SetSite(site);
            msg.SetSiteUrl(CoreConfig.HomeUrl);

            // The customized message uses title as its text and carries its own share type and
            // object id.
            cn.sharesdk.unity3d.ShareContent weixinMsg = new cn.sharesdk.unity3d.ShareContent();
            weixinMsg.SetText(title);
            weixinMsg.SetImagePath(imgurl);
            weixinMsg.SetShareType((int)ShareType.WeChat_Fav_Type_Private_Ar);
            weixinMsg.SetObjectID("Weixin");

            msg.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.WeChat, weixinMsg);
            msg.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.WeChatMoments, weixinMsg);
            msg.SetShareContentCustomize(cn.sharesdk.unity3d.PlatformType.WeChatFavorites, weixinMsg);
        }
        else if (stype == (int)ShareType.WeChat_Fav_Type_Ar)
        {
            msg.SetText(content);
            msg.SetImageUrl(imgurl);
            msg.SetTitle(title);
            msg.SetTitleUrl(url);
            msg.SetSite(site);
            msg.SetSiteUrl(CoreConfig.HomeUrl);
            msg.SetUrl(url);
            msg.SetThumbImageUrl(thumbUrl);
            msg.SetComment(comment);
            msg.SetShareType(stype);
        }
        else
        {
            msg.SetText(content);
            msg.SetImageUrl(imgurl);
            msg.SetTitle(title);
            msg.SetTitleUrl(url);
            msg.SetSite(site);
            msg.SetSiteUrl(CoreConfig.HomeUrl);
            msg.SetUrl(url);
            msg.SetThumbImageUrl(thumbUrl);
            msg.SetComment(comment);
        }

        // Runs for every branch, so stype is always the share type of the main message.
        msg.SetShareType(stype);

        // Passes a null platform list with position 100, 100 and the finished content to ShareSDK.
        ShareSDK.ShowPlatformList(null, msg, 100, 100);
    }

    /// <summary>
    /// Results are only logged. Success logs the JSON of the result table, and failure reads its
    /// error_code and error_msg entries. For any other state the logged string is empty.
    /// </summary>
    protected void OnShareResultHandler(int reqID, cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable result)
    {
        String resStr = String.Empty;
        if (state == cn.sharesdk.unity3d.ResponseState.Success)
        {
            resStr += "share\u00A0result\u00A0:";
            resStr += MiniJSON.jsonEncode(result);
        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
        {
            resStr += "fail!\u00A0error\u00A0code\u00A0=\u00A0" + result["error_code"] + ";\u00A0error\u00A0msg\u00A0=\u00A0" + result["error_msg"];
        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Cancel)
        {
            resStr += "cancel\u00A0!";
        }
        MixDebug.Log(resStr);
    }

    /// <summary>
    /// action is cast to ActionType, and only CommitCode raises onSMSSuccessCallback. resp is not
    /// used.
    /// </summary>
    protected void OnSMSResultSuccess(int action, System.Object resp)
    {
        ActionType theAction = (ActionType)action;
        if(theAction == ActionType.CommitCode)
        {
            if(onSMSSuccessCallback != null)
            {
                onSMSSuccessCallback();
            }
        }
    }

    /// <summary>
    /// Fires onSMSFailCallback whatever the action was. resp is not used.
    /// </summary>
    protected void OnSMSResultFail(int action, System.Object resp)
    {
        if (onSMSFailCallback != null)
        {
            onSMSFailCallback();
        }
    }

    /// <summary>
    /// from is ignored. The main page is pushed in every case.
    /// </summary>
    public virtual void ShowMainPage(PageTag from)
    {
        PushPage(MainViewPage);
    }

    /// <summary>
    /// Clears the stored login by replacing it with an empty LoginData and a null second argument.
    /// </summary>
    public virtual void Logout()
    {
        CoreConfig.GetOne().UpdateLoginInfo(new LoginData(), null);
    }

    public override void JumpToUrl(string url)
    {
        base.JumpToUrl(url);
        // The base handling runs first, then the parsed type picks a route. Types 1 and 2 just
        // push the main page, and any other type does nothing more here.
        UrlProtocal protocal = ParaseUrl(url);
        switch (protocal.type)
        {
            case 1:
                PushPage(MainViewPage);
                break;
            case 2:
                PushPage(MainViewPage);
                break;
            // Pushes the main page, then each non-empty part as a page tag in order. Example:
            // parts "", A, B push Main, A and B, leaving B on top.
            case 3:
                string nextPage = protocal.method;
                List<string> table = protocal.parts;

                PushPage(MainViewPage);
                foreach (string page in table)
                {
                    if (string.IsNullOrEmpty(page))
                    {
                        continue;
                    }
                    PushPage((PageTag)(HeritableEnum.HEnum)page);
                }

                BasePage top = getTopPage();
                // The search includes inactive children and also any BasePage on the top page's
                // own GameObject.
                BasePage[] childPages = top.GetComponentsInChildren<BasePage>(true);

                // The top page receives the parameters in both branches. When its name differs
                // from method, the first child page whose name matches method also receives them.
                if (top.mPageName.ToString().Equals(nextPage))
                {
                    top.HandleJumpUrl(protocal.param);
                }
                else
                {
                    top.HandleJumpUrl(protocal.param);
                    foreach (BasePage child in childPages)
                    {
                        if (child.mPageName.ToString().Equals(nextPage))
                        {
                            child.HandleJumpUrl(protocal.param);
                            break;
                        }
                    }
                }
                break;
        }
    }

    public void OpenPhoneCall(String number)
    {
        Application.OpenURL("tel://" + number);
    }

#region Vuforia
    /// <summary>
    /// InitAR, UnInitAR, StartARCamera and StopARCamera are thin wrappers over the Vuforia versions
    /// below.
    /// </summary>
    public void InitAR(Action onInited = null)
    {
        InitVuforiaAR(onInited);
    }

    public void UnInitAR(Action onAction = null)
    {
        UnInitVuforiaAR(onAction);
    }

    /// <summary>
    /// true resets and hides the ground's positioning behaviour; false resets it the other way and
    /// shows it.
    /// </summary>
    public void SetInitFlag(bool isInited)
    {
        if (isInited)
        {
            SetVuforiaARInited();
        }
        else
        {
            SetVuforiaARUnInited();
        }
    }

    public void StartARCamera(Action<UnityARPlaneEventType, GameObject> onAction = null)
    {
        StartVuforiaCamera(onAction);
    }

    public void StopARCamera()
    {
        StopVuforiaCamera();
    }

    /// <summary>
    /// True only between the Vuforia started callback and the next failure or UnInitVuforiaAR.
    /// </summary>
    public bool isARInited()
    {
        return isARInit;
    }

    public void InitVuforiaAR(Action onAction = null)
    {
        // The ground prefab is instantiated only on devices that pass IsARKitSupported, and only
        // once. Later calls just reactivate it.
        if (IsARKitSupported() && TargetGround != null && m_GroundConfig == null)
        {
            m_GroundConfig = UnityEngine.Object.Instantiate(TargetGround) as GameObject;
            m_GroundConfig.transform.SetParent(MainObjRoot.transform);
            m_GroundConfig.transform.localPosition = new Vector3(0, 0, 0);
            m_GroundConfig.transform.localRotation = Quaternion.identity;
            m_GroundConfig.transform.localScale = new Vector3(1, 1, 1);
            m_GroundConfig.SetActive(true);
        }
        else if (IsARKitSupported() && m_GroundConfig != null)
        {
            m_GroundConfig.SetActive(true);
        }

        // On failure the flag is cleared, the camera is stopped and the positioning behaviour is
        // hidden, and onAction still runs, so callers continue either way.
        onVuforiaFailed = (err) =>
        {
            isARInit = false;
            StopARCamera();
            SetInitFlag(true);
            Debug.LogError("onVuforiaFailed" + err.ToString());
            if (onAction != null)
            {
                onAction();
            }
            string userError = string.Empty;
            switch (err)
            {
                case VuforiaUnity.InitError.INIT_EXTERNAL_DEVICE_NOT_DETECTED:
                    userError = "Failed to initialize Vuforia because this device is not docked with required external hardware.";
                    break;

                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_MISSING_KEY:
                    userError = "Vuforia App key is missing. Please get a valid key, by logging into your account at developer.vuforia.com and creating a new project";
                    break;

                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_INVALID_KEY:
                    userError = "Invalid Key used. Please make sure you are using a valid Vuforia App Key";
                    break;

                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_TRANSIENT:
                    userError = "Unable to contact server. Please try again later.";
                    break;

                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_NO_NETWORK_PERMANENT:
                    userError = "No network available. Please make sure you are connected to the internet.";
                    break;

                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_CANCELED_KEY:
                    userError = "This App license key has been cancelled and may no longer be used. Please get a new license key.";
                    break;

                case VuforiaUnity.InitError.INIT_LICENSE_ERROR_PRODUCT_TYPE_MISMATCH:
                    userError = "Vuforia App key is not valid for this product. Please get a valid key, by logging into your account at developer.vuforia.com and choosing the right product type during project creation";
                    break;

                case VuforiaUnity.InitError.INIT_DEVICE_NOT_SUPPORTED:
                    userError = "Failed to initialize Vuforia because this device is not supported.";
                    break;

                case VuforiaUnity.InitError.INIT_ERROR:
                    userError = "Failed to initialize Vuforia.";
                    break;

                default:
                    break;
            }
        };

        // Empty, but registered so the initialized slot has an instance that UnInitVuforiaAR can
        // unregister.
        onVuforiaInited = delegate ()
        {
        };

        // Runs once Vuforia has started. It grabs the trackers and then turns the camera back off,
        // so this cycle only probes and prepares AR and leaves nothing running.
        onVuforiaStarted = () =>
        {
            isARInit = true;
            m_ObjectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (m_ObjectTracker == null)
            {
                Debug.LogError("Object Tracker is NULL!");
            }
            if(IsARKitSupported())
            {
                m_PosDeviceTracker = TrackerManager.Instance.GetTracker<PositionalDeviceTracker>();
                if (m_PosDeviceTracker == null)
                {
                    Debug.LogError("Position Device Tracker is NULL!");
                }
            }
            StopARCamera();
            SetInitFlag(true);
            if (onAction != null)
            {
                onAction();
            }
        };

        // The fields are overwritten on each call, so each InitVuforiaAR needs a matching
        // UnInitVuforiaAR first, or earlier delegates stay registered.
        StartARCamera();
        // Callbacks are registered before InitVuforia so that none of its events is missed.
        VuforiaRuntime.Instance.RegisterVuforiaInitErrorCallback(onVuforiaFailed);
        VuforiaARController.Instance.RegisterVuforiaInitializedCallback(onVuforiaInited);
        VuforiaARController.Instance.RegisterVuforiaStartedCallback(onVuforiaStarted);
        VuforiaRuntime.Instance.InitVuforia();
    }

    /// <summary>
    /// Unregisters the delegates stored by the last InitVuforiaAR and clears isARInit. The camera
    /// and the trackers are left as they are.
    /// </summary>
    public void UnInitVuforiaAR(Action onAction = null)
    {
        isARInit = false;
        VuforiaRuntime.Instance.UnregisterVuforiaInitErrorCallback(onVuforiaFailed);
        VuforiaARController.Instance.UnregisterVuforiaInitializedCallback(onVuforiaInited);
        VuforiaARController.Instance.UnregisterVuforiaStartedCallback(onVuforiaStarted);
        if (onAction != null)
        {
            onAction();
        }
    }

    /// <summary>
    /// Uses the first MixGoContentPositioningBehaviour under the ground, including an inactive one.
    /// This does nothing if the ground was never created.
    /// </summary>
    public void SetVuforiaARInited()
    {
        if (m_GroundConfig != null)
        {
            MixGoContentPositioningBehaviour positionBehaviour = m_GroundConfig.GetComponentInChildren<MixGoContentPositioningBehaviour>(true);
            if (positionBehaviour != null)
            {
                positionBehaviour.Reset(true);
                positionBehaviour.gameObject.SetActive(false);
            }
        }
    }

    public void SetVuforiaARUnInited()
    {
        if (m_GroundConfig != null)
        {
            MixGoContentPositioningBehaviour positionBehaviour = m_GroundConfig.GetComponentInChildren<MixGoContentPositioningBehaviour>(true);
            if (positionBehaviour != null)
            {
                positionBehaviour.Reset(false);
                positionBehaviour.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Nothing happens when ARCamera is unset, and in that case onAction is not called either.
    /// </summary>
    public void StartVuforiaCamera(Action<UnityARPlaneEventType, GameObject> onAction = null)
    {
        if (ARCamera != null)
        {
            ARCamera.gameObject.SetActive(true);

            // On devices with a ground, the callback is kept for the positioning behaviour to
            // raise when it locates a plane.
            if (IsARKitSupported() && m_GroundConfig != null && onAction != null)
            {
                MixGoContentPositioningBehaviour positionBehaviour = m_GroundConfig.GetComponentInChildren<MixGoContentPositioningBehaviour>(true);
                positionBehaviour.OnLocateEvent = onAction;
            }
            else if (onAction != null)
            {
                // Without plane support the callback fires at once with NONE and a null object, so
                // callers always get an answer.
                onAction(UnityARPlaneEventType.NONE, null);
            }
        }
    }

    public void StopVuforiaCamera()
    {
        if (ARCamera != null)
        {
            ARCamera.gameObject.SetActive(false);
        }
    }
#endregion VUFORIA

#region AR
    /// <summary>
    /// The first call decides the result, and it is cached for the lifetime of this component.
    /// </summary>
    public override bool IsARKitSupported()
    {
        if (isARKitDone)
        {
            return isARkitSupport;
        }
        List<string> ARModels = new List<string>
        {
            "Samsung Galaxy S6",
            "Samsung Galaxy S6 Edge",
            "Samsung Galaxy S7",
            "Samsung Galaxy S7 Edge",
            "Samsung Galaxy S8",
            "Samsung Galaxy S8 +",
            "Samsung Galaxy Note 5 (Exynos)",
            "Samsung Galaxy Note 8",
            "Xiaomi Redmi Note 3",
            "Xiaomi Redmi 3S",
            "Google Pixel",
            "Google Pixel XL",
            "Google Nexus 6P",
            "OPPO R9s",
            "OPPO R9s Plus",
            "OPPO R11t",
            "Motorola Moto G4",
            "Samsung Galaxy A5"
        };

        MixDebug.Log("Device Name:"+ SystemInfo.deviceName);
        // Each listed model is split on spaces, and a token counts if the lowercased device name
        // contains it. Example: "Google Pixel" against the device name "google pixel 2" finds 2 of
        // 2 tokens and matches.
        foreach (string modelName in ARModels)
        {
            string[] tokens = modelName.Split(' ');
            int compareCount = 0;
            foreach (string token in tokens)
            {
                if (SystemInfo.deviceName.ToLower().Contains(token.Trim().ToLower()))
                {
                    compareCount++;
                }
            }
            if (compareCount > 0)
            {
                // A model matches when all its tokens are found or when more than two are.
                // Example: "Galaxy S8" against "Samsung Galaxy S8" finds only 2 of 3 and does not
                // match.
                if (compareCount >= tokens.Length || compareCount > 2)
                {
                    isARKitDone = true;
                    isARkitSupport = true;
                    return true;
                }
            }
        }

        // No model matched, so the negative result is cached.
        isARKitDone = true;
        isARkitSupport = false;
        return false;
    }
#endregion AR

#region Database
    /// <summary>
    /// Shows or hides the first DownloadGlobal found under MainObjRoot, including an inactive one.
    /// Nothing happens if there is no root or no such component.
    /// </summary>
    public void ActiviteDatabases()
    {
        if(MainObjRoot != null)
        {
            DownloadGlobal dlobj = MainObjRoot.GetComponentInChildren<DownloadGlobal>(true);
            if(dlobj != null)
            {
                dlobj.gameObject.SetActive(true);
            }
        }
    }

    public void DeActiviteDatabases()
    {
        if (MainObjRoot != null)
        {
            DownloadGlobal dlobj = MainObjRoot.GetComponentInChildren<DownloadGlobal>(true);
            if (dlobj != null)
            {
                dlobj.gameObject.SetActive(false);
            }
        }
    }
#endregion Database

#region Binder
    /// <summary>
    /// Returns null for an empty name. Otherwise it reuses or loads the prefab, attaches it to
    /// MainObjRoot, resets its transform and initializes its DownloadBase with the page and the AR
    /// camera.
    /// </summary>
    public DownloadBase instanceBindObj(string bindObjName, BasePage page, Type type)
    {
        if (!string.IsNullOrEmpty(bindObjName))
        {
            GameObject obj = null;
            bool isNew = false;

            // Only the first component of type found is checked. It is reused only if its name,
            // minus "(Clone)", equals bindObjName. Example: "Foo(Clone)" is reused for "Foo".
            Component sample = MainObjRoot.GetComponentInChildren(type, true);
            if (sample != null && !sample.name.Replace("(Clone)",string.Empty).Equals(bindObjName))
            {
                sample = null;
            }
            if (sample != null)
            {
                isNew = false;
                obj = sample.gameObject;
            }
            else
            {
                isNew = true;
                // Otherwise a fresh copy of Resources/objs/bindObjName is instantiated, and the
                // object is marked new.
                obj = UnityEngine.Object.Instantiate(Resources.Load("objs/" + bindObjName)) as GameObject;
            }

            if (obj != null && MainObjRoot != null)
            {
                obj.SetActive(true);
                obj.transform.parent = MainObjRoot.transform;
                obj.transform.localPosition = new Vector3(0, 0, 0);
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = new Vector3(1, 1, 1);

                // The return value can still be null when the object has no DownloadBase, in which
                // case no create hook runs.
                DownloadBase bindobj = obj.GetComponentInChildren<DownloadBase>(true);
                if (bindobj != null)
                {
                    bindobj.Init(page, getARCamera());
                    // A new instance gets OnFirstCreate and a reused one gets OnNonFirstCreate,
                    // after Init in both cases.
                    if (isNew)
                    {
                        bindobj.OnFirstCreate();
                    }
                    else
                    {
                        bindobj.OnNonFirstCreate();
                    }
                }
                return bindobj;
            }
        }

        return null;
    }
#endregion Binder

    //=====================================
    // Detect Application
    public static bool IsConnectionOk()
    {
        // Returns true without checking the network.
        return true;
    }
}
