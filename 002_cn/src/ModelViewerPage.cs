/*
 * Shows one downloaded 3D model and the tools around it. Init binds a Loader.DownloadModel to
 * mModelObj and routes its progress callbacks to a progress bar. TriggerEnterEvent either asks the
 * loader to fetch the model by the item's image_id, or calls OnModelLoaded directly when a target
 * is already loaded. The button handlers then swap material variants, scenes or animations through
 * TextureCell clicks, lend the same model object to a DIY page and take it back, take a snapshot,
 * share, favorite and set a global light. A first-run tutorial, stored as CoreConfig's
 * MODEL_VIEW_FLAG, runs through mask highlights and then rotate, move and scale hints that gesture
 * callbacks advance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using ZentaTo.Mutual;
using UnityEngine.UI;
using HeritableEnum;
using LitJson;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DG.Tweening;

/// <summary>
/// Every model operation goes through m_loader, and each wrapper below does nothing while it is
/// null. Several members read the loader's selected target, so they only act once a model has been
/// set or loaded.
/// </summary>
public class ModelViewerPage : BasePage
{
    public GameObject mModelObj;
    public GameObject m_PartObj;
    public GameObject m_TextureObj;
    public GameObject mHidePanel;
    public GameObject SelectPanel;

    public Text mModelTitle;
    public Text mProgressText;
    public Text mTipsText;
    public Image mProgressBar;
    public Image mPartPanel;
    public Image mTexturePanel;

    public CheckButton m_MoreButton;
    public CheckButton m_FavoriteButton;

    /// <summary>
    /// Index of the part whose toggle is switched on and whose materials are listed when the select
    /// panel is rebuilt. OnPartsClick updates it, so the last choice is kept across openings of the
    /// panel.
    /// </summary>
    protected int mDefaultIdx = 0;
    /// <summary>
    /// When true, OnEnterClick behaves like the back button instead of opening the DIY page.
    /// </summary>
    protected bool m_EnterQuit = false;
    /// <summary>
    /// Folder that caches downloaded thumbnail images for the current model. OnModelLoaded and
    /// TriggerEnterEvent set it from the model id, and LoadImgUrl builds its cache file names under
    /// it.
    /// </summary>
    protected string mLocalImagePath;
    /// <summary>
    /// Which gesture tutorial step the last gesture callback belongs to: 1 rotate, 2 move, 3 scale.
    /// OnEndObject compares it with the stored tutorial flag.
    /// </summary>
    protected int mTechStep = 1;

    /// <summary>
    /// Material variant data read from the loader's config for the current model. OnSwitchClick
    /// fills it, and OnPartsClick indexes its parts.
    /// </summary>
    protected MaterialData m_LoadData;
    protected ItemInfo m_ItemInfo;
    protected Loader.DownloadModel m_loader;

    public GameObject t_yidong;
    public GameObject t_scale;
    public GameObject t_rotate;
    public GameObject t_SwitchModel;
    public GameObject t_ModelResetl;
    public GameObject t_More;
    public GameObject t_EnterAR;
    public GameObject t_mask;
    /// <summary>
    /// Counts mask taps during the first tutorial stage. OnMaskClick uses values 1 to 4 to move
    /// through the four highlights.
    /// </summary>
    private int mMaskStep;
    /// <summary>
    /// The hint tween that is currently looping. MoveTo, RotateTo and Scale replace it, and
    /// OnEnable pauses and resumes it.
    /// </summary>
    Tweener mTeachTween;

    public override void Awake()
    {
        base.Awake();

        // InitMaterialEvent assigns the static TextureCell.OnCellClick, so every texture cell
        // click goes to whichever page ran Awake last.
        InitMaterialEvent();
    }

    public override void Start()
    {
        base.Start();
        // Each hint gets its resting position here. MoveTo, RotateTo and Scale offset their tweens
        // from these positions, so RotateTo moves t_rotate between x -50 and x 30.
        mTechStep = 1;
        t_yidong.transform.localPosition = new Vector3(0, 0, 0);
        t_rotate.transform.localPosition = new Vector3(-50, 0, 0);
        t_scale.transform.localPosition = new Vector3(-6, 7, 0);
    }

    public override void Update()
    {
        base.Update();
    }
    public override void OnEnable()
    {
        // Puts t_yidong back at (4,0,0) and t_rotate back at (-50,0,0) whenever the page is
        // re-enabled, pausing mTeachTween when one of them was moved.
        if (t_yidong.transform.localPosition != new Vector3(4, 0, 0))
        {
            mTeachTween.Pause();
            t_yidong.transform.localPosition = new Vector3(4, 0, 0);
        }
        if (t_yidong.transform.localPosition != new Vector3(4, 0, 0))
        {
            mTeachTween.Play();
        }
        if (t_rotate.transform.localPosition != new Vector3(-50, 0, 0))
        {
            mTeachTween.Pause();
            t_rotate.transform.localPosition = new Vector3(-50, 0, 0);
        }
        if (t_rotate.transform.localPosition != new Vector3(-50, 0, 0))
        {
            mTeachTween.Play();
        }

        // The tips label and the tutorial labels are localized again on each enable, so text found
        // by these fixed child paths follows the current language.
        if (mTipsText != null)
        {
            mTipsText.text = MultiLang.text("scan/no-other-options");
        }

        transform.Find("UIPanel/TeachPanel/Image_1/Text").GetComponent<Text>().text = MultiLang.text("guide/switch-text");
        transform.Find("UIPanel/TeachPanel/Image_2/Text").GetComponent<Text>().text = MultiLang.text("guide/enter-text");
        transform.Find("UIPanel/TeachPanel/Image_3/Text").GetComponent<Text>().text = MultiLang.text("guide/model-text");
        transform.Find("UIPanel/TeachPanel/Image_4/Text").GetComponent<Text>().text = MultiLang.text("guide/more-text");
        transform.Find("UIPanel/TeachPanel/MoveBackground/Text").GetComponent<Text>().text = MultiLang.text("guide/move-text");
        transform.Find("UIPanel/TeachPanel/RotateBackground/Text").GetComponent<Text>().text = MultiLang.text("guide/rotate-text");
        transform.Find("UIPanel/TeachPanel/ScaleBackground/Text").GetComponent<Text>().text = MultiLang.text("guide/scale-text");
    }

    public override void Init()
    {
        base.Init();

        // The loader reports its result through these tags. OnModelLoaded receives the model id as
        // a string, and OnOpenWebPage receives a site and a title.
        m_Events.Add(EventTag.OnOpenWebPage, new StringArrEvent(EventTag.OnOpenWebPage.ToString(), OnOpenWebPage));
        m_Events.Add(EventTag.OnModelLoaded, new StringEvent(EventTag.OnModelLoaded.ToString(), OnModelLoaded));

        // The loader is bound only on the first Init, looked up by mModelObj's name. Later Init
        // calls only re-activate it, which undoes the deactivation done in UnInit.
        if (mModelObj != null && m_loader == null)
        {
            m_loader = MixGoSDKMain.GetOne().instanceBindObj(mModelObj.name, this, typeof(Loader.DownloadModel)) as Loader.DownloadModel;
            if (m_loader != null)
            {
                Camera backcam = m_loader.getCamera();
                if (backcam != null)
                {
                    // Clears the loader's camera to fully transparent white, so the page UI behind
                    // it shows through wherever no model is drawn.
                    backcam.backgroundColor = new Color(1, 1, 1, 0);
                    backcam.gameObject.SetActive(true);
                }

                // A load begins: the bar is shown and reset to empty, and the loading text is set.
                m_loader.OnBeforeEvent = (type, msg) =>
                {
                    MixDebug.print("Begin Target:" + type.ToString() + ";Msg:" + msg);
                    if (mProgressBar != null)
                    {
                        mProgressBar.gameObject.SetActive(true);
                        mProgressBar.fillAmount = 0.0f;
                    }
                    if (mProgressText != null)
                    {
                        mProgressText.text = MultiLang.text("scan/loading");
                    }
                };
                // A load ends: the bar is filled, then hidden, and the text is cleared. This runs
                // whatever the reported status is.
                m_loader.OnAfterEvent = (type, msg, status) =>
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
                m_loader.OnUpdateEvent = (type, id, cur, total) =>
                {
                    if (mProgressBar != null)
                    {
                        // Progress is the ratio of cur to total. For example, cur 30 of total 120
                        // gives a fill of 0.25.
                        mProgressBar.fillAmount = cur * 1.0f / total;
                    }
                };
            }
        }
        else if (m_loader != null)
        {
            m_loader.gameObject.SetActive(true);
        }
        else
        {
            MixDebug.LogError("Fatal Error: Init Fail!");
        }

        if (mHidePanel != null)
        {
            mHidePanel.SetActive(false);
        }

        if (mProgressBar != null)
        {
            mProgressBar.gameObject.SetActive(false);
        }

        // Sets the sunlight to the default intensity of 0.6, then moves the slider to match it
        // (0.6 / 3 = 0.2) without starting a change of its own.
        OnLightSeekSlider(true);
        

        SetLightSeekSlider();
    }

    public override void UnInit()
    {
        base.UnInit();

        if (m_loader != null)
        {
            m_loader.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Takes back a model object that another page borrowed, for example the DIY page on return.
    /// The loader's transform, collider and gesture state are reset before the object is shown, and
    /// the loaded-model steps then run as if a download had just finished.
    /// </summary>
    public virtual void InitFromData(GameObject target, ItemInfo info)
    {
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

    /// <summary>
    /// Gives the current model and item info to the callback. The loader's clear flag is first put
    /// back to CLEAR_ALL, so the receiver gets the object in the same clear state that
    /// ResetClearFlag sets.
    /// </summary>
    public virtual void UnIniteFromData(System.Action<GameObject, ItemInfo> method)
    {
        GameObject target = GetModel();
        if (target == null)
        {
            MixDebug.LogError("UnInit Data Is Empty!");
            return;
        }

        ResetClearFlag();
        method(target, GetItemInfo());
    }

    public override Loader.LoaderBase getLoader()
    {
        return m_loader;
    }

    public virtual void OnOpenWebPage(StringArrParam param)
    {
        // Expects the site at index 0 and the title at index 1. Any shorter array is ignored.
        if (param.stringArrParam.Count < 2) return;

        MixDebug.print(string.Format("OnOpenWebPage: Data: {0}-{1}", param.stringArrParam[0], param.stringArrParam[1]));
        BasePage current = MixGoSDKMain.GetOne().getTopPage();//get current page

        var page = MixGoSDKMain.GetOne().NewPage(PageTag.WebPage) as WebViewPage;
        page.m_Site = param.stringArrParam[0];
        page.m_Title = param.stringArrParam[1];
        // While the web page is open the AR camera object is turned off, and it is turned back on
        // when the page closes.
        page.onWebPageOpen = () =>
        {
            GameObject go = MixGoSDKMain.GetOne().getARCamera().gameObject;
            if (go != null)
            {
                go.SetActive(false);
            }
        };
        page.onWebPageClose = () =>
        {
            GameObject go = MixGoSDKMain.GetOne().getARCamera().gameObject;
            if (go != null)
            {
                go.SetActive(true);
            }
        };
        MixGoSDKMain.GetOne().PushPage(page);
    }

    /// <summary>
    /// Reached through the OnModelLoaded event when the loader finishes, or called directly by
    /// TriggerEnterEvent and InitFromData when the model is already present. Everything below must
    /// therefore be safe to run more than once for the same model.
    /// </summary>
    public virtual void OnModelLoaded(StringParam param)
    {
        // Starts or resumes the tutorial according to the stored flag, each time a model becomes
        // ready.
        OnStep();
        MixDebug.print("OnModelLoaded:" + param.stringParam);

        if (mHidePanel != null)
        {
            mHidePanel.SetActive(true);
        }

        var btn = transform.Find("UIPanel/BackPanel/Back") as RectTransform;
        if (btn)
        {
            MixDebug.print("Trigger Back Button Anim!");
            // Slides the back button's anchored Y position to 0 over 1.2 seconds.
            btn.DOAnchorPosY(0, 1.2f);
        }

        // The cache folder is keyed by the model id, so thumbnails of different models do not mix.
        // It is created when missing, so the file writes in LoadImgUrl have a folder to go into.
        mLocalImagePath = Application.persistentDataPath + "/torvatix/singar/" + param.stringParam + "/res/img/";
        if (!Directory.Exists(mLocalImagePath))
        {
            Directory.CreateDirectory(mLocalImagePath);
        }

        CoreConfig.GetOne().AddLoadedModel(param.stringParam);

        // A character in the model (HeroControl) walks to tapped floor points once it is set up.
        if (m_loader != null && m_loader.getSelectTarget() != null)
            foreach (HeroControl hero in m_loader.getSelectTarget().GetComponentsInChildren<HeroControl>()) hero.InitHero();
    }

    /// <summary>
    /// Also records the item in CoreConfig's history. The favorite check state is only synced while
    /// the button is active and enabled.
    /// </summary>
    public virtual void SetItemInfo(ItemInfo info)
    {
        m_ItemInfo = info;
        CoreConfig.GetOne().AddHistoryItem(info);

        if (mModelTitle != null)
        {
            mModelTitle.text = info.title;
        }

        if (m_FavoriteButton != null && m_FavoriteButton.isActiveAndEnabled)
        {
            m_FavoriteButton.CheckedOn = CoreConfig.GetOne().IsFavoritedItem(info.id);
        }
    }

    public virtual ItemInfo GetItemInfo()
    {
        return m_ItemInfo;
    }

    public virtual void SetModel(GameObject obj)
    {
        if (m_loader != null)
        {
            m_loader.setTarget(obj);
        }
    }

    public virtual GameObject GetModel()
    {
        if (m_loader != null)
        {
            return m_loader.getSelectTarget();
        }

        return null;
    }

    public virtual void ResetModel()
    {
        if (m_loader != null)
        {
            m_loader.ResetModel();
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

    /// <summary>
    /// CLEAR_ALL is the loader's normal clear mode. It is restored before the model is handed away
    /// and when leaving the page.
    /// </summary>
    public virtual void ResetClearFlag()
    {
        if (m_loader != null)
        {
            m_loader.setClearFlag((int)Loader.DownloadBase.ClearFlag.CLEAR_ALL);
        }
    }

    public virtual void SetClearNone()
    {
        if (m_loader != null)
        {
            m_loader.setClearFlag((int)Loader.DownloadBase.ClearFlag.CLEAR_NONE);
        }
    }

    public virtual void SetEnterFlag(bool isQuit)
    {
        m_EnterQuit = isQuit;
    }

    /// <summary>
    /// The slider is the light intensity divided by 3. For example, an intensity of 1.5 puts the
    /// slider at 0.5, and OnLightSeekSlider multiplies by 3 to go back.
    /// </summary>
    public virtual void SetLightSeekSlider()
    {
        GameObject sun = MixGoSDKMain.GetOne().GlobalSunlight;
        if (sun != null)
        {
            Light light = sun.GetComponent<Light>();
            Slider lightslider = gameObject.GetComponentInChildren<Slider>(true);

            if (light != null && lightslider != null)
            {
                lightslider.value = light.intensity / 3.0f;
            }
        }
    }

    public override void TriggerEnterEvent()
    {
        base.TriggerEnterEvent();

        if (m_loader != null && m_loader.getSelectTarget() != null)
        {
            // Refreshes the cache folder from the loader's selected target id. This matters when
            // the page is entered again with a model that is already loaded and OnModelLoaded has
            // not yet run for this visit.
            mLocalImagePath = Application.persistentDataPath + "/torvatix/singar/" + m_loader.getSelectTargetId().Key + "/res/img/";
            if (!Directory.Exists(mLocalImagePath))
            {
                Directory.CreateDirectory(mLocalImagePath);
            }
        }

        if (m_ItemInfo != null && m_loader != null)
        {
            // With no target yet, a download starts by image_id, and OnModelLoaded follows through
            // the loader event. A hit request is also sent for the item. When a target already
            // exists, no event will come, so OnModelLoaded is called directly.
            if (m_loader.getSelectTarget() == null)
            {
                m_loader.LoadTarget(m_ItemInfo.image_id);

                CoreConfig.GetOne().RequsetHit(m_ItemInfo);
            }
            else
            {
                OnModelLoaded(new StringParam(m_ItemInfo.image_id));
            }
        }
        else if (m_ItemInfo == null)
        {
            // Without item info, the SDK's test model is loaded and an error with code 1 is
            // logged. Code 2 means item info exists but there is no loader.
            m_loader.LoadTarget(MixGoSDKMain.GetOne().TestModel);
            MixDebug.LogError(string.Format("ModelViewerPage Init Error: {0}-{1}", "Error Code:1", "Item Info Is Empty!"));
        }
        else
        {
            MixDebug.LogError(string.Format("ModelViewerPage Init Error: {0}-{1}", "Error Code:2", "Loader Is Empty!"));
        }
    }

    public override void TriggerBackEvent()
    {
        base.TriggerBackEvent();
    }

    public override void OnSelectObject(Transform selectObj, ClickType click)
    {
        base.OnSelectObject(selectObj, click);
    }

    public override void OnUnSelectObject(Transform unselectObj, Transform selectObj, ClickType click)
    {
        base.OnUnSelectObject(unselectObj, selectObj, click);
    }

    protected virtual void InitMaterialEvent()
    {
        // One handler serves every texture cell, and the cell's type chooses the action. Type 601
        // swaps materials on the parts named by partname. Type 602 switches the scene named by
        // matname. Type 603 drives animators named by partname.
        TextureCell.OnCellClick = (cell) =>
        {
            if (cell.type == 601)
            {
                // Any LineRenderer under the loader, inactive ones included, selects the
                // line-renderer material library (source 1). Otherwise the PickPart Optionals
                // arrays are used (source 2).
                int materialSource = 2;
                LineRenderer linerender = m_loader.GetComponentInChildren<LineRenderer>(true);
                if (linerender != null)
                {
                    materialSource = 1;
                }
                if (materialSource == 2)
                {
                    
                    List<PickPart> parts = getParts(cell.partname);
                    if (m_loader == null || parts.Count == 0) return;

                    GameObject target = m_loader.getSelectTarget();
                    if (target == null)
                    {
                        return;
                    }
                    foreach (PickPart part in parts)
                    { 
                        Renderer render = part.GetComponent<Renderer>();
                        if (render == null) continue;

                        Material[] src = part.Optionals;
                        Material[] targetMaterial = render.materials;
                        int optionIdx = 0;
                        // The option index comes from the material name without ".mat". For
                        // example, "3.mat" gives 3, and a name that is not a number gives 0.
                        int.TryParse(cell.matname.Replace(".mat", string.Empty), out optionIdx);
                        int matCount = targetMaterial.Length;
                        // Optionals holds matCount consecutive materials per option, one for each
                        // renderer slot. With 2 slots and option 3, slots 0 and 1 take src[6] and
                        // src[7]. A renderer with no slots is counted as 1 so the arithmetic stays
                        // valid, but then the loop below does not run.
                        if (matCount == 0) matCount = 1;

                        Material[] materials = new Material[targetMaterial.Length];
                        for (int i = 0; i < targetMaterial.Length; i++)
                        {
                            if (matCount == 1)
                            {
                                // A single-slot renderer is set directly through render.material.
                                // Multi-slot renderers are collected and assigned as one array
                                // afterwards, because changing an element of the array returned by
                                // materials does not update the renderer.
                                render.material = src[matCount * optionIdx + i];
                            }
                            else
                            {
                                materials[i] = src[matCount * optionIdx + i];
                            }
                        }
                        if (materials.Length > 1) render.materials = materials;
                    }
                }
                else
                {
                    List<MeshRenderer> parts = getPartRenders(cell.partname);
                    if (m_loader == null || parts.Count == 0) return;

                    GameObject target = m_loader.getSelectTarget();
                    if (target == null)
                    {
                        return;
                    }
                    foreach (MeshRenderer part in parts)
                    {
                        Transform p = part.transform;
                        // Climbs from the part to the ancestor that is a direct child of the model
                        // root. That whole branch is searched for a LineRenderer whose materials
                        // serve as the library of choices.
                        while (p.parent != target.transform)
                        {
                            p = p.transform.parent;
                        }
                        LineRenderer srcLines = p.GetComponentInChildren<LineRenderer>(true);
                        // If that branch has no LineRenderer, the whole click handler returns, so
                        // parts later in the list are left unchanged.
                        if (srcLines == null)
                        {
                            return;
                        }
                        Material[] src_Materials = srcLines.materials;
                        foreach (Material material in src_Materials)
                        {

                            // Runtime material names carry an "(Instance)" suffix, so it is
                            // stripped and ".mat" is added before a case-insensitive compare. For
                            // example, "Red (Instance)" becomes "red.mat" and matches a cell named
                            // "Red.mat".
                            if (cell.matname.ToLower().Equals(material.name.Replace("(Instance)", string.Empty).Trim().ToLower() + ".mat"))
                            {
                                part.material = material;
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
                    // The scene name is matname up to its first dot, so "scene2.mat" switches to
                    // "scene2". The box collider is then rebuilt for the new scene.
                    m_loader.SwitchScene(id, cell.matname.Split('.')[0]);
                    m_loader.ResetBoxCollider();
                }
            }
            else if (cell.type == 603)
            {
                List<PickAnim> animlist = getAnims(cell.partname);
                foreach (PickAnim anim in animlist)
                {
                    Animator target = anim.mAnimator;
                    int optionIdx = 0;
                    // The option index is parsed the same way as for materials. It picks which of
                    // the PickAnim's Option_Names bool is set to true, after the optional trigger
                    // fires.
                    int.TryParse(cell.matname.Replace(".mat", string.Empty), out optionIdx);

                    GameObject[] targetShadow = anim.mShadows;
                    string[] targetname = anim.Option_Names;
                    string triggername = anim.Trigger_Name;
                    if (!string.IsNullOrEmpty(triggername))
                    {
                        target.SetTrigger(triggername);
                    }
                    target.SetBool(targetname[optionIdx], true);
                }
            }
        };
    }

    /// <summary>
    /// Finds every PickAnim under the current model whose AnimID matches the name as "anim_" plus
    /// the id. For example, AnimID 4 matches "anim_4". The result is an empty list when no model is
    /// selected.
    /// </summary>
    public virtual List<PickAnim> getAnims(string animname)
    {
        GameObject target = m_loader.getSelectTarget();
        if (target == null)
        {
            return new List<PickAnim>();
        }
        List<PickAnim> listparts = new List<PickAnim>();

        PickAnim[] parts = target.GetComponentsInChildren<PickAnim>();
        foreach (PickAnim part in parts)
        {
            string partanim = "anim_" + part.AnimID;

            if (animname.Equals(partanim))
            {
                listparts.Add(part);
            }
        }

        return listparts;
    }

    /// <summary>
    /// Matches PickPart components under the current model by "part_" plus PartID. For example,
    /// PartID 5 matches "part_5". Several parts may share an id, and all of them are returned.
    /// </summary>
    public virtual List<PickPart> getParts(string partname)
    {
        GameObject target = m_loader.getSelectTarget();
        if (target == null)
        {
            return new List<PickPart>();
        }
        List<PickPart> listparts = new List<PickPart>();

        PickPart[] parts = target.GetComponentsInChildren<PickPart>();
        foreach (PickPart part in parts)
        {
            string partid = "part_" + part.PartID;

            if (partname.Equals(partid))
            {
                listparts.Add(part);
            }
        }

        return listparts;
    }

    [System.Obsolete("Function getPartRenders is Obsolete")]
    public virtual List<MeshRenderer> getPartRenders(string partname)
    {
        GameObject target = m_loader.getSelectTarget();
        if (target == null)
        {
            return new List<MeshRenderer>();
        }
        List<MeshRenderer> listparts = new List<MeshRenderer>();

        PickPart[] parts = target.GetComponentsInChildren<PickPart>();
        foreach (PickPart part in parts)
        {
            string partid = "part_" + part.PartID;

            if (partname.Equals(partid))
            {
                MeshRenderer renders = part.GetComponent<MeshRenderer>();
                listparts.Add(renders);
            }
        }

        return listparts;
    }

    #region Download Image

    /// <summary>
    /// Hashes the UTF-16 bytes of the string and writes the 16-byte digest as 32 lowercase hex
    /// characters. LoadImgUrl uses it to name cache files. The result starts as null, and appending
    /// to null yields only the appended text.
    /// </summary>
    public static string GetMD5(string myString)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] fromData = System.Text.Encoding.Unicode.GetBytes(myString);
        byte[] targetData = md5.ComputeHash(fromData);
        string byte2String = null;

        for (int i = 0; i < targetData.Length; i++)
        {
            byte2String += targetData[i].ToString("x2");
        }

        return byte2String;
    }

    protected virtual IEnumerator LoadImgUrl(string url, string name, GameObject obj, System.Action<GameObject, Texture> onSuccess, System.Action onFail)
    {
        // The cache file name is the MD5 of the URL, so the same URL always maps to the same file
        // under mLocalImagePath. When that file exists it is read through a file URL instead of
        // the network.
        string localImg = mLocalImagePath + GetMD5(url) + ".jpg";
        string localUrl = "file:///" + localImg;
        WWW www = null;

        if (File.Exists(localImg))
        {
            www = new WWW(localUrl);
        }
        else
        {
            www = new WWW(url);
        }

        yield return www;
        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            Texture2D tex = www.texture;
            // Only a network download is written to disk, encoded as PNG. A load from the cache
            // file finds the file present and skips the write.
            if (!File.Exists(localImg))
            {
                byte[] bytes = tex.EncodeToPNG();
                FileStream file = File.Open(localImg, FileMode.Create);
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(bytes);
                file.Close();
            }
            if (onSuccess != null)
            {
                onSuccess(obj, www.texture);
            }
        }
        else if (onFail != null)
        {
            onFail();
        }
    }

    #endregion Download Image

    #region Panel

    protected virtual void RefreshPartsPanel()
    {
        if (mPartPanel != null)
        {
            int cnt = mPartPanel.transform.childCount;
            for (int i = 0; i < cnt; i++)
            {
                // Destroy takes effect at the end of the frame, so the children stay in place
                // while this loop counts through them by index.
                Destroy(mPartPanel.transform.GetChild(i).gameObject);
            }
        }
    }

    protected virtual void RefreshMaterialPanel(MaterialData.PartData part)
    {
        if (mTexturePanel != null)
        {
            int cnt = mTexturePanel.transform.childCount;
            for (int i = 0; i < cnt; i++)
            {
                Destroy(mTexturePanel.transform.GetChild(i).gameObject);
            }
        }

        // Builds one cell per material option of the part and stores partname, matname and type on
        // it for the TextureCell.OnCellClick handler. Each cell's thumbnail is fetched in its own
        // coroutine, and the cell is activated when its image arrives.
        for (int i = 0; i < part.mats.Count; i++)
        {
            GameObject tex = Instantiate(m_TextureObj);
            tex.transform.parent = mTexturePanel.transform;
            tex.transform.localScale = new Vector3(1, 1, 1);

            TextureCell cell = tex.GetComponent<TextureCell>();
            if (cell != null)
            {
                cell.partname = part.name;
                cell.matname = part.mats[i].name;
                cell.type = part.type;
            }

            StartCoroutine(LoadImgUrl(part.mats[i].img, part.mats[i].name, tex,
            (obj, texture) =>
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

    /// <summary>
    /// Called by a part toggle with the index of its part. It records the index and rebuilds the
    /// material list for that part.
    /// </summary>
    public virtual void OnPartsClick(int idx)
    {
        mDefaultIdx = idx;
        RefreshMaterialPanel(m_LoadData.parts[mDefaultIdx]);
    }

    public virtual void OnCancelModelPanel()
    {
        if (SelectPanel != null)
        {
            SelectPanel.SetActive(false);
        }
    }

    #endregion Panel

    #region Buttons Event

    public override void OnBackClick()
    {
        // The page is popped before the clear flag is reset, so the loader is back to CLEAR_ALL
        // for whatever shows next.
        MixGoSDKMain.GetOne().PopPage();
        ResetClearFlag();

        if (MixGoSDKMain.GetOne().getPageCount() <= 1)
        {
        }
    }

    public virtual void OnSwitchClick()
    {
        MixDebug.Log("PreOne!");
        if(m_loader == null)
        {
            return;
        }
        // Reads the material variant data from the loader's config for the current model id.
        // Without config data the click does nothing.
        string key = m_loader.getSelectTargetId().Key;
        var data = m_loader.getConfigData(key);
        if(data == null)
        {
            return;
        }
        m_LoadData = data.resourse.materials;
        // With no material parts, the button switches to the next scene when the model has more
        // than one. Otherwise it pauses or resumes every legacy Animation under the model by
        // toggling its clip speed between 0 and 1.
        if (m_LoadData == null || m_LoadData.parts.Count <= 0)
        {
            if (m_loader.getAllSceneCnt(key) > 1)
            {
                MixDebug.Log("Has Count:" + m_loader.getAllSceneCnt(key));
                m_loader.SwitchScene(false);
            }
            else
            {
                bool isAction = false;
                GameObject target = m_loader.getSelectTarget();

                Animation[] anims = target.GetComponentsInChildren<Animation>(true);
                if (anims != null && anims.Length > 0)
                {
                    isAction = true;
                    foreach (Animation anim in anims)
                    {
                        if(anim[anim.clip.name].speed == 0)
                        {
                            anim[anim.clip.name].speed = 1;
                            anim.Play();
                        }
                        else
                        {
                            anim[anim.clip.name].speed = 0;
                        }
                    }
                }

                var tips = transform.Find("UIPanel/Tips");
                if (!isAction && tips != null)
                {
                    // When the model has no animations, the tips panel is shown by scaling X to 1
                    // over 0.2 seconds, and a tween inserted at 2 seconds scales it back to 0.
                    DOTween.Sequence().Append(tips.DOScaleX(1, 0.2f)).Insert(2, tips.DOScaleX(0, 0.2f));
                }
            }
            return;
        }

        SelectPanel.SetActive(true);
        RefreshPartsPanel();
        // Rebuilds one toggle per part inside the panel's ToggleGroup. idx is copied on each pass
        // so each listener keeps its own index instead of sharing the loop variable. The toggle at
        // mDefaultIdx starts on, and its materials are listed.
        for (int i = 0; i < m_LoadData.parts.Count; i++)
        {
            int idx = i;
            MaterialData.PartData part = m_LoadData.parts[i];
            GameObject btn = Instantiate(m_PartObj);
            btn.transform.parent = mPartPanel.transform;
            btn.transform.localScale = new Vector3(1, 1, 1);
            btn.GetComponent<Toggle>().group = mPartPanel.GetComponent<ToggleGroup>();
            btn.GetComponentInChildren<Text>().text = m_LoadData.parts[i].title;
            btn.SetActive(true);
            btn.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
            {
                OnPartsClick(idx);
            });
            if (i == mDefaultIdx)
            {
                btn.GetComponent<Toggle>().isOn = true;
                RefreshMaterialPanel(part);
            }
        }
    }

    public virtual void OnEnterClick()
    {
        if (m_loader == null)
        {
            return;
        }

        if (m_EnterQuit)
        {
            OnBackClick();
            return;
        }

        MixGoSDKMain main = MixGoSDKMain.GetOne();
        // Lends this page's model to the DIY page. On enter, the DIY page receives the model and
        // item info while this page and the loader are hidden. On back, both are shown again and
        // the model comes back through UnInitFromData into InitFromData.
        DIYViewerPage diypage = (DIYViewerPage)main.NewPage(main.DiyViewPage);
        diypage.OnEnterEvent = delegate ()
        {
            diypage.InitFromData(GetModel(), m_ItemInfo);

            if (m_loader != null)
            {
                m_loader.gameObject.SetActive(false);
            }

            gameObject.SetActive(false);
        };

        diypage.OnBackEvent = delegate ()
        {
            // The callbacks are cleared before they run anything else, so this page's closures do
            // not stay attached to the DIY page.
            diypage.OnEnterEvent = null;
            diypage.OnBackEvent = null;

            if (m_loader != null)
            {
                m_loader.gameObject.SetActive(true);
            }

            gameObject.SetActive(true);

            diypage.UnInitFromData(
                (obj, info) =>
                {
                    InitFromData(obj, info);
                });
        };

        main.PushPage(diypage);
    }

    public virtual void OnRevertClick()
    {
        if (m_loader == null)
        {
            return;
        }

        m_loader.ResetModel();
    }

    /// <summary>
    /// Converts slider position to sun intensity by multiplying by 3, so 0.5 gives 1.5. With
    /// isDefault the intensity is fixed at 0.6 instead. Nothing happens when the sun, its Light or
    /// the slider is missing.
    /// </summary>
    public virtual void OnLightSeekSlider(bool isDefault = false)
    {
        GameObject sun = MixGoSDKMain.GetOne().GlobalSunlight;
        if (sun != null)
        {
            Light light = sun.GetComponent<Light>();
            Slider lightslider = gameObject.GetComponentInChildren<Slider>(true);

            if (light != null && lightslider != null && !isDefault)
            {
                light.intensity = lightslider.value * 3.0f;
            }
            else if (light != null && lightslider != null && isDefault)
            {
                light.intensity = 0.6f;
            }
        }
    }

    public virtual void OnMoreClick()
    {
        if (m_MoreButton == null) return;

        Transform group = m_MoreButton.transform;

        // CheckedOn means the menu is open and should collapse. Each Button child moves to 50
        // units above the group while shrinking to zero over 0.5 seconds, then jumps back to its
        // own position while still at zero scale. This keeps its resting position for the next
        // expansion.
        if (m_MoreButton.CheckedOn)
        {
            // Completing all running tweens first means the positions read below are resting
            // positions, not points partway through an earlier animation.
            DOTween.CompleteAll(false);
            for (int i = 0; i < group.childCount; i++)
            {
                Transform child = group.GetChild(i);
                if (child.GetComponent<Button>() == null || DOTween.IsTweening(child))
                {
                    continue;
                }

                Vector3 childpos = child.position;
                Vector3 childscale = child.localScale;
                Vector3 endpos = new Vector3(group.position.x, group.position.y + 50, group.position.z);
                DOTween.Sequence()
                    .Append(child.transform.DOMove(endpos, 0.5f))
                    .Insert(0, child.transform.DOScale(Vector3.zero, 0.5f))
                    .Insert(0.5f, child.transform.DOMove(childpos, 0));
            }
        }
        else
        {
            DOTween.CompleteAll(false);
            for (int i = 0; i < group.childCount; i++)
            {
                Transform child = group.GetChild(i);
                // Expanding skips the child named "Rec". Each other Button child starts at the
                // collapse point with zero scale, is activated, and tweens back to its resting
                // position at full scale.
                if (child.GetComponent<Button>() == null || child.name == "Rec")
                {
                    continue;
                }

                Vector3 startpos = child.position;
                Vector3 endpos = new Vector3(group.position.x, group.position.y + 50, group.position.z);
                child.position = endpos;
                child.localScale = Vector3.zero;
                child.gameObject.SetActive(true);
                DOTween.Sequence()
                    .Append(child.transform.DOMove(startpos, 0.5f))
                    .Insert(0, child.transform.DOScale(Vector3.one, 0.5f));
            }
        }
    }

    public virtual void OnSnapClick()
    {
        var capture = MixGoSDKMain.GetOne().MainCapture;
        if (capture == null)
        {
            return;
        }
        // Captures from the main camera, without keeping the image in memory. When the capture
        // finishes, a snap dialog opens with the saved path and the returned texture as its
        // preview.
        capture.storeToMemory = false;
        capture.captureCamera = Camera.main;
        capture.startCapture((path,tex) => {

            var snapDialog = MixGoSDKMain.GetOne().NewPage(MixGoSDKMain.GetOne().SnapViewDialog) as SnapDialog;
            snapDialog.mCapturePath = path;
            MixGoSDKMain.GetOne().PushDialogPage(snapDialog);

            var obj = snapDialog.gameObject;
            var raw = obj.GetComponentInChildren<RawImage>();
            if (raw != null && tex != null)
            {
                raw.texture = tex;
            }

        });
    }

    public virtual void OnShareClick()
    {
        // The share link is HomeUrl + "/app/share?id=" + the item id + the common API parameters.
        // The item's first image URL is passed for both image arguments.
        MixGoSDKMain.GetOne().ShowShareDialog(m_ItemInfo.title, MultiLang.text("share/webpage"), m_ItemInfo.desc, m_ItemInfo.image_urls[0], m_ItemInfo.image_urls[0],
        CoreConfig.HomeUrl + "/app/share?id=" + m_ItemInfo.id + CoreConfig.GetOne().ApiCommonParams(), CoreConfig.GetOne().V.Site, (int)ShareType.WeChat_Fav_Type_Url);
    }

    public virtual void OnFavoriteClick()
    {
        CoreConfig config = CoreConfig.GetOne();
        // A logged-in user sends a favorite request with the opposite of the button's current
        // check state. An Unauthorized reply, or having no user id at all, logs the user out.
        if (config.V.UserId != string.Empty)
        {
            config.RequsetFavoriteOp(m_ItemInfo, !m_FavoriteButton.CheckedOn,
            (ModelBase model) =>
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

    public virtual void OnRecClick()
    {
    }

    #endregion Buttons Event

    /// <summary>
    /// Reads the stored tutorial progress. A value of -1 starts the mask stage with a pulsing
    /// highlight on t_SwitchModel. Values 1, 2 and 3 resume the rotate, move and scale hints. Any
    /// other value shows nothing.
    /// </summary>
    public virtual void OnStep()
    {
        int tag = CoreConfig.GetOne().GetTeacherFlag((int)TechFlag.MODEL_VIEW_FLAG);
        if (tag == -1)
        {
            t_mask.SetActive(true);
            t_SwitchModel.SetActive(true);
            // Highlights pulse between their normal size and 1.2 times it, 0.8 seconds per leg,
            // looping forever. Auto-kill is off so the tween object is kept after it stops.
            t_SwitchModel.transform.DOScale(1.2f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        }

        if (tag == 1) RotateTo();
        else if (tag == 2) MoveTo();
        else if (tag == 3) Scale();

    }

    /// <summary>
    /// Each tap on the mask advances one highlight: t_SwitchModel, then t_EnterAR, then
    /// t_ModelResetl, then t_More. The fourth tap hides the mask, stores flag 1 and starts the
    /// rotate hint.
    /// </summary>
    public virtual void OnMaskClick()
    {
        mMaskStep++;
        if (mMaskStep == 1)
        {
            t_SwitchModel.SetActive(false);
            t_EnterAR.SetActive(true);
            t_EnterAR.transform.DOScale(1.2f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        }
        else if (mMaskStep == 2)
        {
            t_EnterAR.SetActive(false);
            t_ModelResetl.SetActive(true);
            t_ModelResetl.transform.DOScale(1.2f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        }
        else if(mMaskStep == 3)
        {
            t_ModelResetl.SetActive(false);
            t_More.SetActive(true);
            t_More.transform.DOScale(1.2f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        }
        else if (mMaskStep == 4)
        {
            t_mask.SetActive(false);
            t_More.SetActive(false);
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.MODEL_VIEW_FLAG, 1);
            RotateTo();
        }
    }

    protected virtual void MoveTo()
    {
        transform.Find("UIPanel/TeachPanel/MoveBackground").gameObject.SetActive(true);
        // The move hint bobs t_yidong 80 local units up from its current position and back down,
        // 0.8 seconds per leg, looping forever.
        float y = t_yidong.transform.localPosition.y + 80;
        float duration = 0.8f;
        mTeachTween = t_yidong.transform.DOLocalMoveY(y, duration).SetLoops(-1, LoopType.Yoyo);
        mTeachTween.SetAutoKill(false);
    }

    protected virtual void RotateTo()
    {
        transform.Find("UIPanel/TeachPanel/RotateBackground").gameObject.SetActive(true);
        float x = t_rotate.transform.localPosition.x + 80;
        float duration = 0.8f;
        mTeachTween = t_rotate.transform.DOLocalMoveX(x, duration).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        mTeachTween.Play();
    }

    protected virtual void Scale()
    {
        transform.Find("UIPanel/TeachPanel/ScaleBackground").gameObject.SetActive(true);
        // The scale hint pulses t_scale up to 1.3 times its size and back.
        mTeachTween = t_scale.transform.DOScale(1.3f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        mTeachTween.Play();
    }

    public override bool OnBeginObject(Transform obj, Vector3 pos, AttachType type)
    {
        base.OnBeginObject(obj, pos, type);
        return true;
    }

    /// <summary>
    /// Each gesture callback hides its own hint and records which step the gesture belongs to in
    /// mTechStep. OnEndObject reads that value when the gesture ends.
    /// </summary>
    public override void OnMoveObject(Transform obj, AttachType type)
    {
        base.OnMoveObject(obj, type);
        transform.Find("UIPanel/TeachPanel/MoveBackground").gameObject.SetActive(false);
        mTechStep = 2;
    }

    public override void OnRotateObject(Transform obj, AttachType type)
    {
        base.OnRotateObject(obj, type);
        transform.Find("UIPanel/TeachPanel/RotateBackground").gameObject.SetActive(false);
        mTechStep = 1;
    }

    public override void OnScaleObject(Transform obj, AttachType type)
    {
        base.OnScaleObject(obj, type);
        transform.Find("UIPanel/TeachPanel/ScaleBackground").gameObject.SetActive(false);
        mTechStep = 3;
    }

    public override void OnEndObject(Transform obj, Vector3 pos, AttachType type)
    {
        base.OnEndObject(obj, pos, type);
        // The tutorial advances only when the finished gesture matches the stored step. For
        // example, with flag 1 a rotation sets mTechStep to 1, so the flag becomes 2 and the move
        // hint starts. A move performed at flag 1 changes nothing. After a scale at flag 3 the
        // flag becomes 4, and OnStep shows no hints from then on.
        int tag = CoreConfig.GetOne().GetTeacherFlag((int)TechFlag.MODEL_VIEW_FLAG);
        if(tag == 1 && mTechStep == 1)
        {
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.MODEL_VIEW_FLAG, 2);
            transform.Find("UIPanel/TeachPanel/RotateBackground").gameObject.SetActive(false);
            MoveTo();
        }
        else if(tag == 2 && mTechStep == 2)
        {
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.MODEL_VIEW_FLAG, 3);
            transform.Find("UIPanel/TeachPanel/MoveBackground").gameObject.SetActive(false);
            Scale();
        }
        else if(tag == 3 && mTechStep == 3)
        {
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.MODEL_VIEW_FLAG, 4);
            transform.Find("UIPanel/TeachPanel/ScaleBackground").gameObject.SetActive(false);
        }
    }
}
