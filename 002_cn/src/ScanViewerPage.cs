/*
 * Drives an AR scan screen: it reacts to scan events (database loading, aiming, target found or
 * lost, model loaded, page and model switches) by toggling a progress bar, panels and texts, and
 * it wraps a loader bound to mModelObj through which the selected model is set, reset and cleared.
 * Init must run before the loader-dependent members, since it creates m_loader and hooks its
 * progress callbacks; UnInit stops the camera and hides the loader for reuse. Button handlers
 * switch scenes or animations, build a part and material selection panel from the target's
 * MaterialData, hand the model to a ModelViewerPage and take it back, and open web, snap and share
 * dialogs. Material thumbnails come from a coroutine that caches them on disk per target id, and a
 * static TextureCell click callback applies the chosen material or scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using System.Text;
using DG.Tweening.Plugins;
using UnityEngine.UI;
using LitJson;
using System;



public class ScanViewerPage : BasePage
{
    /// <summary>
    /// Only its name is read here: Init passes it to instanceBindObj to create the loader.
    /// </summary>
    public GameObject mModelObj;

    /// <summary>
    /// Hidden by the loading, aiming and found handlers and shown again by OnModelLoaded.
    /// </summary>
    public GameObject mHidePanel;
    /// <summary>
    /// Shown only by OnAimScan; every other scan-state handler hides it.
    /// </summary>
    public GameObject mAimPanel;
    public GameObject SelectPanel;   //场景切换UI
    /// <summary>
    /// Template cloned once per part by OnSwitchClick; each clone needs a Toggle and a child Text.
    /// </summary>
    public GameObject m_PartObj;		// 零件材质item  Obj
    /// <summary>
    /// Template cloned once per material by RefreshMaterialPanel; each clone needs a RawImage and
    /// may carry a TextureCell.
    /// </summary>
    public GameObject m_TextureObj;		//xin  材质贴图item  Obj 
    /// <summary>
    /// Parent for the part clones; it must also carry the ToggleGroup that OnSwitchClick gives
    /// every part toggle.
    /// </summary>
    public Image mPartPanel;
    public Image mTexturePanel;
    public Button mBackButton;

    public Text mModelTitle;
    public Text mProgressText;
    public Text mTipsText;
    public Image mProgressBar;

    /// <summary>
    /// Its child objects with a Button component are the options that OnMoreClick expands and
    /// collapses.
    /// </summary>
    public CheckButton m_MoreButton;        // more button
    /// <summary>
    /// CheckedOn mirrors the stored favorite state of m_ItemInfo; OnFavoriteClick asks for the
    /// opposite of it.
    /// </summary>
    public CheckButton m_FavoriteButton;     // favorite button
    

    /// <summary>
    /// Part whose toggle OnSwitchClick turns on first; OnPartsClick overwrites it, so reopening the
    /// panel comes back to the last chosen part. If it is not below the part count, no part is
    /// preselected.
    /// </summary>
    protected int mDefaultIdx = 0;		//默认选择零件材质  索引
    /// <summary>
    /// Folder for cached thumbnails, rebuilt from the current target id by TriggerEnterEvent and
    /// OnModelLoaded; LoadImgUrl reads it.
    /// </summary>
    protected string mLocalImagePath;       // image temporary data


    /// <summary>
    /// Filled by OnSwitchClick from the selected target's config; OnPartsClick indexes its parts,
    /// so it needs OnSwitchClick to have run first.
    /// </summary>
    protected MaterialData m_LoadData = null;		// 多肤数据
    /// <summary>
    /// Set by SetItemInfo or OnGetModelItem, or created by OnEnterClick with only image_id filled.
    /// </summary>
    protected ItemInfo m_ItemInfo = null;		//多肤数据

    /// <summary>
    /// Created once by Init and kept across UnInit/Init cycles; most members do nothing when it is
    /// null.
    /// </summary>
    protected Loader.DownloadDevice m_loader = null;


    /// <summary>
    /// Installs the TextureCell click handler; as that handler is a static member, the page that
    /// wakes last is the one that handles clicks.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        InitMaterialEvent();
    }


    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }


    public override void OnEnable()
    {
        base.OnEnable();
      
        if (mTipsText != null)
        {
            // Reset on every enable, so the tip text is in the current language each time the page
            // shows.
            mTipsText.text = MultiLang.text("scan/no-other-options");
        }
    }

    public override void Init() 
    {
        base.Init();

        // init events
        m_Events.Add(EventTag.OnLoadingDB, new UICoreEvent("OnLoadingDB", OnLoadingDB));
        m_Events.Add(EventTag.OnAimScan, new UICoreEvent("OnAimScan", OnAimScan));
        m_Events.Add(EventTag.OnActiveDatabase, new UICoreEvent("OnActiveDatabase", OnActiveDatabase));
        m_Events.Add(EventTag.OnFoundTarget, new StringEvent("OnFoundTarget", OnFoundTarget));
        m_Events.Add(EventTag.OnLostTarget, new StringEvent("OnLostTarget", OnLostTarget));
        
        // String events pass a StringParam; object events pass a UICoreEventParam, which the
        // handlers cast to ItemInfo or ResourseData.
        m_Events.Add(EventTag.OnModelLoaded, new StringEvent("OnModelLoaded", OnModelLoaded));
        m_Events.Add(EventTag.OnGetModelItem, new ObjectEvent("OnGetModelItem", OnGetModelItem));
        m_Events.Add(EventTag.OnSwitchModel, new StringEvent("OnSwitchEvent", OnModelSwitch));
        m_Events.Add(EventTag.OnWebPageOpen, new StringArrEvent("OnWebPageEvent", OnWebPageEvent));
        m_Events.Add(EventTag.OnNewPageEvent, new ObjectEvent("OnNewPageEvent", OnNewPageEvent));

        // setting current scene mode
        MixGoSDKMain.GetOne().setDeviceMode(true);

        // init loader
        if (mModelObj != null && m_loader == null)
        {
            // The result is cast with as, so if the bound component is not a DownloadDevice,
            // m_loader stays null and no progress callbacks are hooked.
            m_loader = MixGoSDKMain.GetOne().instanceBindObj(mModelObj.name, this, typeof(Loader.DownloadDevice)) as Loader.DownloadDevice;
            if (m_loader != null)
            {
                // A load start resets the bar to empty and shows the loading text.
                m_loader.OnBeforeEvent = (Loader.DownloadBase.LoadType type, string msg) =>
                {
                    MixDebug.print("Begin Target:" + type.ToString() + ";Msg:" + msg);
                    if (mProgressBar != null)
                    {
                        mProgressBar.gameObject.SetActive(true);
                        mProgressBar.fillAmount = 0;
                    }

                    if (mProgressText != null)
                    {
                        mProgressText.text = MultiLang.text("scan/loading");
                    }
                };

                // A load end fills and hides the bar and clears the text; status is not read.
                m_loader.OnAfterEvent = (Loader.DownloadBase.LoadType type, string msg, int status) =>
                {
                    MixDebug.print("After Target:" + type.ToString() + ";Msg:" + msg);
                    if (mProgressBar != null)
                    {
                        mProgressBar.fillAmount = 1.0f;
                        mProgressBar.gameObject.SetActive(false);
                    }

                    if (mProgressText != null)
                    {
                        mProgressText.text = string.Empty;
                    }

                };

                // Multiplying by 1.0f makes this a float division: 256 of 1024 bytes gives 0.25,
                // whereas long division would give 0 until the load finished.
                m_loader.OnUpdateEvent = (Loader.DownloadBase.LoadType type, string id, long cur, long total) =>
                {
                    if (mProgressBar != null)
                    {
                        mProgressBar.fillAmount = cur * 1.0f / total;
                    }     
                };
            }
        }
        else if (m_loader != null)
        {
            // Reached on a later Init, after UnInit has only deactivated the existing loader.
            m_loader.gameObject.SetActive(true);
        }
        else
        {
            // Reached only when mModelObj is unassigned and no loader exists yet.
            MixDebug.LogError("Fatal Error: Init Fail!");
        }
       
        // start camera
        MixGoSDKMain.GetOne().StartVuforiaCamera(null);
    }

    public override void UnInit()
    {
        // Undoes Init in turn: camera off, device mode off, databases deactivated, loader hidden
        // but not destroyed, so the next Init reuses it.
        base.UnInit();
        // stop camera
        MixGoSDKMain.GetOne().StopVuforiaCamera();
        MixGoSDKMain.GetOne().setDeviceMode(false);
        MixGoSDKMain.GetOne().DeActiviteDatabases();

        if (m_loader != null)
        {
            m_loader.gameObject.SetActive(false);
        }
    }


    // data init  (from other page)
    public virtual void InitFromData(GameObject target, ItemInfo info)
    {
        // Takes over a model loaded by another page. info must not be null, because both
        // SetItemInfo and the last call read it. The target is set on the loader before the
        // resets, since they act on the loader's selected target. The final OnModelLoaded call
        // with image_id runs the same panel, cache-folder and rise animation steps as a fresh
        // load.
        if (target == null)
        {
            MixDebug.LogError("Init Data Is Empty!");
            return;
        }

        SetItemInfo(info);

        SetModel(target);
        ResetModel();
        ResetBoxCollider();
        ResetGesture();
        target.SetActive(true);

        OnModelLoaded(new StringParam(info.image_id));
    }

    public virtual void UnIniteFromData(System.Action<GameObject, ItemInfo> method)
    {
        // get modelobj

        GameObject modelobj = GetModel();
        // Without a selected model the callback is never invoked.
        if (modelobj == null)
        {
            MixDebug.LogError("UnInit Data Is Empty!");
            return;
        }

        // Marks the loader with CLEAR_ALL before the model and item info go to the caller.
        ResetClearFlag();

        // send modelobj
        method(modelobj, GetItemInfo());
    }

    public override Loader.LoaderBase getLoader()
    {
        return m_loader;
    }

    public override void On(System.Action<Loader.LoaderBase> onAction)
    {
        // The base runs first; after it, the global loader found under MainObjRoot also reports
        // progress into this page's bar.
        base.On(onAction);

        GameObject mainRoot = MixGoSDKMain.GetOne().MainObjRoot;
        if (mainRoot == null)
        {
            // Without a main root, onAction is never called.
            return;
        }

        // The true argument also finds the loader on inactive objects.
        Loader.DownloadGlobal loader = mainRoot.GetComponentInChildren<Loader.DownloadGlobal>(true);


        loader.OnUpdateEvent = (Loader.DownloadBase.LoadType type, string id, long cur, long total) =>
        {
            if (mProgressBar != null)
            {
                mProgressBar.fillAmount = cur * 1.0f / total;
            }
        };

        onAction(loader);
    }

    public override void OnSetFront()
    {
        base.OnSetFront();
    }

    public override void TriggerEnterEvent()
    {
        base.TriggerEnterEvent();

        // Recomputes the thumbnail cache folder for the current target and creates it, so
        // LoadImgUrl can write into it.
        if (m_loader != null && m_loader.getSelectTarget() != null)
        {
            mLocalImagePath = Application.persistentDataPath + "/torvatix/singar/" + m_loader.getSelectTargetId().Key + "/res/img/";

            if (!Directory.Exists(mLocalImagePath))
            {
                Directory.CreateDirectory(mLocalImagePath);
            }
        }
    }

    public override void TriggerBackEvent()
    {
        base.TriggerBackEvent();
    }

    ////////////////// Interface
    public virtual void SetItemInfo(ItemInfo info)
    {
        // Besides storing the item, this adds it to history and refreshes the title and favorite
        // check state.
        m_ItemInfo = info;
        CoreConfig.GetOne().AddHistoryItem(info);
        if (mModelTitle != null)
        {
            mModelTitle.text = info.title;
        }

        m_FavoriteButton.CheckedOn = CoreConfig.GetOne().IsFavoritedItem(info.id);
    }

    public virtual ItemInfo GetItemInfo()
    {
        return m_ItemInfo;
    }

    public virtual void SetModel(GameObject obj)
    {
        if (m_loader != null)
        {
            // Passes the object to the loader, which then treats it as the selected target for the
            // reset and clear calls below.
            m_loader.setTarget(obj);
        }
    }

    public virtual GameObject GetModel()
    {
        if (m_loader != null)
        {
           // Returns null when there is no loader or nothing is selected.
           return m_loader.getSelectTarget();
        }
        return null;
    }

    public virtual void ResetModel()
    {
        if (m_loader != null)
        {
            m_loader.ResetModel(null, true);
        }
    }

    public virtual void ResetBoxCollider()
    {
        if (m_loader != null)
        {
            m_loader.ResetBoxCollider();
        }
    }

    public virtual void ResetGesture()
    {
        if (m_loader != null)
        {
            m_loader.ResetGesture();
        }
    }

    public virtual void ResetClearFlag()
    {
        if (m_loader != null)
        {
            // The three setters below each write one ClearFlag value as an int, so the last call
            // before the loader acts is the one that counts.
            m_loader.setClearFlag((int)Loader.DownloadBase.ClearFlag.CLEAR_ALL);
        }
    }

    public virtual void SetClearObject()
    {
        if (m_loader != null)
        {
            m_loader.setClearFlag((int)Loader.DownloadBase.ClearFlag.CLEAR_TARGET_MODE);
        }
    }

    public virtual void SetClearExcept()
    {
        if (m_loader != null)
        {
            m_loader.setClearFlag((int)Loader.DownloadBase.ClearFlag.CLEAR_EXCEPT_MODE);
        }
    }

    /////////////// External event
    protected virtual void OnLoadingDB()
    {
        // Loading state: bar shown, both panels hidden, initializing text. OnAimScan and
        // OnFoundTarget set the same four elements, with the bar and aim panel differing.
        MixDebug.Log("OnLoadingGlobal");

        if (mProgressBar != null)
        {
            mProgressBar.gameObject.SetActive(true);
        }

        if (mHidePanel != null)
        {
            mHidePanel.SetActive(false);
        }

        if (mAimPanel != null)
        {
            mAimPanel.SetActive(false);
        }

        if (mProgressText != null)
        {
            mProgressText.text = MultiLang.text("scan/initializing");
        }
    }

    protected virtual void OnAimScan()
    {
        MixDebug.Log("OnAimTarget");

        if (mProgressBar != null)
        {
            mProgressBar.gameObject.SetActive(false);
        }

        if (mHidePanel != null)
        {
            mHidePanel.SetActive(false);
        }

        if (mAimPanel != null)
        {
            mAimPanel.SetActive(true);
        }

        if (mProgressText != null)
        {
            mProgressText.text = string.Empty;
        }
    }

    protected virtual void OnActiveDatabase()
    {
        MixDebug.Log("OnActiveDatabase");
        // Pairs with DeActiviteDatabases in UnInit.
        MixGoSDKMain.GetOne().ActiviteDatabases();
    }

    protected virtual void OnFoundTarget(StringParam target)
    {
        MixDebug.Log("OnFoundTarget:" + target.stringParam);

        if (mProgressBar != null)
        {
            mProgressBar.gameObject.SetActive(false);
        }

        if (mHidePanel != null)
        {
            mHidePanel.SetActive(false);
        }

        if (mAimPanel != null)
        {
            mAimPanel.SetActive(false);
        }

        if (mProgressText != null)
        {
            mProgressText.text = string.Empty;
        }
    }

    protected virtual void OnLostTarget(StringParam target)
    {
        // Only logs; the panels stay as the found or loaded handlers left them.
        MixDebug.Log("OnLostTarget:" + target.stringParam);


    }

    public virtual void OnModelLoaded(StringParam param)
    {
        // The string parameter is the target id; it keys the loaded-model list and the cache
        // folder.
        MixDebug.Log("OnModelLoaded:" + param.stringParam);

        //打开切换按钮
        if (mHidePanel != null)
        {
            mHidePanel.SetActive(true);

        }

        // Find returns null when the path is missing, and the as cast gives null on a
        // non-RectTransform, so the slide is skipped in both cases.
        RectTransform backtrans = transform.Find("UIPanel/BackPanel/Back") as RectTransform;

        
        if (backtrans)
        {
            // Slides the back button to y = 0 over 1.2 seconds.
            backtrans.DOAnchorPosY(0, 1.2f);
        }




        CoreConfig.GetOne().AddLoadedModel(param.stringParam);
        mLocalImagePath = Application.persistentDataPath + "/torvatix/singar/" + param.stringParam + "/res/img/";

        if (!Directory.Exists(mLocalImagePath))
        {
            Directory.CreateDirectory(mLocalImagePath);
        }


        //model position
        if (m_loader != null && !m_loader.isLost())
        {
            GameObject selTarget = m_loader.getSelectTarget();
            if (selTarget != null)
            {
                BoxCollider bc = selTarget.GetComponent<BoxCollider>();
                if (bc == null)
                {
                    // A BoxCollider added at runtime fits the mesh bounds, so its size gives the
                    // model's height.
                    bc = selTarget.AddComponent<BoxCollider>();
                }

                if (bc != null)
                {
                    // For a height of 2 the model starts at y = -2 and rises to 0 over 3 seconds.
                    // Whichever collider was used is then destroyed.
                    float height = bc.size.y;
                    selTarget.transform.localPosition = new Vector3(0, -height, 0);
                    selTarget.transform.DOLocalMoveY(0, 3f);
                    GameObject.Destroy(bc);
                }
            }
        }
    }

    public virtual void OnGetModelItem(UICoreEventParam info)
    {
        MixDebug.Log("OnGetModelItem!");

        if (info != null)
        {
            // The cast needs the event parameter to be an ItemInfo.
            m_ItemInfo = (ItemInfo)info;

            // The title is found by path here, not through mModelTitle.
            Text titleText = transform.Find("UIPanel/Title").GetComponent<Text>();
            titleText.text = m_ItemInfo.title;
            m_FavoriteButton.CheckedOn = CoreConfig.GetOne().IsFavoritedItem(m_ItemInfo.id);
            CoreConfig.GetOne().AddHistoryItem(m_ItemInfo);
            // Sends a hit request for the item with no callback.
            CoreConfig.GetOne().RequsetHit(m_ItemInfo, null);
        }
    }

    public virtual void OnWebPageEvent(StringArrParam param)
    {
        MixDebug.Log("OnOpenWebPage!");
        // Needs a site and a title, in that order; a shorter list is ignored without logging.
        if (param.stringArrParam.Count < 2)
        {
            return;
        }

        BasePage page = MixGoSDKMain.GetOne().getTopPage();

        WebViewPage wvp = MixGoSDKMain.GetOne().NewPage(PageTag.WebPage) as WebViewPage;
        wvp.m_Site = param.stringArrParam[0];
        wvp.m_Title = param.stringArrParam[1];
        MixDebug.Log("OnOpenWebPage Params:site=" + wvp.m_Site + ";title" + wvp.m_Title);

        // The AR camera object is hidden while the web page is open and restored when it closes.
        wvp.onWebPageOpen = () =>
        {
            GameObject arCamObj = MixGoSDKMain.GetOne().getARCamera().gameObject;
            if (arCamObj != null)
            {
                arCamObj.SetActive(false);
            }
        };

        wvp.onWebPageClose = () =>
        {
            GameObject arCamObj = MixGoSDKMain.GetOne().getARCamera().gameObject;
            if (arCamObj != null)
            {
                arCamObj.SetActive(true);
            }
        };

        MixGoSDKMain.GetOne().PushPage(wvp);
    }

    public virtual void OnNewPageEvent(UICoreEventParam info)
    {
        MixDebug.Log("OnNewPageEvent!");


        // The cast needs the parameter to be a ResourseData; its meta names the target page.
        ResourseData resourceData = (ResourseData)info;


        UICoreMsg msg_req = new UICoreMsg();
        msg_req.mPeriod = -1;
        msg_req.mMessage = info;
        msg_req.mFromPage = this;


        //  发送URL请求  
        if (string.IsNullOrEmpty(resourceData.meta))
        {
            MixDebug.LogError("Empty Meta!");
            return;
        }


        // The async message goes out only when the named page is not already on top, so repeating
        // the event does not queue the same page again.
        if (MixGoSDKMain.GetOne().getTopPage().mPageName != (HeritableEnum.HEnum)resourceData.meta)
            SendMsg(UICoreMsg.MsgType.Async, (HeritableEnum.HEnum)resourceData.meta, msg_req);


    }


    public virtual void OnModelSwitch(StringParam param)
    {
        // The destination is whatever page is on top, which can be this page itself.
        HeritableEnum.HEnum destPage = MixGoSDKMain.GetOne().getTopPage().mPageName;

        UICoreMsg msg_request = new UICoreMsg();
        msg_request.mPeriod = 0;
        msg_request.mMessage = param;
        msg_request.mFromPage = this;
        // The top page gets the switch parameter with the data "exit" as a synchronous message.
        msg_request.mMsgData = "exit";
        SendMsg(UICoreMsg.MsgType.Sync, destPage, msg_request);
    }





    // BUTTON EVENT
    public override void OnBackClick()
    {
        //对话框
        if (MixGoSDKMain.GetOne().getPageCount() <= 1)
        {
            // As the last page on the stack, going back asks for confirmation and then pops the
            // page and quits the app; otherwise it only pops.
            ConfirmDialog.Show(MultiLang.text("xxx/quit"), MultiLang.text("xxx/quit-detail"), () =>
            {
                MixGoSDKMain.GetOne().PopPage();
                Application.Quit();
            });
        }
        else
        {
            MixGoSDKMain.GetOne().PopPage();
        }
    }


    public virtual void OnSwitchClick()
    {
        // With no material parts in the target's config, this moves to another scene when there
        // are several and otherwise toggles animations. With parts, it opens the selection panel.
        MixDebug.Log("PreOne!");

        if (m_loader == null)
        {
            return;
        }

        // getSelectTargetId returns a pair whose Key is the target id used for config and scene
        // lookups.
        string id = m_loader.getSelectTargetId().Key;
        ConfigData selData = m_loader.getConfigData(id);
        if (selData == null)
        {
            return;
        }

        m_LoadData = selData.resourse.materials;

        //材质
        if (m_LoadData == null || m_LoadData.parts.Count <= 0)
        {
            //开始切换分镜
            //===========切换分镜
            if (m_loader.getAllSceneCnt(id) > 1)
            {
                MixDebug.Log("Has Count:" + m_loader.getAllSceneCnt(id));
                m_loader.SwitchScene(false);
            }
            else
            {
                //切换动画
                bool hasAnimation = false;

                GameObject selTarget = m_loader.getSelectTarget();
                {
                    Animation[] animations = selTarget.GetComponentsInChildren<Animation>(true);
                    if (animations != null && animations.Length > 0)
                    {
                        hasAnimation = true;
                        foreach (Animation anim in animations)
                        {
                            // Each Animation's default clip is toggled: speed 0 counts as paused,
                            // so it is set to 1 and replayed; any other speed is set to 0,
                            // freezing the current frame.
                            if (anim[anim.clip.name].speed == 0)
                            {
                                anim[anim.clip.name].speed = 1.0f;
                                anim.Play();
                            }
                            else
                            {
                                anim[anim.clip.name].speed = 0.0f;
                            }
                        }
                    }
                }
                //tips
                Transform tipsobj = transform.Find("UIPanel/Tips");
                // With no animation to toggle, the tip widens to full X scale in 0.2 seconds and
                // shrinks back starting at 2.0 seconds, so it shows for about two seconds.
                if (!hasAnimation && tipsobj != null)
                {
                    DOTween.Sequence().Append(tipsobj.DOScaleX(1.0f, 0.2f))
                      .Insert(2.0f, tipsobj.DOScaleX(0.0f, 0.2f));
                }
            }
            return;
        }

        //设置材质数据选项
        SelectPanel.SetActive(true);                //打开场景选择画布
        RefreshPartsPanel();			//选择零件板

        int var_count = m_LoadData.parts.Count;
        for (int i = 0; i < var_count; i++)
        {
            // The for loop shares one i across iterations, so a closure over i would see var_count
            // for every toggle; idx holds this iteration's value.
            int idx = i;		//预先指定param
            MaterialData.PartData var_data = m_LoadData.parts[i];
     
            var var_item = GameObject.Instantiate<GameObject>(m_PartObj);
            // Setting parent keeps the world transform, so the local scale is set back to 1 after
            // reparenting.
            var_item.transform.parent = mPartPanel.transform;
            var_item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            var var_tog = var_item.GetComponent<Toggle>();
            var_tog.group = mPartPanel.GetComponent<ToggleGroup>();

            var_item.GetComponentInChildren<Text>().text = m_LoadData.parts[i].title;
            var_item.SetActive(true);

            // onValueChanged also fires when a toggle turns off, so OnPartsClick can also run for
            // the part being deselected.
            var_tog.onValueChanged.AddListener((bool value) =>
            {
                this.OnPartsClick(idx);
            });

            //默认生成贴图项
            if (i == mDefaultIdx)
            {
                // Marks the remembered part and fills the material panel for it.
                var_tog.isOn = true;
                RefreshMaterialPanel(var_data);
            }
        }
    }

    //肤进入模式
    public virtual void OnEnterClick()
    {
        // Gives the current model to a ModelViewerPage. The item info gets an image_id, falling
        // back to the target id, before the page is created; the enter and back callbacks are set
        // before the push.
        if (m_loader == null)
        {
            return;
        }

        if (m_ItemInfo == null || string.IsNullOrEmpty(m_ItemInfo.image_id))
        {
            m_ItemInfo = new ItemInfo();
            m_ItemInfo.image_id = m_loader.getSelectTargetId().Key;
        }

        MixGoSDKMain var_main = MixGoSDKMain.GetOne();
        if (var_main == null)
        {
            return;
        }

        ModelViewerPage var_model_page = (ModelViewerPage)var_main.NewPage(var_main.ModelViewPage);

        // On enter the AR camera stops, the model passes to the viewer, and the loader and this
        // page are hidden.
        var_model_page.OnEnterEvent = () =>
        {
            MixGoSDKMain.GetOne().StopARCamera();
            var_model_page.InitFromData(GetModel(), m_ItemInfo);
            var_model_page.SetEnterFlag(true);
            if (m_loader != null)
            {
                m_loader.gameObject.SetActive(false);
            }

            this.gameObject.SetActive(false);
        };

        var_model_page.OnBackEvent = () =>
        {
            // Both callbacks are cleared first, so they run at most once per push.
            var_model_page.OnEnterEvent = null;
            var_model_page.OnBackEvent = null;

            MixGoSDKMain.GetOne().StartARCamera(null);
            if (m_loader != null)
            {
                m_loader.gameObject.SetActive(true);
            }

            this.gameObject.SetActive(true);

            var_model_page.SetClearNone();
            var_model_page.SetEnterFlag(false);

            // The model and item info come back from the viewer and are reset, because the viewer
            // may have changed either.
            SetItemInfo(var_model_page.GetItemInfo());
            SetModel(var_model_page.GetModel());
            ResetModel();
            ResetGesture();
        };

        var_main.PushPage(var_model_page);
    }

    public virtual void OnRevertClick()
    {
        // Restores the loader's default transform for the current model.
        ResetModel();
    }

    public virtual void OnMoreClick()
    {
        if (m_MoreButton == null)
        {
            return;
        }

        Transform var_trans = m_MoreButton.transform;
        if (m_MoreButton.CheckedOn)
        {
            // Finishing all tweens first makes each button's position final before it is read as
            // the place to return to.
            DOTween.CompleteAll(false);
            //close more options

            for (int i = 0; i < var_trans.childCount; ++i)
            {
                Transform var_btn = var_trans.GetChild(i);
                if (var_btn.GetComponent<Button>() == null || DOTween.IsTweening(var_btn))
                {
                    continue;
                }


                Vector3 var_postion = var_btn.position;
                // The collapse point is 50 world units above the More button.
                var var_move_pos = new Vector3(var_trans.position.x, var_trans.position.y + 50, var_trans.position.z);

                // Each button moves to that point while shrinking to zero over 0.5 seconds, then
                // jumps back to its old position at zero scale, so the next expand starts from the
                // stored layout.
                DOTween.Sequence().Insert(0, var_btn.transform.DOMove(var_move_pos, 0.5f))
                    .Insert(0, var_btn.transform.DOScale(Vector3.zero, 0.5f))
                    .Insert(0.5f, var_btn.transform.DOMove(var_postion, 0));
            }
        }
        else
        {
            DOTween.CompleteAll(false);
            //open more options

            for (int i = 0; i < var_trans.childCount; ++i)
            {
                Transform var_btn = var_trans.GetChild(i);
                if (var_btn.GetComponent<Button>() == null)
                {
                    continue;
                }

                Vector3 var_postion = var_btn.position;
                Vector3 var_move_pos = new Vector3(var_trans.position.x, var_trans.position.y + 50, var_trans.position.z);

                // Each button starts at the collapse point with zero scale and is activated before
                // growing back to its position and full size over 0.5 seconds.
                var_btn.position = var_move_pos;
                var_btn.localScale = Vector3.zero;
                var_btn.gameObject.SetActive(true);

                DOTween.Sequence().Insert(0, var_btn.transform.DOMove(var_postion, 0.5f))
                    .Insert(0, var_btn.transform.DOScale(Vector3.one, 0.5f));
            }
        }
    }

    public virtual void OnSnapClick()
    {
        OpCaptureImage op_capture = MixGoSDKMain.GetOne().MainCapture;
        if (op_capture == null)
        {
            return;
        }

        // The main camera's view is written to a file; the callback gets its path and texture and
        // shows them in a SnapDialog.
        op_capture.storeToMemory = false;
        op_capture.captureCamera = Camera.main;
        op_capture.startCapture((string path, Texture2D tex) =>
        {
            SnapDialog snap_dlg = (SnapDialog)MixGoSDKMain.GetOne().NewPage(MixGoSDKMain.GetOne().SnapViewDialog);
            snap_dlg.mCapturePath = path;
            MixGoSDKMain.GetOne().PushDialogPage(snap_dlg);
            RawImage img = snap_dlg.gameObject.GetComponentInChildren<RawImage>();
            if (img != null && tex != null)
            {
                img.texture = tex;
            }
        });
    }

    public virtual void OnShareClick()
    {
        // The first image URL serves as both image arguments. The share link is HomeUrl +
        // "/app/share?id=" + id plus the common API parameters, so image_urls needs at least one
        // entry.
        MixGoSDKMain.GetOne().ShowShareDialog(
        m_ItemInfo.title,
        MultiLang.text("share/webpage"),
        m_ItemInfo.desc,
        m_ItemInfo.image_urls[0],
        m_ItemInfo.image_urls[0],
        CoreConfig.HomeUrl + "/app/share?id=" + m_ItemInfo.id + CoreConfig.GetOne().ApiCommonParams(),
        CoreConfig.GetOne().V.Site, (int)ShareType.WeChat_Fav_Type_Url);
    }

    public virtual void OnFavoriteClick()
    {
        CoreConfig var_core = CoreConfig.GetOne();

        // An empty UserId counts as logged out and leads straight to Logout.
        if (var_core.V.UserId != string.Empty)
        {
            // Asks for the opposite of the current check state; an Unauthorized reply logs the
            // user out. The button itself is not updated here.
            var_core.RequsetFavoriteOp(m_ItemInfo, !m_FavoriteButton.CheckedOn, (ModelBase model) =>
            {
                if (model.errcode == (int)MixGoError.Unauthorized)
                {
                    MixGoSDKMain.GetOne().Logout();
                }
            });
        }
        else
        {
            MixGoSDKMain.GetOne().Logout();
        }
    }

    public virtual void OnHelpClick()
    {
        // The help page opens as a dialog on top rather than as a new page.
        WebViewPage wvp = MixGoSDKMain.GetOne().NewPage(PageTag.WebPage) as WebViewPage;
        wvp.m_Site = CoreConfig.HomeUrl;
        wvp.m_Title = MultiLang.text("scan/help");
        MixGoSDKMain.GetOne().PushDialogPage(wvp);
    }

    public virtual void OnRecClick()
    {

    }



    // Inner Method 

    protected virtual void InitMaterialEvent()
    {
        //零件、材质切换
        TextureCell.OnCellClick = (TextureCell cell) =>
        {
            // Type 601 cells change a part's material; type 602 cells switch the scene named by
            // the cell.
            if (cell.type == 601)
            {
                int var_type = 2;

                LineRenderer lineRenderer = m_loader.GetComponentInChildren<LineRenderer>(true);
                if (lineRenderer != null)
                {
                    // A LineRenderer anywhere under the loader (inactive ones too) selects mode 1,
                    // which takes materials from LineRenderers; otherwise mode 2 takes them from
                    // PickPart.Optionals.
                    var_type = 1;
                }

                if (var_type == 2)
                {
                    List<PickPart> var_parts = getParts(cell.partname);
                    if (m_loader == null || var_parts.Count == 0)
                    {
                        return;
                    }

                    GameObject Target = m_loader.getSelectTarget();
                    if (Target == null)
                    {
                        return;
                    }

                    foreach (PickPart p in var_parts)
                    {
                        Renderer var_render = p.GetComponent<Renderer>();
                        if (var_render == null) continue;

                        Material[] matOptions = p.Optionals;

                        Material[] materials = var_render.materials;

                        int index = 0;
                        // The option set comes from the material name: "2.mat" gives 2; a name
                        // that does not parse leaves index at 0.
                        int.TryParse(cell.matname.Replace(".mat", string.Empty), out index);

                        // Options are grouped in blocks of the renderer's slot count, with set k
                        // at matOptions[k*count] up to matOptions[k*count+count-1]. With 4 slots
                        // and "2.mat" the slots take matOptions[8..11]; with one slot,
                        // matOptions[2] goes straight to material.
                        int switchCount = materials.Length == 0 ? 1 : materials.Length;  //零件提供的材质个数应该 等于4   就算材质没有的基础材质也是  所以  相除 个数代表切换  

                        var CacheMats = new Material[materials.Length];
                        for (int i = 0; i < materials.Length; ++i)
                        {
                            if (switchCount == 1)
                            {
                                var_render.material = matOptions[switchCount * index + i];
                            }
                            else
                            {
                                CacheMats[i] = matOptions[switchCount * index + i];
                            }

                        }

                        // Only multi-slot renderers get the array; single-slot ones were set
                        // inside the loop.
                        if (CacheMats.Length > 1)
                        {
                            var_render.materials = CacheMats;
                        }
                    }
                }
                else
                {
                    List<MeshRenderer> var_parts = getPartRenders(cell.partname);
                    if (m_loader == null || var_parts.Count == 0)
                    {
                        return;
                    }

                    GameObject Target = m_loader.getSelectTarget();
                    if (Target == null)
                    {
                        return;
                    }

                    foreach (MeshRenderer p in var_parts)
                    {
                        Transform child_targ = p.transform;
                        // Climbs from the renderer to the ancestor that is a direct child of the
                        // target, where that part's LineRenderer is looked for.
                        while (child_targ.parent != Target.transform)
                        {
                            child_targ = child_targ.transform.parent;
                        }

                        LineRenderer lineRender = child_targ.GetComponentInChildren<LineRenderer>(true);
                        if (lineRender == null)
                        {
                            // A part without a LineRenderer ends the whole handler, so later parts
                            // in the list are left unchanged.
                            return;
                        }

                        Material[] matOptions = lineRender.materials;

                        foreach (Material material in matOptions)
                        {
                            // Matching ignores case and compares the material name, with
                            // "(Instance)" removed, trimmed and ".mat" added, so "Red (Instance)"
                            // matches "red.mat".
                            if (cell.matname.ToLower().Equals(material.name.Replace("(Instance)", string.Empty).Trim().ToLower() + ".mat"))
                            {
                                p.material = material;
                                break;
                            }
                        }
                    }
                }
            }
            else if (cell.type == 602)
            {
                if (m_loader != null)
                {
                    string id = m_loader.getSelectTargetId().Key;
                    // The scene name is the material name up to the first dot ("scene2.mat" gives
                    // "scene2"); the collider is then rebuilt for the new scene.
                    m_loader.SwitchScene(id, cell.matname.Split(new char[] { '.' })[0]);
                    m_loader.ResetBoxCollider();
                }
            }
        };
    }

    public virtual List<PickPart> getParts(string partname)
    {
        // Requires m_loader; without a selected target the list is empty.
        GameObject Target = m_loader.getSelectTarget();
        if (Target == null)
        {
            return new List<PickPart>();
        }

        List<PickPart> result = new List<PickPart>();

        // Only active objects are searched. A part matches when "part_" + PartID equals the name,
        // so PartID 3 matches "part_3", and several objects may share an id.
        PickPart[] parts = Target.GetComponentsInChildren<PickPart>();
        foreach (PickPart pp in parts)
        {
            string name = "part_" + pp.PartID;
            if (partname.Equals(name))
            {
                result.Add(pp);
            }
        }

        return result;
    }

    [System.Obsolete("Function getPartRenders is Obsolete")]
    public virtual List<MeshRenderer> getPartRenders(string partname)
    {
        // Same matching as getParts, but it returns each match's MeshRenderer, which is null when
        // the matched object has none.
        GameObject Target = m_loader.getSelectTarget();
        if (Target == null)
        {
            return new List<MeshRenderer>();
        }

        List<MeshRenderer> result = new List<MeshRenderer>();

        PickPart[] parts = Target.GetComponentsInChildren<PickPart>();
        foreach (PickPart pp in parts)
        {
            string name = "part_" + pp.PartID;
            if (partname.Equals(name))
            {
                MeshRenderer var_render = pp.transform.GetComponent<MeshRenderer>();
                result.Add(var_render);
            }
        }

        return result;
    }

    public static string GetMD5(string myString)
    {
        // Gives a lowercase hex MD5 used as the cache file name, so one URL always maps to one
        // file.
        System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        // Encoding.Unicode hashes the UTF-16 little-endian bytes, so the result differs from a
        // UTF-8 MD5 of the same text.
        byte[] fromData = System.Text.Encoding.Unicode.GetBytes(myString);
        byte[] targetData = md5.ComputeHash(fromData);
        // Concatenating onto null treats it as empty; the 16-byte hash always yields 32
        // characters, even for an empty string.
        string byte2String = null;

        for (int i = 0; i < targetData.Length; i++)
        {
            byte2String += targetData[i].ToString("x2");
        }

        return byte2String;
    }

    protected virtual IEnumerator LoadImgUrl(string url, string name, GameObject obj, System.Action<GameObject, Texture> onSuccess, System.Action onFail)
    {
        // The cache path is mLocalImagePath, the URL's MD5 and ".jpg"; a cached file is read
        // through a file URL instead of the network.
        string localImg = mLocalImagePath + GetMD5(url) + ".jpg";
        string localUrl = "file:///" + localImg;
        WWW www = null;

        if (!File.Exists(localImg))
        {
            www = new WWW(url);
        }
        else
        {
            www = new WWW(localUrl);
        }

        // Suspends the coroutine until the request finishes, whether it succeeds or fails.
        yield return www;

        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            Texture2D var_tex = www.texture;

            // Only a fresh download is written to the cache; the texture is stored as PNG data
            // under the .jpg name.
            if (!File.Exists(localImg))
            {
                var bytes = var_tex.EncodeToPNG();

                FileStream stream = File.Open(localImg, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(bytes);
                stream.Close();
            }

            if (onSuccess != null)
            {
                // Passes obj back so the callback knows which item the texture belongs to.
                onSuccess(obj, www.texture);
            }
        }
        else
        {
            if (onFail != null)
            {
                onFail();
            }
        }
    }

    protected virtual void RefreshPartsPanel()
    {
        if (mPartPanel != null)
        {
            // Destroy takes effect at the end of the frame, so childCount and the child indices
            // stay stable during the loop.
            int var_count = mPartPanel.transform.childCount;

            for (int i = 0; i < var_count; ++i)
            {
                GameObject.Destroy(mPartPanel.transform.GetChild(i).gameObject);
            }
        }
    }

    protected virtual void RefreshMaterialPanel(MaterialData.PartData part)
    {
        if (mTexturePanel != null)
        {
            // The old thumbnails are cleared the same deferred way before the selected part's
            // materials are added.
            int var_count = mTexturePanel.transform.childCount;

            for (int i = 0; i < var_count; ++i)
            {
                GameObject.Destroy(mTexturePanel.transform.GetChild(i).gameObject);
            }
        }

        for (int i = 0; i < part.mats.Count; i++)
        {
            var var_item = GameObject.Instantiate<GameObject>(m_TextureObj);
            var_item.transform.parent = mTexturePanel.transform;
            var_item.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            TextureCell var_cell = var_item.GetComponent<TextureCell>();
            if (var_cell != null)
            {
                // The click handler reads these two names to find the parts and the material or
                // scene to apply.
                var_cell.partname = part.name;
                var_cell.matname = part.mats[i].name;
            }

            // Each thumbnail loads on its own coroutine; the item is activated only when its image
            // arrives, and a failure is only logged.
            StartCoroutine(LoadImgUrl(part.mats[i].img, part.mats[i].name, var_item, (GameObject obj, Texture texture) =>
            {
                if (obj == null)
                {
                    return;
                }

                obj.GetComponent<RawImage>().texture = texture;
                obj.SetActive(true);
            },
             () =>
             {
                 MixDebug.LogError("Download Error!");
             }));
        }
    }

    public virtual void OnPartsClick(int idx)
    {
        // Remembers the part so OnSwitchClick preselects it next time; needs m_LoadData from
        // OnSwitchClick.
        mDefaultIdx = idx;
        RefreshMaterialPanel(m_LoadData.parts[idx]);
    }

    public virtual void OnCancelModelPanel()
    {
        // Only hides the panel; its items stay until the next OnSwitchClick clears them.
        if (SelectPanel != null)
        {
            SelectPanel.SetActive(false);
        }
    }
}
