/*
 * Runs a page that puts downloadable 3D models into an AR scene, or in front of the AR camera when
 * ARKit is not supported, and lets the user browse a filtered, searchable catalogue and edit the
 * picked model's materials and scene variants. Init binds the loader and starts plane detection. A
 * FOUND plane event stores m_PickGround and shows the confirm UI, and OnConfirmSurface or
 * OnUseLastSurface mounts the loader on that plane. Each catalogue panel creates its UITableView
 * when it opens and fills it from a URL built from the m_Select* filters. The table is destroyed
 * when the panel's closing tween finishes, and cell clicks reach this page through static
 * callbacks set in InitAllClickEvents. Selecting a model whose name has at least 32 characters
 * opens the select panel and attaches the shared sucker marker, while tutorial progress is kept as
 * a teacher-flag step that moves from -1 through 1 to 7.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ZentaTo;
using ZentaTo.Mutual;

/// <summary>
/// State is split between this page and its loader: the loader owns the scene instances, the
/// selected target and the per-id load counts, while mLoadedItems, m_RestoreItemId and
/// m_PickedItemId hold catalogue metadata and say which instance the UI acts on.
/// </summary>
public class DIYViewerPage : BasePage
{
    /// <summary>
    /// Root panels assigned in the inspector. The getter methods below search under them by fixed
    /// child paths, so renaming a child in the prefab makes those getters return null.
    /// </summary>
    public GameObject mModelObj = null;
    public GameObject mDetectPanel = null;
    public GameObject mMainPanel = null;
    public GameObject mSelectPanel = null;
    public GameObject mFilterPanel = null;
    public GameObject mHelpPanel = null;

    // New
    public GameObject mSingleMovePanel = null;
    /// <summary>
    /// Targets of the tutorial animations: onMove loops mSingleMovePanel, onRotate loops
    /// mDoubleRotatePanel, onClickModel loops mClickModelPanel, and InitAddPanel pulses
    /// mAddModelPanel.
    /// </summary>
    public GameObject mDoubleRotatePanel = null;
    public GameObject mClickModelPanel = null;
    public GameObject mAddModelPanel = null;

    /// <summary>
    /// Cell prefabs handed to the tables as m_CellPrefab. mFavoriteCell is shared by the home list,
    /// the favorites list and the object search list.
    /// </summary>
    public SpaceCell mSpaceCell = null;
    public StyleCell mStyleCell = null;
    public CategoryCell mCategoryCell = null;
    public VendorCell mVendorCell = null;
    public BrandCell mBrandCell = null;
    public FavoriteCell mFavoriteCell = null;
    /// <summary>
    /// Text colours for the scene-switch rows: OnSwitchModel and OnSelectObject give the centred
    /// row mHighlightColor and its neighbours mNormalColor.
    /// </summary>
    public Color mHighlightColor = Color.green;
    public Color mNormalColor = Color.gray;

    /// <summary>
    /// Bound once in Init through instanceBindObj on mModelObj's name. UnInit only deactivates it,
    /// so a later Init reactivates the same loader instead of binding a new one.
    /// </summary>
    protected Loader.DownloadUser m_loader = null;

    /// <summary>
    /// Catalogue filters sent as query parameters by RefreshHomeList. "all" is the unfiltered
    /// value, and the close handlers turn an empty selection back into "all" before building header
    /// text.
    /// </summary>
    protected string m_SelectCate = "all";
    protected string m_SelectStyle = "all";
    protected string m_SelectSpace = "all";
    protected string m_SelectVendor = "all";
    protected string m_SelectBrand = "all";

    /// <summary>
    /// Display name of the chosen vendor, shown in the home vendor header and as the brand panel
    /// title. OnCloseVendorPanel replaces an empty value with "all".
    /// </summary>
    protected string m_CurrentVendorName = string.Empty;

    /// <summary>
    /// m_PickedItemId is the name of the instance the select panel acts on, and may carry a "_"
    /// suffix for clones. m_RestoreItemId is the image_id of the model the page was opened with,
    /// which GetModel(true) prefers and OnDelete refuses to delete.
    /// </summary>
    protected string m_PickedItemId = string.Empty;
    protected string m_RestoreItemId = string.Empty;

    /// <summary>
    /// Number of scene variants of the selected model. OnEndDrag scales the scroll position by it
    /// to get a row index, and OnSelectObject raises it to at least 1.
    /// </summary>
    protected int m_SwitchObjCount = 1;
    /// <summary>
    /// Local y of the first scene-switch row. OnSelectObject recomputes it as 30 * (count - 2), so
    /// with 4 variants the rows start at y = 60.
    /// </summary>
    protected int m_FirstMarginTop = -30;
    /// <summary>
    /// The height slider spans 0 to m_MaxGroundHeight world units above m_InitObjectHeight. The
    /// light slider spans 0 to m_MaxLightIntensity, and m_DefaultLightIntensity is applied on Init.
    /// </summary>
    protected float m_MaxGroundHeight = 5.0f;
    protected float m_DefaultLightIntensity = 0.6f;
    protected float m_MaxLightIntensity = 3.0f;
    protected float m_InitObjectHeight = 0.0f;

    /// <summary>
    /// Last normalized scroll position reported by the switch list. A zero vector makes OnEndDrag
    /// do nothing.
    /// </summary>
    protected Vector2 m_SwitchDragVector = Vector2.zero;

    /// <summary>
    /// One table per catalogue panel. Each is null until its panel opens and is set back to null
    /// when that panel's close tween finishes or UnInit runs.
    /// </summary>
    protected UITableView m_HomeTable = null;
    protected UITableView m_SpaceTable = null;
    protected UITableView m_StyleTable = null;
    protected UITableView m_CategoryTable = null;
    protected UITableView m_VendorTable = null;
    protected UITableView m_BrandTable = null;
    protected UITableView m_FavoriteTable = null;
    protected UITableView m_ObjSearchTable = null;
    protected UITableView m_VendorSearchTable = null;

    /// <summary>
    /// Suffixes of "ground/" localisation keys that ShowNotice cycles through in order, wrapping
    /// back to the first after the last.
    /// </summary>
    protected List<string> mNoticeItems = new List<string>() { "hello", "move", "click", "slow", "wait" };
    protected List<string> mNotice1Items = new List<string>() { "place", "aim", "around" };
    /// <summary>
    /// Catalogue metadata keyed by image_id. SetItemInfo and LoadModel add entries, OnResetClick
    /// trims the dictionary to the restore item, and OnDelete removes an entry once no instance of
    /// it remains.
    /// </summary>
    protected Dictionary<string, ItemInfo> mLoadedItems = new Dictionary<string, ItemInfo>();

    /// <summary>
    /// SelectPanel is hidden by OnCancelModelPanel. m_PartObj and m_TextureObj are the prefabs
    /// cloned into mPartPanel and mTexturePanel for part toggles and material thumbnails.
    /// </summary>
    public GameObject SelectPanel = null;
    public GameObject m_PartObj = null;
    public GameObject m_TextureObj = null;
    public Text mTipsText = null;
    public Image mPartPanel = null;
    public Image mTexturePanel = null;

    /// <summary>
    /// Index of the part whose toggle OnOpenSelect switches on and whose materials it lists first.
    /// </summary>
    protected int mDefaultIdx;
    /// <summary>
    /// Per-model folder for cached thumbnails. It is set by OnModelLoaded and TriggerEnterEvent and
    /// read by LoadImgUrl.
    /// </summary>
    protected string mLocalImagePath;
    /// <summary>
    /// Material layout of the selected model, read from the loader's config in OnOpenSelect.
    /// OnPartsClick indexes its parts list.
    /// </summary>
    protected MaterialData m_LoadData = null;
    /// <summary>
    /// Set by OnBackClick so that a plane LOST event during leaving does not open a dialog.
    /// </summary>
    protected bool mBackClickFlag = false;

    /// <summary>
    /// Lazily found by Update and kept so the hierarchy is not searched every frame while a field
    /// may be focused.
    /// </summary>
    protected InputField mCachedSearchInput = null;
    protected InputField mCachedVendorInput = null;
    protected Transform mCachedSearchMask = null;
    protected Transform mCachedVendorMask = null;

    /// <summary>
    /// Static, so a detected plane outlives the page instance until OnDestory clears it. This is
    /// what lets OnUseLastSurface reuse the previous plane.
    /// </summary>
    protected static GameObject m_PickGround = null;

    public DIYViewerPage() : base()
    {
    }

    /// <summary>
    /// InitMaterialEvent registers the static TextureCell click handler. mDefaultMatIdx is created
    /// here because OnOpenSelect writes to it before any other method could create it.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        InitMaterialEvent();
        mDefaultMatIdx = new Dictionary<string, int>();
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Finds the two search inputs as soon as they exist. While one of them has focus it shows that
    /// panel's mask, and OnSearchList or OnSearchVendor hides the mask again when editing ends.
    /// </summary>
    public override void Update()
    {
        if (mCachedSearchInput == null)
        {
            mCachedSearchInput = getFilterHome_SearchInput();
        }
        if (mCachedVendorInput == null)
        {
            mCachedVendorInput = getFilterVendor_SearchInput();
        }

        if (mCachedSearchInput != null && mCachedSearchInput.isFocused)
        {
            if (mCachedSearchMask == null)
            {
                mCachedSearchMask = getFilterHome_SearchMask();
            }
            if (mCachedSearchMask != null)
            {
                mCachedSearchMask.gameObject.SetActive(true);
            }
        }

        if (mCachedVendorInput != null && mCachedVendorInput.isFocused)
        {
            if (mCachedVendorMask == null)
            {
                mCachedVendorMask = getFilterVendor_SearchMask();
            }
            if (mCachedVendorMask != null)
            {
                mCachedVendorMask.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Fills localised labels each time the page is enabled. The category cells prefix their keys
    /// with "category/", and favorite cells use their text as the key unchanged.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        if (mTipsText != null)
        {
            mTipsText.text = MultiLang.text("scan/no-other-options");
        }
        if (mFavoriteCell != null)
        {
            mFavoriteCell.MultiLang_Prefix = string.Empty;
        }
        if (mCategoryCell != null)
        {
            mCategoryCell.MultiLang_Prefix = "category/";
        }

        // These lookups have no null checks, so the prefab must contain every listed guide child
        // or enabling the page throws.
        transform.Find("Portrait/UIPanel/GuidePanel/MoveBackground/Text").GetComponent<Text>().text = MultiLang.text("guide/single-text");
        transform.Find("Portrait/UIPanel/GuidePanel/RotateBackground/Text").GetComponent<Text>().text = MultiLang.text("guide/double-text");
        transform.Find("Portrait/UIPanel/GuidePanel/ClickBackground/Text").GetComponent<Text>().text = MultiLang.text("guide/click-text");

        transform.Find("Portrait/UIPanel/GuidePanel/AddModel/Text").GetComponent<Text>().text = MultiLang.text("guide/addmodel-text");
        transform.Find("Portrait/UIPanel/GuidePanel/Copy/Text").GetComponent<Text>().text = MultiLang.text("guide/copymodel");
        transform.Find("Portrait/UIPanel/GuidePanel/Enter/Text").GetComponent<Text>().text = MultiLang.text("guide/enter");
        transform.Find("Portrait/UIPanel/GuidePanel/ChangeModel/Text").GetComponent<Text>().text = MultiLang.text("guide/changemodel");
    }

    /// <summary>
    /// Order matters: the load event is registered and the loader is bound before StartAR resets
    /// the panels. Light and slider setup come after, and the click callbacks are installed last.
    /// </summary>
    public override void Init()
    {
        base.Init();
        // Lets the loader report finished models through OnModelLoaded under the ON_MODEL_LOADED
        // tag.
        m_Events.Add(EventTag.ON_MODEL_LOADED, new StringEvent("OnModelLoaded", OnModelLoaded));

        // 重置模型
        if (mModelObj != null
            && m_loader == null)
        {
            // The first Init binds a new loader to this page. On a repeat Init the existing loader
            // is reactivated, and with no mModelObj and no loader only an error is logged.
            m_loader = MixGoSDKMain.GetOne().instanceBindObj(mModelObj.name, this, typeof(Loader.DownloadUser)) as Loader.DownloadUser;
        }
        else if (m_loader != null)
        {
            m_loader.gameObject.SetActive(true);
        }
        else
        {
            MixDebug.LogError("Fatal Error: Init Fail!");
        }

        StartAR();

        // Applies the default intensity first, and SetLightSeekSlider then moves the slider to
        // match it: 0.6 / 3.0 gives 0.2.
        OnLightSeekSlider(true);
        SetLightSeekSlider();
        InitAllClickEvents();

        // Without ARKit there is no plane-confirm step, so the tutorial prompts are started
        // straight away.
        if (!MixGoSDKMain.GetOne().IsARKitSupported())
        {
            InitAddPanel();
            InitGuidePanel();
        }
    }

    /// <summary>
    /// Stops the AR camera, parks the sucker marker and destroys every table that is still open.
    /// Each reference is set to null so the next open creates a fresh table, and the static
    /// selection state of all cell types is cleared.
    /// </summary>
    public override void UnInit()
    {
        base.UnInit();

        m_RestoreItemId = string.Empty;
        m_PickedItemId = string.Empty;

        MixGoSDKMain.GetOne().StopARCamera();
        ReturnSucker();
        if (m_HomeTable != null)
        {
            GameObject.Destroy(m_HomeTable.gameObject);
        }
        if (m_CategoryTable != null)
        {
            GameObject.Destroy(m_CategoryTable.gameObject);
        }
        if (m_SpaceTable != null)
        {
            GameObject.Destroy(m_SpaceTable.gameObject);
        }
        if (m_StyleTable != null)
        {
            GameObject.Destroy(m_StyleTable.gameObject);
        }
        if (m_VendorTable != null)
        {
            GameObject.Destroy(m_VendorTable.gameObject);
        }
        if (m_BrandTable != null)
        {
            GameObject.Destroy(m_BrandTable.gameObject);
        }
        if (m_FavoriteTable != null)
        {
            GameObject.Destroy(m_FavoriteTable.gameObject);
        }
        if (m_ObjSearchTable != null)
        {
            GameObject.Destroy(m_ObjSearchTable.gameObject);
        }
        if (m_VendorSearchTable != null)
        {
            GameObject.Destroy(m_VendorSearchTable.gameObject);
        }
        if (m_loader != null)
        {
            m_loader.gameObject.SetActive(false);
        }
        m_HomeTable = null;
        m_CategoryTable = null;
        m_SpaceTable = null;
        m_StyleTable = null;
        m_VendorTable = null;
        m_BrandTable = null;
        m_FavoriteTable = null;
        m_ObjSearchTable = null;
        m_VendorSearchTable = null;
        BrandCell.ClearAll();
        CategoryCell.ClearAll();
        FavoriteCell.ClearAll();
        SpaceCell.ClearAll();
        StyleCell.ClearAll();
        VendorCell.ClearAll();
    }

    /// <summary>
    /// Adopts a model object built elsewhere together with its catalogue info. The info becomes
    /// both the restore item and the picked item, and the object becomes the loader's target before
    /// the model, collider and gesture are reset.
    /// </summary>
    public virtual void InitFromData(GameObject target, ItemInfo info)
    {
        if (target == null)
        {
            MixDebug.LogError("Init Data Is Empty!");
            return;
        }

        SetItemInfo(info, true);
        SetModel(target);

        ResetModel();
        ResetBoxCollider();
        ResetGesture();

        // Sole For ARKit
        if (MixGoSDKMain.GetOne().IsARKitSupported())
        {
            target.SetActive(false);
        }
        else
        {
            // Without ARKit the model is re-centred again after a short delay, and the tutorial
            // prompts are started.
            DelayResetModel();
            InitAddPanel();
            InitGuidePanel();
        }

        // Flag For Clone!
        if (m_loader != null)
        {
            // Counts how many instances of this image_id are in the scene: a missing id becomes 1
            // and 2 becomes 3. LoadModel treats a count above 0 as "already placed" and only
            // re-aims it.
            Dictionary<string, int> items = m_loader.getLoadedItems();
            if (items.ContainsKey(info.image_id))
            {
                items[info.image_id]++;
            }
            else
            {
                items.Add(info.image_id, 1);
            }
        }

        // Calls the same handler the loader event would call, so the id is registered and the
        // image folder exists.
        OnModelLoaded(new StringParam(info.image_id));
    }

    /// <summary>
    /// Hands the restore model back to the caller. GetModel(true) also makes it the loader's
    /// selected target, and the model is reactivated and the clear flag set before the callback
    /// receives it with its info.
    /// </summary>
    public virtual void UnInitFromData(System.Action<GameObject, ItemInfo> method)
    {
        GameObject target = GetModel(true);
        if (target == null)
        {
            MixDebug.LogError("UnInit Data Is Empty!");
            return;
        }

        target.SetActive(true);
        SetClearExcept();
        method(target, GetItemInfo());
    }

    public override void OnDestory()
    {
        base.OnDestory();
        m_PickGround = null;
    }

    public override Loader.LoaderBase getLoader()
    {
        return m_loader;
    }

    /// <summary>
    /// Passes the stored plane to the caller, which receives null when no plane has been found.
    /// </summary>
    public override void On(System.Action<GameObject> onAction)
    {
        onAction(m_PickGround);
    }

    /// <summary>
    /// Prepares the thumbnail cache folder of the currently selected model whenever the page is
    /// entered with a selection.
    /// </summary>
    public override void TriggerEnterEvent()
    {
        base.TriggerEnterEvent();
        if (m_loader != null
            && m_loader.getSelectTarget() != null)
        {
            mLocalImagePath = Application.persistentDataPath + "/torvatix/singar/" + m_loader.getSelectTargetId().Key + "/res/img/";
            if (!System.IO.Directory.Exists(mLocalImagePath))
            {
                System.IO.Directory.CreateDirectory(mLocalImagePath);
            }
        }
    }

    public override void TriggerBackEvent()
    {
        base.TriggerBackEvent();
        MixGoSDKMain.GetOne().SetInitFlag(true);
    }

    /// <summary>
    /// Records the id in CoreConfig's loaded list and points mLocalImagePath at a per-id folder
    /// under Application.persistentDataPath, creating the folder if needed so LoadImgUrl can write
    /// into it.
    /// </summary>
    public virtual void OnModelLoaded(StringParam param)
    {
        MixDebug.Log("OnModelLoaded:" + param.stringParam);
        CoreConfig.GetOne().AddLoadedModel(param.stringParam);

        // Get Local Image Directory
        mLocalImagePath = Application.persistentDataPath + "/torvatix/singar/" + param.stringParam + "/res/img/";
        if (!System.IO.Directory.Exists(mLocalImagePath))
        {
            System.IO.Directory.CreateDirectory(mLocalImagePath);
        }
    }

    /// <summary>
    /// A null info is ignored. The first info stored for an image_id is kept even when a later call
    /// passes another object with the same id, and isUpdateRestore false changes only the picked
    /// id.
    /// </summary>
    public void SetItemInfo(ItemInfo info, bool isUpdateRestore = true)
    {
        // WARING Logic
        if (info == null)
        {
            return;
        }

        if (!mLoadedItems.ContainsKey(info.image_id))
        {
            mLoadedItems.Add(info.image_id, info);
        }
        if (isUpdateRestore)
        {
            this.m_RestoreItemId = info.image_id;
        }
        this.m_PickedItemId = info.image_id;
    }

    /// <summary>
    /// Returns null when no restore id is set or its metadata was removed, for example by OnDelete.
    /// </summary>
    public ItemInfo GetItemInfo()
    {
        if (string.IsNullOrEmpty(m_RestoreItemId))
        {
            return null;
        }

        if (!mLoadedItems.ContainsKey(m_RestoreItemId))
        {
            return null;
        }

        return mLoadedItems[m_RestoreItemId];
    }

    public void SetModel(GameObject obj)
    {
        if (m_loader != null)
        {
            m_loader.setTarget(obj);
        }
    }

    /// <summary>
    /// With isRestore true and an instance for m_RestoreItemId, that instance becomes the loader's
    /// selected target and is returned. Otherwise the current selection is returned unchanged, and
    /// null comes back when there is no loader.
    /// </summary>
    public GameObject GetModel(bool isRestore = true)
    {
        if (m_loader != null)
        {
            if (!string.IsNullOrEmpty(m_RestoreItemId)
                && isRestore == true
                && m_loader.getTarget(m_RestoreItemId) != null)
            {
                m_loader.setTarget(m_loader.getTarget(m_RestoreItemId));
                return m_loader.getTarget(m_RestoreItemId);
            }
            else
            {
                return m_loader.getSelectTarget();
            }
        }

        return null;
    }

    /// <summary>
    /// Waits 0.5 s, or 0.7 s on iPhone, before ResetModel runs. Invoke finds the method by its name
    /// string, so renaming ResetModel silently stops this call.
    /// </summary>
    public void DelayResetModel()
    {
        float delayTime = 0.5f;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            delayTime += 0.2f;
        }
        this.Invoke("ResetModel", delayTime);
    }

    /// <summary>
    /// Resets the loader's model and then places the selected target with AimToCamera.
    /// </summary>
    public void ResetModel()
    {
        if (m_loader != null)
        {
            m_loader.ResetModel();
            AimToCamera(m_loader.getSelectTarget());
        }
    }

    public void ResetGesture()
    {
        if (m_loader != null)
        {
            m_loader.ResetGesture();
        }
    }

    public void ResetBoxCollider()
    {
        if (m_loader != null)
        {
            m_loader.ResetBoxCollider();
        }
    }

    /// <summary>
    /// ResetClearFlag and SetClearExcept differ only in the flag value they give the loader.
    /// OnResetClick and UnInitFromData use SetClearExcept.
    /// </summary>
    public void ResetClearFlag()
    {
        if (m_loader != null)
        {
            m_loader.setClearFlag(0xff);
        }
    }

    public void SetClearExcept()
    {
        if (m_loader != null)
        {
            m_loader.setClearFlag(0xf0);
        }
    }

    /// <summary>
    /// mBackClickFlag is set first so a plane LOST event raised while leaving stays silent. An open
    /// search overlay is closed instead of leaving the page, and when neither overlay was open the
    /// page is popped, or with only one page left the user must confirm quitting the application.
    /// </summary>
    public override void OnBackClick()
    {
        mBackClickFlag = true;
        Transform searchPanel = getFilterHome_SearchPanel();
        Transform vendorPanel = getFilterVendor_SearchPanel();
        bool hook = false;
        if (searchPanel.gameObject.activeSelf)
        {
            hook = true;
            CancelSearchList();
        }
        if (vendorPanel.gameObject.activeSelf)
        {
            hook = true;
            CancelSearchVendor();
        }

        if (!hook)
        {
            if (MixGoSDKMain.GetOne().getPageCount() <= 1)
            {
                ConfirmDialog.Show(MultiLang.text("xxx/quit"), MultiLang.text("xxx/quit-detail"), delegate ()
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
    }

    /// <summary>
    /// Does nothing without a loader. With a restore item, that instance is re-selected, the loader
    /// cache is cleared with the SetClearExcept flag, and mLoadedItems is trimmed to that single
    /// entry. Without one, every target and all metadata are dropped, and in both cases the help
    /// panel closes.
    /// </summary>
    public void OnResetClick()
    {
        if (m_loader == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(m_RestoreItemId))
        {
            GameObject target = m_loader.getTarget(m_RestoreItemId);
            m_loader.setTarget(target);
            SetClearExcept();
            m_loader.ClearCache(m_loader.getClearFlag());
            if (mLoadedItems.ContainsKey(m_RestoreItemId))
            {
                ItemInfo info = mLoadedItems[m_RestoreItemId];
                mLoadedItems.Clear();
                mLoadedItems.Add(m_RestoreItemId, info);
            }
        }
        else
        {
            m_loader.clearTargets();
            mLoadedItems.Clear();
        }

        if (mHelpPanel != null)
        {
            mHelpPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the models as above and then restarts plane detection, which also resets the panels
    /// through InitUI.
    /// </summary>
    public void OnResetGround()
    {
        OnResetClick();
        StartAR();
    }

    /// <summary>
    /// Installed as the onEndEdit listener of the home search field. The results table is created
    /// once, with no request URL until RefreshSearchList fills one in.
    /// </summary>
    public virtual void OnSearchList(string keywords)
    {
        Transform searchRoot = getFilterHome_SearchPanel();
        Transform closeBtn = getFilterHome_SearchClose();
        Transform searchMask = getFilterHome_SearchMask();
        Transform phPlaceHolder = getFilterHome_SearchFavorite();
        if (searchRoot == null
            || closeBtn == null)
        {
            return;
        }

        if (m_ObjSearchTable == null)
        {
            string strPrefabPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
            GameObject tableObj = (GameObject)GameObject.Instantiate(Resources.Load(strPrefabPath));
            m_ObjSearchTable = tableObj.GetComponent<UITableView>();
            m_ObjSearchTable.m_CellPrefab = mFavoriteCell;
            m_ObjSearchTable.m_DoubleCell = true;
            m_ObjSearchTable.m_ReqUrl = string.Empty;
            m_ObjSearchTable.m_ReqNum = 20;
            m_ObjSearchTable.transform.SetParent(searchRoot.transform, false);
            m_ObjSearchTable.gameObject.SetActive(true);
        }

        // A non-empty keyword shows the result view and close button, hides the favorite shortcut
        // and runs the search. An empty keyword reverses those three.
        if (keywords != string.Empty)
        {
            searchRoot.gameObject.SetActive(true);
            closeBtn.gameObject.SetActive(true);
            phPlaceHolder.gameObject.SetActive(false);
            RefreshSearchList();
        }
        else
        {
            searchRoot.gameObject.SetActive(false);
            closeBtn.gameObject.SetActive(false);
            phPlaceHolder.gameObject.SetActive(true);
        }

        // Hides the mask that Update showed while the field was focused.
        if (searchMask != null)
        {
            searchMask.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the field, restores the non-search layout and destroys the result table, so the next
    /// search creates it again. UnloadUnusedAssets then releases what the destroyed table used.
    /// </summary>
    public virtual void CancelSearchList()
    {
        Transform searchRoot = getFilterHome_SearchPanel();
        Transform closeBtn = getFilterHome_SearchClose();
        Transform phPlaceHolder = getFilterHome_SearchFavorite();
        InputField inputField = getFilterHome_SearchInput();

        inputField.text = string.Empty;
        searchRoot.gameObject.SetActive(false);
        closeBtn.gameObject.SetActive(false);
        phPlaceHolder.gameObject.SetActive(true);
        if (m_ObjSearchTable != null)
        {
            GameObject.Destroy(m_ObjSearchTable.gameObject);
        }
        m_ObjSearchTable = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Vendor version of OnSearchList: the same lazy table and show/hide logic, but with vendor
    /// cells and no favorite shortcut.
    /// </summary>
    public virtual void OnSearchVendor(string keywords)
    {
        Transform searchRoot = getFilterVendor_SearchPanel();
        Transform closeBtn = getFilterVendor_SearchClose();
        Transform searchMask = getFilterVendor_SearchMask();
        if (searchRoot == null
            || closeBtn == null)
        {
            return;
        }

        if (m_VendorSearchTable == null)
        {
            string strPrefabPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
            GameObject tableObj = (GameObject)GameObject.Instantiate(Resources.Load(strPrefabPath));
            m_VendorSearchTable = tableObj.GetComponent<UITableView>();
            m_VendorSearchTable.m_CellPrefab = mVendorCell;
            m_VendorSearchTable.m_DoubleCell = true;
            m_VendorSearchTable.m_ReqNum = 20;
            m_VendorSearchTable.transform.SetParent(searchRoot.transform, false);
            m_VendorSearchTable.gameObject.SetActive(true);
        }

        if (keywords != string.Empty)
        {
            searchRoot.gameObject.SetActive(true);
            closeBtn.gameObject.SetActive(true);
            RefreshSearchVendors();
        }
        else
        {
            searchRoot.gameObject.SetActive(false);
            closeBtn.gameObject.SetActive(false);
        }

        if (searchMask != null)
        {
            searchMask.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Vendor version of CancelSearchList; it is also called from OnBackClick and from the market
    /// close tween.
    /// </summary>
    public virtual void CancelSearchVendor()
    {
        Transform searchRoot = getFilterVendor_SearchPanel();
        Transform closeBtn = getFilterVendor_SearchClose();
        InputField inputField = getFilterVendor_SearchInput();

        inputField.text = string.Empty;
        searchRoot.gameObject.SetActive(false);
        closeBtn.gameObject.SetActive(false);
        if (m_VendorSearchTable != null)
        {
            GameObject.Destroy(m_VendorSearchTable.gameObject);
        }
        m_VendorSearchTable = null;
        Resources.UnloadUnusedAssets();
    }

    public virtual void CancelHelpPanel()
    {
        if (mHelpPanel != null)
        {
            mHelpPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Swaps the scanning UI for the confirm buttons once a plane is found.
    /// </summary>
    public virtual void OnShowConfirmUI()
    {
        Transform detectUI = getDetect_DetectUI();
        Transform confirmUI = getDetect_ConfirmUI();
        if (detectUI != null)
        {
            detectUI.gameObject.SetActive(false);
        }
        if (confirmUI != null)
        {
            confirmUI.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Turns detection back on with SetInitFlag(false) and shows the scanning UI again. It hides
    /// the currently selected model without changing the selection, because GetModel(false) does
    /// not re-select.
    /// </summary>
    public virtual void OnDeleteSurface()
    {
        // 重置AR，继续检测
        MixGoSDKMain.GetOne().SetInitFlag(false);

        Transform detectUI = getDetect_DetectUI();
        Transform confirmUI = getDetect_ConfirmUI();
        if (detectUI != null)
        {
            detectUI.gameObject.SetActive(true);
        }
        if (confirmUI != null)
        {
            confirmUI.gameObject.SetActive(false);
        }

        GameObject target = GetModel(false);
        if (target != null)
        {
            target.SetActive(false);
        }
    }

    /// <summary>
    /// GetModel(true) runs before anything else so the restore instance is the loader's selection
    /// when the loader is mounted on the plane and the target is aimed.
    /// </summary>
    public virtual void OnConfirmSurface()
    {
        // 确认Target对象
        GameObject target = GetModel(true);

        // 设置场景，固定位置
        MixGoSDKMain.GetOne().SetInitFlag(true);
        // Moves the loader onto the plane before the target is activated and aimed, because
        // AimToCamera raycasts against m_PickGround.
        InitARGroundContent();
        Transform detectUI = getDetect_DetectUI();
        Transform confirmUI = getDetect_ConfirmUI();
        if (detectUI != null)
        {
            detectUI.gameObject.SetActive(true);
        }
        if (confirmUI != null)
        {
            confirmUI.gameObject.SetActive(false);
        }
        if (mDetectPanel != null)
        {
            mDetectPanel.SetActive(false);
        }
        if (mMainPanel != null)
        {
            mMainPanel.SetActive(true);
        }
        if (target != null)
        {
            target.SetActive(true);
        }

        // 隐藏提示信息
        Transform notice = getDetect_Notice();
        if (notice != null)
        {
            notice.gameObject.SetActive(false);
        }

        // 对其摄像头
        AimToCamera(target);
        InitAddPanel();
        if (GetModel(true) != null)
        {
            InitGuidePanel();
        }
    }

    /// <summary>
    /// Same steps as OnConfirmSurface but with the plane kept from an earlier detection. It returns
    /// at once when no plane has been stored.
    /// </summary>
    public virtual void OnUseLastSurface()
    {
        if (m_PickGround == null)
        {
            return;
        }

        MixGoSDKMain.GetOne().SetInitFlag(true);
        InitARGroundContent();
        Transform detectUI = getDetect_DetectUI();
        Transform confirmUI = getDetect_ConfirmUI();
        if (detectUI != null)
        {
            detectUI.gameObject.SetActive(true);
        }
        if (confirmUI != null)
        {
            confirmUI.gameObject.SetActive(false);
        }
        if (mDetectPanel != null)
        {
            mDetectPanel.SetActive(false);
        }
        if (mMainPanel != null)
        {
            mMainPanel.SetActive(true);
        }
        GameObject target = GetModel(true);
        if (target != null)
        {
            target.SetActive(true);
        }

        // 对其摄像头
        AimToCamera(target);
        InitAddPanel();
        if (GetModel(true) != null)
        {
            InitGuidePanel();
        }
    }

    public virtual void OnRetryClick()
    {
        if (mHelpPanel != null)
        {
            mHelpPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Captures Camera.main to a file, not to memory. The callback opens a snapshot dialog with the
    /// file path and, when a texture came back, shows it in the dialog's first RawImage.
    /// </summary>
    public virtual void OnSnapClick()
    {
        OpCaptureImage snap = MixGoSDKMain.GetOne().MainCapture;
        if (snap == null)
        {
            return;
        }

        snap.storeToMemory = false;
        snap.captureCamera = Camera.main;
        snap.startCapture((path, tex) =>
        {
            SnapDialog dialog = (SnapDialog)MixGoSDKMain.GetOne().NewPage(MixGoSDKMain.GetOne().SnapViewDialog);
            dialog.mCapturePath = path;
            MixGoSDKMain.GetOne().PushDialogPage(dialog);

            RawImage img = dialog.gameObject.GetComponentInChildren<RawImage>();
            if (img != null
                && tex != null)
            {
                img.texture = tex;
            }
        });
    }

    /// <summary>
    /// Slides the filter panel up from below the screen to y = -100. Clearing OnFinish first stops
    /// a listener left by OnCloseMarket, which deactivates the panel, from firing at the end of
    /// this tween.
    /// </summary>
    public virtual void OnOpenMarket()
    {
        if (mFilterPanel != null)
        {
            mFilterPanel.SetActive(true);
            BetweenPosition between = mFilterPanel.GetComponentInChildren<BetweenPosition>();
            between.From = new Vector3(0, -Screen.height);
            between.To = new Vector3(0, -100);
            between.OnFinish.RemoveAllListeners();
            between.PlayForward();
            if (m_HomeTable == null)
            {
                Transform content = getFilterHome_ContentView();
                if (content == null)
                {
                    return;
                }

                string strPrefabPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
                GameObject tableObj = (GameObject)GameObject.Instantiate(Resources.Load(strPrefabPath));
                m_HomeTable = tableObj.GetComponent<UITableView>();
                m_HomeTable.m_CellPrefab = mFavoriteCell;
                m_HomeTable.transform.SetParent(content, false);
                m_HomeTable.transform.SetSiblingIndex(1);
                m_HomeTable.gameObject.SetActive(true);
                // The list is refreshed 0.5 s after the table is created, through Invoke by method
                // name.
                this.Invoke("RefreshHomeList", 0.5f);
            }
        }

        Transform searchPh = getFilterHome_SearchPlaceHolder();
        Transform cateHeadTitle = getFilterHome_CategoryHeadTitle();
        Transform spaceHeadTitle = getFilterHome_SpaceHeadTitle();
        Transform styleHeadTitle = getFilterHome_StyleHeadTitle();
        Transform vendorHeadTitle = getFilterHome_VendorHeadTitle();

        Transform cateHead = getFilterHome_CategoryHead();
        Transform spaceHead = getFilterHome_SpaceHead();
        Transform styleHead = getFilterHome_StyleHead();
        Transform vendorHead = getFilterHome_VendorHead();
        if (searchPh != null)
        {
            searchPh.GetComponent<Text>().text = MultiLang.text("default/search");
        }
        if (cateHeadTitle != null)
        {
            cateHeadTitle.GetComponent<Text>().text = MultiLang.text("default/category");
        }
        if (spaceHeadTitle != null)
        {
            spaceHeadTitle.GetComponent<Text>().text = MultiLang.text("default/space");
        }
        if (styleHeadTitle != null)
        {
            styleHeadTitle.GetComponent<Text>().text = MultiLang.text("default/style");
        }
        if (vendorHeadTitle != null)
        {
            vendorHeadTitle.GetComponent<Text>().text = MultiLang.text("default/brand");
        }
        // Headers are reset to the default title only for filters still at "all"; a chosen filter
        // keeps the label its close handler wrote.
        if (m_SelectCate == "all"
            && cateHead != null)
        {
            cateHead.GetComponent<Text>().text = MultiLang.text("default/title");
        }
        if (m_SelectSpace == "all"
            && spaceHead != null)
        {
            spaceHead.GetComponent<Text>().text = MultiLang.text("default/title");
        }
        if (m_SelectStyle == "all"
            && styleHead != null)
        {
            styleHead.GetComponent<Text>().text = MultiLang.text("default/title");
        }
        if (m_SelectVendor == "all"
            && vendorHead != null)
        {
            vendorHead.GetComponent<Text>().text = MultiLang.text("default/title");
        }
    }

    /// <summary>
    /// Maps the sun's intensity onto the 0 to 1 slider: intensity 1.5 gives 1.5 / 3.0 = 0.5.
    /// </summary>
    public virtual void SetLightSeekSlider()
    {
        GameObject globalSunlight = MixGoSDKMain.GetOne().GlobalSunlight;
        if (globalSunlight != null)
        {
            Light lightComponent = globalSunlight.GetComponent<Light>();
            Slider slider = getMain_LightSlider();
            if (lightComponent != null
                && slider != null)
            {
                slider.value = (lightComponent.intensity / m_MaxLightIntensity);
            }
        }
    }

    /// <summary>
    /// With isDefault false the slider drives the intensity, so 0.5 gives 1.5. With isDefault true
    /// the intensity is set to 0.6 whatever the slider shows.
    /// </summary>
    public virtual void OnLightSeekSlider(bool isDefault = false)
    {
        GameObject globalSunlight = MixGoSDKMain.GetOne().GlobalSunlight;
        if (globalSunlight != null)
        {
            Light lightComponent = globalSunlight.GetComponent<Light>();
            Slider slider = getMain_LightSlider();
            if (lightComponent != null
                && slider != null
                && isDefault == false)
            {
                lightComponent.intensity = (slider.value * m_MaxLightIntensity);
            }
            else if (lightComponent != null
                && slider != null
                && isDefault == true)
            {
                lightComponent.intensity = m_DefaultLightIntensity;
            }
        }
    }

    /// <summary>
    /// Raises the selected model above m_InitObjectHeight by slider * 5 world units and labels the
    /// value in centimetres. The label lookup runs before the null check, so the height slider must
    /// exist.
    /// </summary>
    public virtual void OnGroundSeekSlider()
    {
        if (m_loader != null)
        {
            GameObject target = m_loader.getSelectTarget();
            Slider slider = getMain_HeightSlider();
            Transform tvTransform = slider.transform.Find("Handle Slide Area/Handle/HValue");
            Text tvComponent = tvTransform.GetComponent<Text>();
            if (target != null
                && slider != null)
            {
                // The value is rounded to two decimals before scaling: a slider at 0.25 gives 0.25
                // * 5 * 100, shown as "125CM", and sets local y to m_InitObjectHeight + 1.25.
                tvComponent.text = float.Parse(slider.value.ToString("F2")) * m_MaxGroundHeight * 100 + "CM";
                Vector3 pos = target.transform.localPosition;
                target.transform.localPosition = new Vector3(pos.x, m_InitObjectHeight + m_MaxGroundHeight * slider.value, pos.z);
            }
        }
    }

    /// <summary>
    /// Inverse of OnGroundSeekSlider: a model 2 units above m_InitObjectHeight gives 2 / 5 = 0.4
    /// and "200CM". Heights below the baseline count as 0, and Unity's Slider clamps values above
    /// its range.
    /// </summary>
    public virtual void SetGroundSeekSlider()
    {
        if (m_loader != null)
        {
            GameObject target = m_loader.getSelectTarget();
            Slider slider = getMain_HeightSlider();
            Transform tvTransform = slider.transform.Find("Handle Slide Area/Handle/HValue");
            Text tvComponent = tvTransform.GetComponent<Text>();
            if (target != null
                && slider != null)
            {
                float height = target.transform.localPosition.y - m_InitObjectHeight;
                if (height < 0)
                {
                    height = 0.0f;
                }
                slider.value = height / m_MaxGroundHeight;
                tvComponent.text = float.Parse(slider.value.ToString("F2")) * m_MaxGroundHeight * 100 + "CM";
            }
        }
    }

    /// <summary>
    /// Slides the filter panel down off screen. Only after the tween finishes is the panel
    /// deactivated and both searches cancelled, so their tables are destroyed while the panel is
    /// hidden.
    /// </summary>
    public virtual void OnCloseMarket()
    {
        if (mFilterPanel != null)
        {
            BetweenPosition between = mFilterPanel.GetComponentInChildren<BetweenPosition>();
            between.From = new Vector3(0, 0);
            between.To = new Vector3(0, -Screen.height);
            between.PlayForward();
            between.OnFinish.RemoveAllListeners();
            between.OnFinish.AddListener(() =>
            {
                mFilterPanel.SetActive(false);
                CancelSearchList();
                CancelSearchVendor();
                Resources.UnloadUnusedAssets();
            });
        }

        // Leaving the market resumes the tutorial when a restore model is present.
        if (GetModel(true) != null)
        {
            InitGuidePanel();
        }
    }

    /// <summary>
    /// Slides the category panel in from below. Its table is created on first open with 20-unit row
    /// spacing, inserted at sibling index 1 of the content view, and filled 0.5 s later through
    /// Invoke by name.
    /// </summary>
    public virtual void OnOpenCategoryPanel()
    {
        Transform categoryPanel = getFilter_CategoryPanel();
        if (categoryPanel != null)
        {
            categoryPanel.gameObject.SetActive(true);
            BetweenPosition between = categoryPanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, -Screen.height);
            between.To = new Vector3(0, 0);
            between.OnFinish.RemoveAllListeners();
            between.PlayForward();
            if (m_CategoryTable == null)
            {
                Transform content = getFilterCategory_ContentView();
                if (content == null)
                {
                    return;
                }

                string strPrefabPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
                GameObject tableObj = (GameObject)GameObject.Instantiate(Resources.Load(strPrefabPath));
                m_CategoryTable = tableObj.GetComponent<UITableView>();
                m_CategoryTable.GetComponentInChildren<VerticalLayoutGroup>().spacing = 20;
                m_CategoryTable.m_CellPrefab = mCategoryCell;
                m_CategoryTable.transform.SetParent(content, false);
                m_CategoryTable.transform.SetSiblingIndex(1);
                m_CategoryTable.gameObject.SetActive(true);
                this.Invoke("RefreshCategoryList", 0.5f);
            }
            Transform title = getFilterCategory_Title();
            Transform reset = getFilterCategory_Reset();
            if (title != null)
            {
                title.GetComponent<Text>().text = MultiLang.text("filter/category");
            }
            if (reset != null)
            {
                reset.GetComponent<Text>().text = MultiLang.text("filter/reset");
            }
        }
    }

    /// <summary>
    /// Same flow as OnOpenCategoryPanel, for the space filter and its table.
    /// </summary>
    public virtual void OnOpenSpacePanel()
    {
        Transform spacePanel = getFilter_SpacePanel();
        if (spacePanel != null)
        {
            spacePanel.gameObject.SetActive(true);
            BetweenPosition between = spacePanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, -Screen.height);
            between.To = new Vector3(0, 0);
            between.OnFinish.RemoveAllListeners();
            between.PlayForward();
            if (m_SpaceTable == null)
            {
                Transform content = getFilterSpace_ContentView();
                if (content == null)
                {
                    return;
                }

                string strPrefabPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
                GameObject tableObj = (GameObject)GameObject.Instantiate(Resources.Load(strPrefabPath));
                m_SpaceTable = tableObj.GetComponent<UITableView>();
                m_SpaceTable.GetComponentInChildren<VerticalLayoutGroup>().spacing = 20;
                m_SpaceTable.m_CellPrefab = mSpaceCell;
                m_SpaceTable.transform.SetParent(content, false);
                m_SpaceTable.transform.SetSiblingIndex(1);
                m_SpaceTable.gameObject.SetActive(true);
                this.Invoke("RefreshSpaceList", 0.5f);
            }
            Transform title = getFilterSpace_Title();
            Transform reset = getFilterSpace_Reset();
            if (title != null)
            {
                title.GetComponent<Text>().text = MultiLang.text("filter/space");
            }
            if (reset != null)
            {
                reset.GetComponent<Text>().text = MultiLang.text("filter/reset");
            }
        }
    }
    
    /// <summary>
    /// Same flow as OnOpenCategoryPanel, for the style filter and its table.
    /// </summary>
    public virtual void OnOpenStylePanel()
    {
        Transform stylePanel = getFilter_StylePanel();
        if (stylePanel != null)
        {
            stylePanel.gameObject.SetActive(true);
            BetweenPosition between = stylePanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, -Screen.height);
            between.To = new Vector3(0, 0);
            between.OnFinish.RemoveAllListeners();
            between.PlayForward();
            if (m_StyleTable == null)
            {
                Transform content = getFilterStyle_ContentView();
                if (content == null)
                {
                    return;
                }

                string strPrefabPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
                GameObject tableObj = (GameObject)GameObject.Instantiate(Resources.Load(strPrefabPath));
                m_StyleTable = tableObj.GetComponent<UITableView>();
                m_StyleTable.GetComponentInChildren<VerticalLayoutGroup>().spacing = 20;
                m_StyleTable.m_CellPrefab = mStyleCell;
                m_StyleTable.transform.SetParent(content, false);
                m_StyleTable.transform.SetSiblingIndex(1);
                m_StyleTable.gameObject.SetActive(true);
                this.Invoke("RefreshStyleList", 0.5f);
            }
            Transform title = getFilterStyle_Title();
            Transform reset = getFilterStyle_Reset();
            if (title != null)
            {
                title.GetComponent<Text>().text = MultiLang.text("filter/style");
            }
            if (reset != null)
            {
                reset.GetComponent<Text>().text = MultiLang.text("filter/reset");
            }
        }
    }

    /// <summary>
    /// Same flow for vendors, except that the table keeps its default spacing and only the reset
    /// label is localised.
    /// </summary>
    public virtual void OnOpenVendorPanel()
    {
        Transform vendorPanel = getFilter_VendorPanel();
        if (vendorPanel != null)
        {
            vendorPanel.gameObject.SetActive(true);
            BetweenPosition between = vendorPanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, -Screen.height);
            between.To = new Vector3(0, 0);
            between.OnFinish.RemoveAllListeners();
            between.PlayForward();
            if (m_VendorTable == null)
            {
                Transform content = getFilterVendor_ContentView();
                if (content == null)
                {
                    return;
                }

                string strPrefabPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
                GameObject tableObj = (GameObject)GameObject.Instantiate(Resources.Load(strPrefabPath));
                m_VendorTable = tableObj.GetComponent<UITableView>();
                m_VendorTable.m_CellPrefab = mVendorCell;
                m_VendorTable.transform.SetParent(content, false);
                m_VendorTable.transform.SetSiblingIndex(1);
                m_VendorTable.gameObject.SetActive(true);
                this.Invoke("RefreshVendorList", 0.5f);
            }
            Transform reset = getFilterVendor_Reset();
            if (reset != null)
            {
                reset.GetComponent<Text>().text = MultiLang.text("filter/reset");
            }
        }
    }

    /// <summary>
    /// Brand list for the vendor in m_SelectVendor. The title shows m_CurrentVendorName and is set
    /// only when the table is created, which happens on each open because the close tween destroys
    /// the table.
    /// </summary>
    public virtual void OnOpenBrandPanel()
    {
        Transform brandPanel = getFilter_BrandPanel();
        if (brandPanel != null)
        {
            brandPanel.gameObject.SetActive(true);
            BetweenPosition between = brandPanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, -Screen.height);
            between.To = new Vector3(0, 0);
            between.OnFinish.RemoveAllListeners();
            between.PlayForward();
            if (m_BrandTable == null)
            {
                Transform title = getFilterBrand_Title();
                Transform content = getFilterBrand_ContentView();
                if (content == null)
                {
                    return;
                }

                if (title != null)
                {
                    title.GetComponent<Text>().text = m_CurrentVendorName;
                }
                string strPrefabPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
                GameObject tableObj = (GameObject)GameObject.Instantiate(Resources.Load(strPrefabPath));
                m_BrandTable = tableObj.GetComponent<UITableView>();
                m_BrandTable.m_CellPrefab = mBrandCell;
                m_BrandTable.transform.SetParent(content, false);
                m_BrandTable.transform.SetSiblingIndex(1);
                m_BrandTable.gameObject.SetActive(true);
                this.Invoke("RefreshBrandList", 0.5f);
            }
        }
    }

    /// <summary>
    /// A signed-in user gets the favorites panel and its table. With an empty UserId, two pages are
    /// popped and the user is logged out instead.
    /// </summary>
    public virtual void OnOpenFavoritePanel()
    {
        CoreConfig cfg = CoreConfig.GetOne();
        if (cfg.V.UserId != string.Empty)
        {
            Transform favoritePanel = getFilter_FavoritePanel();
            if (favoritePanel != null)
            {
                favoritePanel.gameObject.SetActive(true);
                BetweenPosition between = favoritePanel.GetComponent<BetweenPosition>();
                between.From = new Vector3(0, -Screen.height);
                between.To = new Vector3(0, 0);
                between.OnFinish.RemoveAllListeners();
                between.PlayForward();
                if (m_FavoriteTable == null)
                {
                    Transform content = getFilterFav_ContentView();
                    if (content == null)
                    {
                        return;
                    }

                    string strPrefabPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
                    GameObject tableObj = (GameObject)GameObject.Instantiate(Resources.Load(strPrefabPath));
                    m_FavoriteTable = tableObj.GetComponent<UITableView>();
                    m_FavoriteTable.m_CellPrefab = mFavoriteCell;
                    m_FavoriteTable.transform.SetParent(content, false);
                    m_FavoriteTable.transform.SetSiblingIndex(1);
                    m_FavoriteTable.gameObject.SetActive(true);
                    this.Invoke("RefreshFavoriteList", 0.5f);
                }
            }
        }
        else
        {
            MixUIManager.GetOne().PopPage();
            MixUIManager.GetOne().PopPage();
            MixGoSDKMain.GetOne().Logout();
        }

        // These lookups run after either branch, so the favorites panel must exist even when the
        // user was logged out above.
        Transform head = getFilter_FavoritePanel().Find("Head/Title");
        Transform reset = getFilter_FavoritePanel().Find("Head/Reset");
        if (head != null)
        {
            head.GetComponent<Text>().text = MultiLang.text("me/favorites");
        }
        if (reset != null)
        {
            reset.GetComponent<Text>().text = MultiLang.text("filter/clear");
        }
    }

    /// <summary>
    /// Slides the panel away and destroys its table when the tween ends. Meanwhile the home header
    /// shows the chosen category through its "category/" key, or the default title for "all", and
    /// the home list is reloaded with the new filter.
    /// </summary>
    public virtual void OnCloseCategoryPanel()
    {
        Transform categoryPanel = getFilter_CategoryPanel();
        if (categoryPanel != null)
        {
            BetweenPosition between = categoryPanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, 0);
            between.To = new Vector3(0, -Screen.height);
            between.PlayForward();
            between.OnFinish.RemoveAllListeners();
            between.OnFinish.AddListener(() =>
            {
                categoryPanel.gameObject.SetActive(false);
                if (m_CategoryTable != null)
                {
                    GameObject.Destroy(m_CategoryTable.gameObject);
                }
                m_CategoryTable = null;
                Resources.UnloadUnusedAssets();
            });
        }

        if (string.IsNullOrEmpty(m_SelectCate))
        {
            m_SelectCate = "all";
        }
        Transform cateHead = getFilterHome_CategoryHead();
        Transform cateHeadTitle = getFilterHome_CategoryHeadTitle();
        string cateName = m_SelectCate;
        if (cateName.Equals("all"))
        {
            cateName = MultiLang.text("default/title");
            if (cateHead != null)
            {
                cateHead.GetComponent<Text>().text = cateName;
            }
        }
        else
        {
            if (cateHead != null)
            {
                cateHead.GetComponent<Text>().text = MultiLang.text("category/" + cateName);
            }
        }
        if (cateHeadTitle != null)
        {
            cateHeadTitle.GetComponent<Text>().text = MultiLang.text("default/category");
        }

        RefreshHomeList();
    }

    /// <summary>
    /// Space version of OnCloseCategoryPanel, with header text from "space/" keys.
    /// </summary>
    public virtual void OnCloseSpacePanel()
    {
        Transform spacePanel = getFilter_SpacePanel();
        if (spacePanel != null)
        {
            BetweenPosition between = spacePanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, 0);
            between.To = new Vector3(0, -Screen.height);
            between.PlayForward();
            between.OnFinish.RemoveAllListeners();
            between.OnFinish.AddListener(() =>
            {
                spacePanel.gameObject.SetActive(false);
                if (m_SpaceTable != null)
                {
                    GameObject.Destroy(m_SpaceTable.gameObject);
                }
                m_SpaceTable = null;
                Resources.UnloadUnusedAssets();
            });
        }

        if (string.IsNullOrEmpty(m_SelectSpace))
        {
            m_SelectSpace = "all";
        }
        Transform spaceHead = getFilterHome_SpaceHead();
        Transform spaceHeadTitle = getFilterHome_SpaceHeadTitle();
        string spaceName = m_SelectSpace;
        if (spaceName.Equals("all"))
        {
            spaceName = MultiLang.text("default/title");
            if (spaceHead != null)
            {
                spaceHead.GetComponent<Text>().text = spaceName;
            }
        }
        else
        {
            if (spaceHead != null)
            {
                spaceHead.GetComponent<Text>().text = MultiLang.text("space/" + spaceName);
            }
        }
        if (spaceHeadTitle != null)
        {
            spaceHeadTitle.GetComponent<Text>().text = MultiLang.text("default/space");
        }

        RefreshHomeList();
    }

    /// <summary>
    /// Style version of OnCloseCategoryPanel, with header text from "style/" keys.
    /// </summary>
    public virtual void OnCloseStylePanel()
    {
        Transform stylePanel = getFilter_StylePanel();
        if (stylePanel != null)
        {
            BetweenPosition between = stylePanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, 0);
            between.To = new Vector3(0, -Screen.height);
            between.PlayForward();
            between.OnFinish.RemoveAllListeners();
            between.OnFinish.AddListener(() =>
            {
                stylePanel.gameObject.SetActive(false);
                if (m_StyleTable != null)
                {
                    GameObject.Destroy(m_StyleTable.gameObject);
                }
                m_StyleTable = null;
                Resources.UnloadUnusedAssets();
            });
        }

        if (string.IsNullOrEmpty(m_SelectStyle))
        {
            m_SelectStyle = "all";
        }
        Transform styleHead = getFilterHome_StyleHead();
        Transform styleHeadTitle = getFilterHome_StyleHeadTitle();
        string styleName = m_SelectStyle;
        if (styleName.Equals("all"))
        {
            styleName = MultiLang.text("default/title");
            if (styleHead != null)
            {
                styleHead.GetComponent<Text>().text = styleName;
            }
        }
        else
        {
            if (styleHead != null)
            {
                styleHead.GetComponent<Text>().text = MultiLang.text("style/" + styleName);
            }
        }
        if (styleHeadTitle != null)
        {
            styleHeadTitle.GetComponent<Text>().text = MultiLang.text("default/style");
        }

        RefreshHomeList();
    }

    /// <summary>
    /// The header shows m_CurrentVendorName as plain text, not as a localisation key. The vendor
    /// filter itself is not changed here, because OnVendorCellClick has already set it.
    /// </summary>
    public virtual void OnCloseVendorPanel()
    {
        Transform vendorPanel = getFilter_VendorPanel();
        if (vendorPanel != null)
        {
            BetweenPosition between = vendorPanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, 0);
            between.To = new Vector3(0, -Screen.height);
            between.PlayForward();
            between.OnFinish.RemoveAllListeners();
            between.OnFinish.AddListener(() =>
            {
                vendorPanel.gameObject.SetActive(false);
                if (m_VendorTable != null)
                {
                    GameObject.Destroy(m_VendorTable.gameObject);
                }
                m_VendorTable = null;
                Resources.UnloadUnusedAssets();
            });
        }

        if (string.IsNullOrEmpty(m_CurrentVendorName))
        {
            m_CurrentVendorName = "all";
        }
        Transform vendorHead = getFilterHome_VendorHead();
        Transform vendorHeadTitle = getFilterHome_VendorHeadTitle();
        string vendorName = m_CurrentVendorName;
        if (vendorName.Equals("all"))
        {
            vendorName = MultiLang.text("default/title");
        }
        if (vendorHead != null)
        {
            vendorHead.GetComponent<Text>().text = vendorName;
        }
        // Reads the header without a null check, so the vendor header must exist.
        Debug.Log(vendorHead.GetComponent<Text>().text);
        if (vendorHeadTitle != null)
        {
            vendorHeadTitle.GetComponent<Text>().text = MultiLang.text("default/brand");
        }

        RefreshHomeList();
    }

    /// <summary>
    /// Writes the brand name into the vendor header. When reached through OnBrandCellClick,
    /// OnCloseVendorPanel runs next and rewrites the same header with m_CurrentVendorName.
    /// </summary>
    public virtual void OnCloseBrandPanel()
    {
        Transform brandPanel = getFilter_BrandPanel();
        if (brandPanel != null)
        {
            BetweenPosition between = brandPanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, 0);
            between.To = new Vector3(0, -Screen.height);
            between.PlayForward();
            between.OnFinish.RemoveAllListeners();
            between.OnFinish.AddListener(() =>
            {
                brandPanel.gameObject.SetActive(false);
                if (m_BrandTable != null)
                {
                    GameObject.Destroy(m_BrandTable.gameObject);
                }
                m_BrandTable = null;
                Resources.UnloadUnusedAssets();
            });
        }

        if (string.IsNullOrEmpty(m_SelectBrand))
        {
            m_SelectBrand = "all";
        }
        Transform vendorHead = getFilterHome_VendorHead();
        string brandName = m_SelectBrand;
        if (brandName.Equals("all"))
        {
            brandName = MultiLang.text("default/title");
        }
        if (vendorHead != null)
        {
            vendorHead.GetComponent<Text>().text = brandName;
        }

        RefreshHomeList();
    }

    /// <summary>
    /// Closes the favorites panel and reloads the home list; no filter changes here.
    /// </summary>
    public virtual void OnCloseFavoritePanel()
    {
        Transform favoritePanel = getFilter_FavoritePanel();
        if (favoritePanel != null)
        {
            BetweenPosition between = favoritePanel.GetComponent<BetweenPosition>();
            between.From = new Vector3(0, 0);
            between.To = new Vector3(0, -Screen.height);
            between.PlayForward();
            between.OnFinish.RemoveAllListeners();
            between.OnFinish.AddListener(() =>
            {
                favoritePanel.gameObject.SetActive(false);
                if (m_FavoriteTable != null)
                {
                    GameObject.Destroy(m_FavoriteTable.gameObject);
                }
                m_FavoriteTable = null;
                Resources.UnloadUnusedAssets();
            });
        }

        RefreshHomeList();
    }

    /// <summary>
    /// Each reset returns its filter to "all", clears the static highlighted cell and then runs the
    /// close handler, which updates the header and reloads the home list.
    /// </summary>
    public virtual void ResetCategoryFilter()
    {
        m_SelectCate = "all";
        CategoryCell.ClearSelectItem();
        OnCloseCategoryPanel();
    }

    public virtual void ResetSpaceFilter()
    {
        m_SelectSpace = "all";
        SpaceCell.ClearSelectItem();
        OnCloseSpacePanel();
    }

    public virtual void ResetStyleFilter()
    {
        m_SelectStyle = "all";
        StyleCell.ClearSelectItem();
        OnCloseStylePanel();
    }

    /// <summary>
    /// Vendor reset clears the vendor, brand and display name together, because a brand only has
    /// meaning inside its vendor.
    /// </summary>
    public virtual void ResetVendorFilter()
    {
        m_SelectBrand = "all";
        m_SelectVendor = "all";
        m_CurrentVendorName = "all";
        VendorCell.ClearSelectItem();
        BrandCell.ClearSelectItem();
        OnCloseVendorPanel();
    }

    /// <summary>
    /// After confirmation, a signed-in user sends a favorite request for an ItemInfo with id "-1"
    /// and a false flag. A reply with status 0 reloads the favorites list, and without a user
    /// nothing is sent.
    /// </summary>
    public virtual void ResetFavorites()
    {
        ConfirmDialog.Show(MultiLang.text("warning/sure"), MultiLang.text("warning/clear-obj"), delegate()
        {
            CoreConfig cfg = CoreConfig.GetOne();
            if (cfg.V.UserId != string.Empty)
            {
                ItemInfo info = new ItemInfo();
                info.id = "-1";
                cfg.RequsetFavoriteOp(info, false, (model) =>
                {
                    if (model.status == 0)
                    {
                        RefreshFavoriteList();
                    }
                });
            }
        });
    }

    /// <summary>
    /// Opens the select panel for the loader's current selection. It either shows the scene-switch
    /// list (no parts, some scenes) or rebuilds the part toggles and the material thumbnails of the
    /// default part.
    /// </summary>
    public virtual void OnOpenSelect()
    {
        // Tutorial step 3 asks the user to tap a model; reaching this point completes it, sets
        // step 4 and shows the copy prompt.
        int step = CoreConfig.GetOne().GetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG);
        if (step == 3)
        {
            transform.Find("Portrait/UIPanel/GuidePanel/ClickBackground").gameObject.SetActive(false);
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG, 4);
            onCopyPanel();
        }

        if (mSelectPanel != null)
        {
            mSelectPanel.SetActive(true);
            // The panel slides up from y = -500 to 0.
            BetweenPosition between = mSelectPanel.GetComponentInChildren<BetweenPosition>();
            between.OnFinish.RemoveAllListeners();
            between.From = new Vector3(0, -500);
            between.To = new Vector3(0, 0);
            between.PlayForward();

            if (m_loader == null)
            {
                return;
            }
            string varid = m_loader.getSelectTargetId().Key;
            // The selected target's id pair Key doubles as the config and scene-count key.
            m_SwitchObjCount = m_loader.getAllSceneCnt(varid);

            ConfigData cfgData = m_loader.getConfigData(varid);
            if (cfgData == null)
            {
                return;
            }
            m_LoadData = cfgData.resourse.materials;
            Transform switchPanel = getSelect_SwitchPanel();
            Transform modelPanel = getSelect_ModelPanel();

            // Favorite
            if (getSelect_FavoriteBtn() != null)
            {
                CheckButton ckBtn = getSelect_FavoriteBtn().GetComponentInChildren<CheckButton>();
                string id = m_PickedItemId;
                // Clone names carry a suffix after "_", so the metadata key is the text before the
                // first underscore: "abc_2" gives "abc".
                if (!string.IsNullOrEmpty(m_PickedItemId)
                    && m_PickedItemId.Contains("_"))
                {
                    id = m_PickedItemId.Split(new char[] { '_' })[0];
                }
                if (ckBtn != null
                    && !string.IsNullOrEmpty(id)
                    && mLoadedItems.ContainsKey(id))
                {
                    ckBtn.CheckedOn = CoreConfig.GetOne().IsFavoritedItem(mLoadedItems[id].id);
                }
            }

            // No material parts and at least one scene means scene switching: the switch panel is
            // shown and the method returns. With no scenes either, the tips panel is shown and the
            // parts path below still runs.
            if (m_LoadData == null
                || m_LoadData.parts.Count <= 0)
            {
                if (m_SwitchObjCount > 0)
                {
                    if (switchPanel != null)
                    {
                        switchPanel.gameObject.SetActive(true);
                    }
                    if (modelPanel != null)
                    {
                        modelPanel.gameObject.SetActive(false);
                    }
                    return;
                }
                else
                {
                    Transform tipsPanel = transform.Find("Portrait/UIPanel/SelectPanel/FunPanel/Tips");
                    if (tipsPanel != null)
                    {
                        tipsPanel.gameObject.SetActive(true);
                    }
                }
            }
            if (switchPanel != null)
            {
                switchPanel.gameObject.SetActive(false);
            }
            if (modelPanel != null)
            {
                modelPanel.gameObject.SetActive(true);
            }

            // Old toggles are removed before new ones are added. The null check below stops the
            // loop when the config has no material data.
            RefreshPartsPanel();
            if (m_LoadData == null)
            {
                return;
            }
            for (int i = 0; i < m_LoadData.parts.Count; i++)
            {
                // idx copies i for the listener below; a C# for loop shares one i, so capturing it
                // would give every toggle the final count.
                int idx = i;
                MaterialData.PartData partdata = m_LoadData.parts[i];
                Debug.Log(m_LoadData.parts[i].name);
                GameObject obj = Instantiate<GameObject>(m_PartObj);
                obj.transform.parent = mPartPanel.transform;
                obj.transform.localScale = new Vector3(1, 1, 1);
                obj.GetComponent<Toggle>().group = mPartPanel.GetComponent<ToggleGroup>();

                obj.GetComponentInChildren<Text>().text = m_LoadData.parts[i].title;
                Debug.Log(m_LoadData.parts[i].title);
                obj.SetActive(true);
                // The listener fires on both on and off changes, so a group switch calls
                // OnPartsClick for the toggle turning off and for the one turning on.
                obj.GetComponent<Toggle>().onValueChanged.AddListener((bool value) =>
                {
                    OnPartsClick(idx);
                });

                // Records a part index for the picked item only the first time; OnPartsClick
                // overwrites it later.
                if (!mDefaultMatIdx.ContainsKey(m_PickedItemId))
                {
                    mDefaultMatIdx.Add(m_PickedItemId, idx);
                }
                if (mDefaultIdx == idx)
                {
                    obj.GetComponent<Toggle>().isOn = true;
                    RefreshMaterialPanel(partdata);
                }
            }
        }
    }

    /// <summary>
    /// Slides the select panel down to y = -500 and deactivates it when the tween finishes.
    /// </summary>
    public virtual void OnCloseSelect()
    {
        if (mSelectPanel != null)
        {
            BetweenPosition between = mSelectPanel.GetComponentInChildren<BetweenPosition>();
            between.OnFinish.RemoveAllListeners();
            between.From = new Vector3(0, 0);
            between.To = new Vector3(0, -500);
            between.OnFinish.AddListener(() =>
            {
                mSelectPanel.SetActive(false);
            });
            between.PlayForward();
        }
    }

    /// <summary>
    /// Opens the item's detail web page. The id before the first "_" selects the metadata, and
    /// without a picked id or metadata nothing happens.
    /// </summary>
    public virtual void OnInfo()
    {
        MixGoSDKMain main = MixGoSDKMain.GetOne();
        if (main == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(m_PickedItemId))
        {
            return;
        }
        string id = m_PickedItemId;
        if (m_PickedItemId.Contains("_"))
        {
            id = m_PickedItemId.Split(new char[] { '_' })[0];
        }
        if (!mLoadedItems.ContainsKey(id))
        {
            return;
        }

        ItemInfo info = mLoadedItems[id];
        WebViewPage page = (WebViewPage)main.NewPage(PageTag.WebPage);
        page.m_Title = info.title;
        page.m_Site = CoreConfig.HomeUrl + "/app/detail?id=" + info.id + CoreConfig.GetOne().ApiCommonParams();
        main.PushDialogPage(page);
    }

    /// <summary>
    /// The marker is detached before the model is cloned and attached to the clone afterwards. The
    /// clone is placed with AimToCamera and the select panel closes.
    /// </summary>
    public virtual void OnCopy()
    {
        if (m_loader == null || string.IsNullOrEmpty(m_PickedItemId))
        {
            return;
        }

        ReturnSucker();

        string id = m_PickedItemId;
        if (m_PickedItemId.Contains("_"))
        {
            id = m_PickedItemId.Split(new char[] { '_' })[0];
        }
        GameObject target = m_loader.cloneTarget(id);
        if (target != null)
        {
            FetechSucker(target.transform);
        }
        AimToCamera(target);

        OnCloseSelect();
    }

    /// <summary>
    /// Re-centres the currently selected model without switching to the restore instance.
    /// </summary>
    public virtual void On3DView()
    {
        GameObject target = GetModel(false);
        if (target != null)
        {
            AimToCamera(target);
        }
    }

    /// <summary>
    /// Requests the opposite of the button's current check state for the picked item. An
    /// Unauthorized reply logs the user out, and a missing user pops two pages and logs out.
    /// </summary>
    public virtual void OnFavorite()
    {
        CoreConfig cfg = CoreConfig.GetOne();
        if (cfg.V.UserId != string.Empty)
        {
            CheckButton ckBtn = getSelect_FavoriteBtn().GetComponent<CheckButton>();
            string id = m_PickedItemId;
            if (m_PickedItemId.Contains("_"))
            {
                id = m_PickedItemId.Split(new char[] { '_' })[0];
            }
            if (!mLoadedItems.ContainsKey(id))
            {
                return;
            }

            cfg.RequsetFavoriteOp(mLoadedItems[id], !ckBtn.CheckedOn, (model) =>
            {
                if (model.errcode == (int)MixGoError.Unauthorized)
                {
                    MixGoSDKMain.GetOne().Logout();
                }
            });
        }
        else
        {
            MixUIManager.GetOne().PopPage();
            MixUIManager.GetOne().PopPage();
            MixGoSDKMain.GetOne().Logout();
        }
    }

    /// <summary>
    /// The restore model cannot be deleted; a warning is shown instead. Otherwise, after
    /// confirmation, the marker is parked and the loader deletes its selected target.
    /// </summary>
    public virtual void OnDelete()
    {
        if (m_PickedItemId.Equals(m_RestoreItemId))
        {
            MessageDialog.Show(MultiLang.text("warning/title"), MultiLang.text("warning/orial-obj"), null);
            return;
        }

        ConfirmDialog.Show(MultiLang.text("warning/sure"), MultiLang.text("warning/del-obj"), delegate ()
        {
            MixDebug.Log("DoDelModel()");
            ReturnSucker();

            string id = m_PickedItemId;
            if (m_PickedItemId.Contains("_"))
            {
                id = m_PickedItemId.Split(new char[] { '_' })[0];
            }
            if (m_loader != null
                && m_loader.deleteTarget())
            {
                MixDebug.Log("Delete Success!");
                // Metadata is removed only when no instance with that id is left, so deleting one
                // clone keeps the entry for the others.
                if (m_loader.getTarget(id) == null)
                {
                    mLoadedItems.Remove(id);
                }

                OnCloseSelect();
            }
            else
            {
                MixDebug.Log("Delete Fail!");
            }
        });
    }

    /// <summary>
    /// Stores the scroll position so OnEndDrag can turn it into a row index.
    /// </summary>
    public virtual void OnScrollValueChanged(Vector2 v)
    {
        m_SwitchDragVector = v;
    }

    /// <summary>
    /// y runs from 1 at the top to 0 at the bottom, so it is inverted and clamped. With y = 0.3 and
    /// 4 scenes, val = 0.7 and index = (int)(0.7 * 4) = 2.
    /// </summary>
    public virtual void OnEndDrag()
    {
        if (m_SwitchDragVector == Vector2.zero)
        {
            return;
        }
        if (m_SwitchObjCount <= 0)
        {
            return;
        }
        float val = 1 - m_SwitchDragVector.y;
        if (val > 1)
        {
            val = 1;
        }
        if (val < 0)
        {
            val = 0;
        }
        int idx = (int)(val * m_SwitchObjCount);
        OnSwitchModel(idx);
    }

    /// <summary>
    /// Scrolls the row container, highlights the row at the given index, dims its neighbours and
    /// switches the model to the scene named by that row's text.
    /// </summary>
    public virtual void OnSwitchModel(int downidx)
    {
        Transform moveable = getSelect_SwitchMoveable();
        if (moveable != null)
        {
            RectTransform trans = moveable.GetComponent<RectTransform>();
            // The offset is computed from the unclamped index: 60 * (2 - 1) = 60 for index 2, and
            // -60 for index 0.
            trans.anchoredPosition3D = new Vector3(0, 60 * (downidx - 1), 0);

            Transform idxTranSel = null;
            Transform idxTranTop = null;
            Transform idxTranBottom = null;
            if (downidx < 0)
            {
                downidx = 0;
            }
            // Indices past the end are clamped to the last row: with 3 rows, 5 becomes 2. With no
            // rows the index becomes -1 and no child is read.
            if (downidx >= moveable.childCount - 1)
            {
                downidx = moveable.childCount - 1;
            }
            if (downidx < moveable.childCount && downidx >= 0)
            {
                idxTranSel = moveable.GetChild(downidx);
            }
            if (downidx - 1 >= 0 && downidx - 1 < moveable.childCount)
            {
                idxTranTop = moveable.GetChild(downidx - 1);
            }
            if (downidx + 1 >= 0 && downidx + 1 < moveable.childCount)
            {
                idxTranBottom = moveable.GetChild(downidx + 1);
            }

            if (idxTranSel != null)
            {
                idxTranSel.GetComponent<Text>().color = mHighlightColor;
            }
            if (idxTranTop != null)
            {
                idxTranTop.GetComponent<Text>().color = mNormalColor;
            }
            if (idxTranBottom != null)
            {
                idxTranBottom.GetComponent<Text>().color = mNormalColor;
            }

            if (idxTranSel != null)
            {
                string name = idxTranSel.GetComponent<Text>().text;
                SwitchModel(name);
                ResetBoxCollider();
            }
        }
    }

    public virtual void OnShareClick()
    {
    }

    /// <summary>
    /// Keeps the height slider in step with the dragged object and moves the marker onto it when
    /// its name has at least 32 characters. Returning true lets the interaction continue.
    /// </summary>
    public override bool OnBeginObject(Transform obj, Vector3 pos, AttachType type)
    {
        base.OnBeginObject(obj, pos, type);
        SetGroundSeekSlider();
        if (obj != null && obj.name.Length >= 32)
        {
            FetechSucker(obj);
        }
        return true;
    }

    /// <summary>
    /// Handles a tap on a model. It completes tutorial step 3, syncs the height slider, opens the
    /// select panel, fills name, category, brand and thumbnail, and for scene-only models rebuilds
    /// the switch list around the current scene.
    /// </summary>
    public override void OnSelectObject(Transform selectObj, ClickType click)
    {
        base.OnSelectObject(selectObj, click);
        int step = CoreConfig.GetOne().GetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG);
        if (step == 3)
        {
            transform.Find("Portrait/UIPanel/GuidePanel/ClickBackground").gameObject.SetActive(false);
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG, 4);
            onCopyPanel();
        }
        SetGroundSeekSlider();

        // Only objects named with 32 or more characters are treated as loaded models here; shorter
        // names just sync the slider.
        if (selectObj != null && selectObj.name.Length >= 32)
        {
            OnOpenSelect();
            string varid = m_loader.getSelectTargetId().Key;
            m_SwitchObjCount = m_loader.getAllSceneCnt(varid);
            if (m_SwitchObjCount <= 1)
            {
                m_SwitchObjCount = 1;
            }
            // Rows are 60 units tall and start at 30 * (count - 2): with 3 scenes the first row
            // sits at 30 and the rest at -30 and -90.
            m_FirstMarginTop = 30 * (m_SwitchObjCount - 2);

            m_PickedItemId = selectObj.name;
            int curIdx = m_loader.getCurSceneIdx(m_PickedItemId);
            List<string> scenes = m_loader.getAllSceneNames(varid);
            // The list is reversed after its first entry, so a loader index i above 0 maps to
            // Count - i. With scenes A, B, C, D and index 1 (B), the result is 3, which holds B
            // after the reversal.
            if (curIdx > 0)
            {
                curIdx = scenes.Count - curIdx;
            }

            if (mLoadedItems.ContainsKey(varid))
            {
                ItemInfo info = mLoadedItems[varid];
                Transform img = getSelect_ObjImage();
                Transform name = getSelect_ObjName();
                Transform cate = getSelect_ObjCategory();
                RawImage pic = img.GetComponentInChildren<RawImage>();
                Text tName = name.GetComponent<Text>();
                Text tCate = cate.GetComponent<Text>();
                tName.text = info.title;
                tCate.text = MultiLang.text("category/" + info.category) + "," + MultiLang.text(info.brand_name);

                if (m_LoadData == null
                    || m_LoadData.parts.Count <= 0)
                {
                    if (m_SwitchObjCount > 0)
                    {
                        Transform moveable = getSelect_SwitchMoveable();
                        if (moveable != null)
                        {
                            RectTransform trans = moveable.GetComponent<RectTransform>();
                            trans.anchoredPosition3D = new Vector3(0, 60 * (curIdx - 1), 0);
                            trans.sizeDelta = new Vector2(0, 60 * m_SwitchObjCount);
                        }

                        // DestroyImmediate removes each child at once, so childCount falls and the
                        // loop ends; Destroy is deferred to the end of the frame, and the loop
                        // would never finish.
                        while (moveable.transform.childCount > 0)
                        {
                            DestroyImmediate(moveable.transform.GetChild(0).gameObject);
                        }
                        if (scenes.Count > 1)
                        {
                            // Keeps the first scene in place and reverses the rest: A, B, C, D
                            // becomes A, D, C, B.
                            scenes.Reverse(1, scenes.Count - 1);
                        }
                        for (int i = 0; i < scenes.Count; i++)
                        {
                            GameObject idxObj = (GameObject)Instantiate(Resources.Load("objs/SwitchTextureObj"));
                            Text idxText = idxObj.GetComponent<Text>();
                            idxText.text = scenes[i];
                            idxText.transform.SetParent(moveable);
                            RectTransform rcTransform = idxObj.GetComponent<RectTransform>();
                            rcTransform.anchoredPosition3D = new Vector3(0, m_FirstMarginTop - i * 60, 0);
                            rcTransform.sizeDelta = new Vector2(0, 60);

                            if (i == curIdx)
                            {
                                idxText.color = mHighlightColor;
                            }
                            else
                            {
                                idxText.color = mNormalColor;
                            }
                        }

                        OnSwitchModel(curIdx);
                    }
                }

                // The thumbnail comes from the first image URL through LeanLoader, cached on file
                // for 3600 * 24 * 5 = 432000 seconds. image_urls must have at least one entry.
                LLOptions opt = new LLOptions();
                opt.onImageLoad = (t) => { pic.texture = t; };
                opt.setUseFile(true).setUseCache(true).setCacheLife(3600 * 24 * 5);
                LeanLoader.load(info.image_urls[0], opt);
            }
        }
    }

    /// <summary>
    /// When selection moves to another model (a name of at least 32 characters), the marker follows
    /// it; otherwise the marker is parked. A null unselected object skips the base handler too.
    /// </summary>
    public override void OnUnSelectObject(Transform unselectObj, Transform selectObj, ClickType click)
    {
        if (unselectObj == null)
        {
            return;
        }
        base.OnUnSelectObject(unselectObj, selectObj, click);

        if (selectObj == null
            || selectObj.name.Length < 32)
        {
            ReturnSucker();
        }

        if (selectObj != null
            && selectObj.name.Length >= 32)
        {
            FetechSucker(selectObj);
        }
    }

    public override void OnTriggerObject(Transform obj, ActionType type)
    {
        base.OnTriggerObject(obj, type);
    }
    
    /// <summary>
    /// The cell callbacks are static, so the page instance that ran Init last receives every cell
    /// click. The search fields report through onEndEdit, which fires when editing ends and not on
    /// each keystroke.
    /// </summary>
    protected virtual void InitAllClickEvents()
    {
        SpaceCell.OnClick = OnSpaceCellClick;
        StyleCell.OnClick = OnStyleCellClick;
        CategoryCell.OnClick = OnCategoryCellClick;
        VendorCell.OnClick = OnVendorCellClick;
        BrandCell.OnClick = OnBrandCellClick;
        FavoriteCell.OnItemClick = OnFavCellItemClick;
        FavoriteCell.OnAddClick = OnFavCellAddClick;
        FavoriteCell.OnFavClick = OnFavCellFavClick;

        InputField search = getFilterHome_SearchInput();
        search.onEndEdit.AddListener(OnSearchList);
        InputField vendor = getFilterVendor_SearchInput();
        vendor.onEndEdit.AddListener(OnSearchVendor);
    }

    /// <summary>
    /// Space, style and category clicks store the chosen value and close their panel, which
    /// relabels the header and reloads the home list.
    /// </summary>
    protected virtual void OnSpaceCellClick(SpaceItem info)
    {
        m_SelectSpace = info.name;
        OnCloseSpacePanel();
    }

    protected virtual void OnStyleCellClick(StyleItem info)
    {
        m_SelectStyle = info.name;
        OnCloseStylePanel();
    }

    protected virtual void OnCategoryCellClick(CategoryItem info)
    {
        m_SelectCate = info.cate;
        OnCloseCategoryPanel();
    }

    /// <summary>
    /// A vendor with more than one brand opens the brand panel for that vendor. Otherwise the brand
    /// is set to "all" and the vendor panel closes.
    /// </summary>
    protected virtual void OnVendorCellClick(int pos, VendorItem info)
    {
        m_SelectVendor = info.id;
        m_CurrentVendorName = info.name;
        if (info.brand_count > 1)
        {
            OnOpenBrandPanel();
        }
        else
        {
            m_SelectBrand = "all";
            OnCloseVendorPanel();
        }
    }

    /// <summary>
    /// Picking a brand closes both the brand and the vendor panel; each close reloads the home
    /// list.
    /// </summary>
    protected virtual void OnBrandCellClick(int pos, BrandItem info)
    {
        m_SelectBrand = info.name;
        OnCloseBrandPanel();
        OnCloseVendorPanel();
    }

    /// <summary>
    /// Tapping a cell and tapping its add button both go through LoadModel.
    /// </summary>
    protected virtual void OnFavCellItemClick(FavoriteCell cell, ItemInfo info, int pos)
    {
        LoadModel(cell, info, pos);
    }
    
    protected virtual void OnFavCellAddClick(FavoriteCell cell, ItemInfo info, int pos)
    {
        LoadModel(cell, info, pos);
    }

    /// <summary>
    /// Requests the opposite of the cell's check state. An Unauthorized reply logs out, and with no
    /// user the page logs out without popping pages.
    /// </summary>
    protected virtual void OnFavCellFavClick(FavoriteCell cell, ItemInfo info, int pos)
    {
        CoreConfig cfg = CoreConfig.GetOne();
        if (cfg.V.UserId != string.Empty)
        {
            CheckButton ckBtn = cell.getCellFavBtn(pos).GetComponent<CheckButton>();
            cfg.RequsetFavoriteOp(info, !ckBtn.CheckedOn, (model) =>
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

    /// <summary>
    /// Resets the panels, turns detection on and starts the AR camera with a callback that reacts
    /// to plane events. A TIMEOUT shows the detect title, a FAIL shows a warning dialog, and any
    /// event type not listed falls through to InitARGroundContent.
    /// </summary>
    protected virtual void StartAR()
    {
        InitUI();

        // 重置AR，开始检测
        MixGoSDKMain.GetOne().SetInitFlag(false);
        MixGoSDKMain.GetOne().StartARCamera((type, obj) => {
            if (type == UnityARPlaneEventType.NOINIT)
            {
                // 初始化状态
            }
            else if (type == UnityARPlaneEventType.TIMEOUT)
            {
                // 检测超时
                Transform detectTitle = getDetect_Title();
                if (detectTitle != null)
                {
                    detectTitle.gameObject.SetActive(true);
                }
            }
            else if (type == UnityARPlaneEventType.FAIL)
            {
                // 检测失败
                MessageDialog.Show(MultiLang.text("warning/title"), MultiLang.text("warning/fail-create"), null);
            }
            else if (type == UnityARPlaneEventType.UPDATE)
            {
            }
            else if (type == UnityARPlaneEventType.FOUND)
            {
                // 开始检测
                m_PickGround = obj;
                Transform detectTitle = getDetect_Title();
                if (detectTitle != null)
                {
                    detectTitle.gameObject.SetActive(false);
                }
                Transform notice = getDetect_Notice();
                if (notice != null)
                {
                    notice.gameObject.SetActive(false);
                }
                OnShowConfirmUI();
            }
            else if (type == UnityARPlaneEventType.LOST)
            {
                // 丢失AR平面
                if (!mBackClickFlag)
                {
                    MessageDialog.Show(MultiLang.text("warning/title"), MultiLang.text("warning/fail-lost"), null);
                }
            }
            else
            {
                InitARGroundContent();
            }
        });
    }

    /// <summary>
    /// Under ARKit, localises the detect labels, shows only the detect panel and starts the phone
    /// and notice animations. Otherwise it shows only the main panel.
    /// </summary>
    protected virtual void InitUI()
    {
        if (MixGoSDKMain.GetOne().IsARKitSupported())
        {
            Transform detect = getDetect_Detect();
            Transform scan = getDetect_Scan();
            Transform useLast = getDetect_UseLast();
            Transform cfmDelete = getDetect_ConfirmDelete();
            Transform cfmOK = getDetect_ConfirmOK();
            if (detect != null)
            {
                detect.GetComponent<Text>().text = MultiLang.text("ground/detect");
            }
            if (scan != null)
            {
                scan.GetComponent<Text>().text = MultiLang.text("ground/scan");
            }
            if (useLast != null)
            {
                useLast.GetComponent<Text>().text = MultiLang.text("ground/reuse");
            }
            if (cfmDelete != null)
            {
                cfmDelete.GetComponent<Text>().text = MultiLang.text("ground/rescan");
            }
            if (cfmOK != null)
            {
                cfmOK.GetComponent<Text>().text = MultiLang.text("ground/ok");
            }
            if (mMainPanel != null)
            {
                mMainPanel.SetActive(false);
            }
            if (mDetectPanel != null)
            {
                mDetectPanel.SetActive(true);
            }
            if (mSelectPanel != null)
            {
                mSelectPanel.SetActive(false);
            }
            if (mHelpPanel != null)
            {
                mHelpPanel.SetActive(false);
            }

            // The reuse button ends hidden whether or not a previous plane is stored.
            Transform useLastBtn = getDetect_UseLast();
            if (m_PickGround != null
                && useLastBtn != null)
            {
                useLastBtn.gameObject.SetActive(false);
            }
            else if (useLastBtn != null)
            {
                useLastBtn.gameObject.SetActive(false);
            }

            Transform notice = getDetect_Notice();
            if (notice != null)
            {
                notice.gameObject.SetActive(true);
            }
            // Both animations restart themselves when they finish, so they keep running for as
            // long as their panels stay active.
            MovePhone();
            ShowNotice(mNoticeItems, mNoticeItems[0]);
        }
        else
        {
            if (mMainPanel != null)
            {
                mMainPanel.SetActive(true);
            }
            if (mDetectPanel != null)
            {
                mDetectPanel.SetActive(false);
            }
            if (mSelectPanel != null)
            {
                mSelectPanel.SetActive(false);
            }
            if (mHelpPanel != null)
            {
                mHelpPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// One loop lasts 3.6 s: over 0–1 s the phone moves to (-200, 500) at half size, over 1–1.8 s
    /// to (0, 700) at 0.7, over 1.8–2.6 s to (200, 500) at 0.5, and over 2.6–3.6 s back to (0, 350)
    /// at full size. The loop starts again only while the detect panel is active.
    /// </summary>
    protected virtual void MovePhone()
    {
        // 手机移动动画
        Transform phone = getDetect_Phone();
        if (phone != null
            && mDetectPanel.activeSelf)
        {
            RectTransform rc = phone.GetComponent<RectTransform>();
            DOTween.Sequence()
            .Append(rc.DOAnchorPos3D(new Vector3(-200, 500), 1, false))
            .Insert(0, rc.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 1))
            .Insert(1, rc.DOAnchorPos3D(new Vector3(0, 700), 0.8f, false))
            .Insert(1, rc.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 0.8f))
            .Insert(1.8f, rc.DOAnchorPos3D(new Vector3(200, 500), 0.8f, false))
            .Insert(1.8f, rc.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.8f))
            .Insert(2.6f, rc.DOAnchorPos3D(new Vector3(0, 350), 1, false))
            .Insert(2.6f, rc.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 1)).OnComplete(() =>
            {
                MovePhone();
            });
        }
    }

    /// <summary>
    /// Shows the "ground/" text for the given key while the notice slides to (-220, -200), then
    /// slides it to (220, -200) from 3 s to 4 s. When that ends, the next key is shown: after
    /// "wait" in mNoticeItems it wraps to "hello", and a key not in the list restarts at the first.
    /// The cycle stops once the notice panel is inactive.
    /// </summary>
    protected virtual void ShowNotice(List<string> items, string text)
    {
        Transform noticeText = getDetect_NoticeText();
        Transform notice = getDetect_Notice();
        if (noticeText != null
            && notice != null
            && notice.gameObject.activeSelf)
        {
            RectTransform rc = notice.GetComponent<RectTransform>();
            noticeText.GetComponent<Text>().text = MultiLang.text("ground/" + text);
            DOTween.Sequence()
            .Append(rc.DOAnchorPos3D(new Vector3(-220, -200), 1, false))
            .Insert(3, rc.DOAnchorPos3D(new Vector3(220, -200), 1, false)).OnComplete(() =>
            {
                int idx = items.IndexOf(text);
                if (idx < 0)
                {
                    idx = 0;
                }
                else if (idx >= items.Count - 1)
                {
                    idx = 0;
                }
                else
                {
                    idx++;
                }
                ShowNotice(items, items[idx]);
            });
        }
    }

    /// <summary>
    /// Under ARKit the loader takes the plane's world position and rotation at unit scale. Without
    /// ARKit it returns to its local origin and identity rotation, but only when a plane is stored.
    /// </summary>
    public virtual void InitARGroundContent()
    {
        // 安装填充坐标
        if (MixGoSDKMain.GetOne().IsARKitSupported())
        {
            if (m_PickGround != null
                && m_loader != null)
            {
                // 安装
                m_loader.transform.position = m_PickGround.transform.position;
                m_loader.transform.rotation = m_PickGround.transform.rotation;
                m_loader.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
        else
        {
            // 安装
            if (m_PickGround != null
                && m_loader != null)
            {
                m_loader.transform.localPosition = new Vector3(0, 0, 0);
                m_loader.transform.rotation = Quaternion.identity;
                m_loader.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }
    }

    /// <summary>
    /// Moves the loader back under the SDK's main object root at the local origin, with identity
    /// rotation and unit scale.
    /// </summary>
    public virtual void UnInitARGroundContent()
    {
        GameObject main = MixGoSDKMain.GetOne().MainObjRoot;
        if (main != null
            && m_loader != null)
        {
            m_loader.transform.SetParent(main.transform);
            m_loader.transform.localPosition = new Vector3(0, 0, 0);
            m_loader.transform.localRotation = Quaternion.identity;
            m_loader.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }

    /// <summary>
    /// Hides the shared marker and re-parents it under the main object root, so it stays alive when
    /// the model it was on is deleted.
    /// </summary>
    protected virtual void ReturnSucker()
    {
        GameObject sucker = MixGoSDKMain.GetOne().TargetSucker;
        if (sucker != null)
        {
            sucker.gameObject.SetActive(false);
            sucker.transform.SetParent(MixGoSDKMain.GetOne().MainObjRoot.transform);
        }
    }

    /// <summary>
    /// Attaches the shared marker under the given object at its origin, turned 180 degrees about y
    /// and scaled to (0.05, 0, 0.05), which flattens it along y.
    /// </summary>
    protected virtual void FetechSucker(Transform selectObj)
    {
        if (selectObj == null)
        {
            return;
        }

        GameObject sucker = MixGoSDKMain.GetOne().TargetSucker;
        if (sucker != null)
        {
            sucker.transform.SetParent(selectObj);
            sucker.transform.localPosition = new Vector3(0, 0, 0);
            sucker.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            sucker.transform.localScale = new Vector3(0.05f, 0.0f, 0.05f);
            sucker.SetActive(true);
        }
    }

    /// <summary>
    /// Adds one to the view count, records history and a hit, and stores the metadata. The item is
    /// then loaded into the scene, re-aimed if already present, or downloaded first, depending on
    /// the loader's count for its image_id.
    /// </summary>
    protected virtual void LoadModel(FavoriteCell cell, ItemInfo info, int pos)
    {
        // view_count must be an integer string, since int.Parse throws otherwise: "7" becomes "8".
        int hit = int.Parse(info.view_count) + 1;
        info.view_count = string.Empty + hit;
        CoreConfig.GetOne().AddHistoryItem(info);
        CoreConfig.GetOne().RequsetHit(info, null);

        if (!mLoadedItems.ContainsKey(info.image_id))
        {
            mLoadedItems.Add(info.image_id, info);
        }

        if (m_loader  != null)
        {
            Dictionary<string, int> items = m_loader.getLoadedItems();
            // A count of 0 means the model is available but not placed, so it is loaded. A count
            // above 0 means it is placed, so it is only aimed. A missing or negative entry means
            // it must be downloaded first.
            if (items.ContainsKey(info.image_id)
                && items[info.image_id] >= 0)
            {
                int cnt = items[info.image_id];
                if (cnt == 0)
                {
                    // The loader has one set of progress hooks, and each load points them at this
                    // cell and position; a later load replaces them.
                    m_loader.OnBeforeEvent = (type, msg) =>
                    {
                        cell.OnBegionLoading(pos);
                    };
                    m_loader.OnAfterEvent = (type, msg, status) =>
                    {
                        cell.OnEndLoading(pos);
                    };
                    m_loader.OnUpdateEvent = (type, id, cur, total) =>
                    {
                        // Progress is sent as a fraction: 30 of 120 gives 0.25.
                        cell.OnUpadateLoading(pos, ((cur * 1.0f) / (total * 1.0f)));
                    };

                    // update object flag.
                    m_loader.LoadTarget(info.image_id, (id)=> {
                        MixDebug.Log("Success for:" + id);
                        cell.OnEndLoading(pos);
                        GameObject model = GetModel(false);
                        AimToCamera(model);
                        OnCloseMarket();
                        InitGuidePanel();
                    }, (id, cur, total) => {
                    }, (id, errCode, msg) => {
                        MixDebug.LogError("Fail for:" + id);
                        cell.OnEndLoading(pos);
                    });
                }
                else
                {
                    if (m_loader != null)
                    {
                        GameObject model = m_loader.getTarget(info.image_id);
                        if (model != null)
                        {
                            AimToCamera(model);
                        }
                    }
                    OnCloseMarket();
                    InitGuidePanel();
                }
            }
            else
            {
                cell.OnBeginDownload(pos);
                // A download only updates the cell; the model is not placed until a later tap
                // reaches one of the load branches above.
                m_loader.DownloadTarget(info.image_id, (id) => {
                    MixDebug.LogError("Success for:" + id);
                    cell.OnDownloadSuccess(pos);
                }, (id, cur, total) => {
                    // Progress is reported only when the total is positive, which avoids a
                    // division by zero when the size is still unknown.
                    if (cur >= 0 && total > 0)
                    {
                        cell.OnUpdateDownload(pos, ((cur * 1.0f) / (total * 1.0f)));
                    }
                }, (id, errCode, msg) => {
                    MixDebug.Log("Fail for:" + id);
                    cell.OnDownloadFail(pos);
                });
            }
        }
    }

    /// <summary>
    /// Under ARKit the model goes where a ray from the screen centre hits the stored plane and
    /// takes the plane's rotation. Without ARKit its parent is placed 3 units in front of the AR
    /// camera and the model faces the camera's heading. Both paths finish by syncing the height
    /// slider.
    /// </summary>
    protected virtual void AimToCamera(GameObject target)
    {
        if (MixGoSDKMain.GetOne().IsARKitSupported())
        {
            if (m_PickGround == null
                || target == null)
            {
                return;
            }

            Vector2 phoneCenterPoint = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Ray ray = Camera.main.ScreenPointToRay(phoneCenterPoint);

            Plane plane = new Plane(m_PickGround.transform.up, m_PickGround.transform.position);
            float hitdist = 0.0f;
            // Plane.Raycast returns false when the ray is parallel to the plane or meets it behind
            // the camera; the model then keeps its old pose.
            if (plane.Raycast(ray, out hitdist))
            {
                Vector3 targetPoint = ray.GetPoint(hitdist);

                target.transform.position = targetPoint;
                target.transform.rotation = m_PickGround.transform.rotation;
                target.SetActive(true);
            }
            SetGroundSeekSlider();
        }
        else
        {
            if (target == null)
            {
                return;
            }

            float scale = 1.0f;
            BoxCollider collider = target.GetComponent<BoxCollider>();
            if (collider != null)
            {
                scale = collider.size.x;
            }
            if (scale <= 0)
            {
                scale = 1.0f;
            }
            Camera cam = MixGoSDKMain.GetOne().ARCamera;
            if (cam == null)
            {
                return;
            }
            // The model's parent is briefly re-parented to the camera so that local (0, 0, 3)
            // means 3 units ahead. It is then put back under its original parent; assigning
            // Transform.parent keeps the world pose, so the new placement survives.
            GameObject objRoot = target.transform.parent.gameObject;
            Transform objRootPa = objRoot.transform.parent;
            objRoot.transform.parent = cam.transform;
            objRoot.transform.localPosition = new Vector3(0, 0, 3);
            objRoot.transform.localScale = new Vector3(1, 1, 1);
            objRoot.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            target.transform.localPosition = new Vector3(0, 0, 0);
            target.transform.localScale = new Vector3(1, 1, 1);
            Vector3 camRot = cam.transform.rotation.eulerAngles;
            // Only the camera's yaw is copied, so the model stays upright however the phone is
            // tilted.
            target.transform.rotation = Quaternion.Euler(new Vector3(0, camRot.y, 0));
            objRoot.transform.parent = objRootPa;
            SetGroundSeekSlider();
        }
    }

    /// <summary>
    /// Switches the picked instance to the named scene, falling back to the loader's selected
    /// target when no instance is picked yet.
    /// </summary>
    protected virtual void SwitchModel(string name)
    {
        if (m_loader != null)
        {
            if (string.IsNullOrEmpty(m_PickedItemId))
            {
                m_PickedItemId = m_loader.getSelectTarget().name;
            }
            m_loader.SwitchScene(m_PickedItemId, name);
        }
    }

    /// <summary>
    /// Builds the list URL from every filter, e.g.
    /// category=all&amp;space=all&amp;style=all&amp;vendor=all&amp;brand=all&amp;from=diy plus the
    /// common API parameters. It asks the table for 20 items per request in two columns and does
    /// nothing when the home table has not been created.
    /// </summary>
    public virtual void RefreshHomeList()
    {
        if (m_HomeTable == null)
        {
            return;
        }

        string url = CoreConfig.HomeUrl + "/app/api/lists?category=" + m_SelectCate + "&space=" + m_SelectSpace
            + "&style=" + m_SelectStyle + "&vendor=" + m_SelectVendor + "&brand=" + m_SelectBrand + "&from=diy"
            + CoreConfig.GetOne().ApiCommonParams();
        m_HomeTable.m_DoubleCell = true;
        m_HomeTable.m_ReqNum = 20;
        m_HomeTable.m_ReqUrl = url;
        m_HomeTable.Refresh();
    }

    /// <summary>
    /// Filter lists use one column and 30 items per request; product lists use two columns and 20.
    /// </summary>
    public virtual void RefreshSpaceList()
    {
        if (m_SpaceTable == null)
        {
            return;
        }

        string url = CoreConfig.HomeUrl + "/app/api/spacelist?from=diy" + CoreConfig.GetOne().ApiCommonParams();
        m_SpaceTable.m_DoubleCell = false;
        m_SpaceTable.m_ReqNum = 30;
        m_SpaceTable.m_ReqUrl = url;
        m_SpaceTable.Refresh();
    }

    public virtual void RefreshStyleList()
    {
        if (m_StyleTable == null)
        {
            return;
        }

        string url = CoreConfig.HomeUrl + "/app/api/stylelist?from=diy" + CoreConfig.GetOne().ApiCommonParams();
        m_StyleTable.m_DoubleCell = false;
        m_StyleTable.m_ReqNum = 30;
        m_StyleTable.m_ReqUrl = url;
        m_StyleTable.Refresh();
    }

    public virtual void RefreshCategoryList()
    {
        if (m_CategoryTable == null)
        {
            return;
        }

        string url = CoreConfig.HomeUrl + "/app/api/category?category=products&from=diy" + CoreConfig.GetOne().ApiCommonParams();
        m_CategoryTable.m_DoubleCell = false;
        m_CategoryTable.m_ReqNum = 30;
        m_CategoryTable.m_ReqUrl = url;
        m_CategoryTable.Refresh();
    }

    public virtual void RefreshVendorList()
    {
        if (m_VendorTable == null)
        {
            return;
        }

        string url = CoreConfig.HomeUrl + "/app/api/vendorlist?category=products&from=diy" + CoreConfig.GetOne().ApiCommonParams();
        m_VendorTable.m_DoubleCell = true;
        m_VendorTable.m_ReqNum = 20;
        m_VendorTable.m_ReqUrl = url;
        m_VendorTable.Refresh();
    }

    public virtual void RefreshBrandList()
    {
        if (m_BrandTable == null)
        {
            return;
        }

        // Brands are requested for the vendor stored by OnVendorCellClick.
        string url = CoreConfig.HomeUrl + "/app/api/brandlist?vendor=" + m_SelectVendor + "&from=diy" + CoreConfig.GetOne().ApiCommonParams();
        m_BrandTable.m_DoubleCell = true;
        m_BrandTable.m_ReqNum = 20;
        m_BrandTable.m_ReqUrl = url;
        m_BrandTable.Refresh();
    }

    public virtual void RefreshFavoriteList()
    {
        if (m_FavoriteTable == null)
        {
            return;
        }

        string token = CoreConfig.GetOne().V.Token;
        string uid = CoreConfig.GetOne().V.UserId;
        // The favorites request carries the user's token and id from CoreConfig.
        string url = CoreConfig.HomeUrl + "/app/api/getfav?token=" + token + "&id=" + uid + CoreConfig.GetOne().ApiCommonParams();
        m_FavoriteTable.m_DoubleCell = true;
        m_FavoriteTable.m_ReqNum = 20;
        m_FavoriteTable.m_ReqUrl = url;
        m_FavoriteTable.Refresh();
    }

    public virtual void RefreshSearchList()
    {
        if (m_ObjSearchTable == null)
        {
            return;
        }
        // The typed text is appended as the key parameter only when the field is not empty.
        string url = CoreConfig.HomeUrl + "/app/api/lists?category=products&from=diy" + CoreConfig.GetOne().ApiCommonParams();

        InputField filter = getFilterHome_SearchInput();
        if (filter.text.Length > 0)
        {
            url += "&key=" + filter.text;
        }

        m_ObjSearchTable.m_DoubleCell = true;
        m_ObjSearchTable.m_ReqNum = 20;
        m_ObjSearchTable.m_ReqUrl = url;
        m_ObjSearchTable.Refresh();
    }

    public virtual void RefreshSearchVendors()
    {
        if (m_VendorSearchTable == null)
        {
            return;
        }
        string url = CoreConfig.HomeUrl + "/app/api/vendorlist?category=products&from=diy" + CoreConfig.GetOne().ApiCommonParams();

        InputField filter = getFilterVendor_SearchInput();
        if (filter.text.Length > 0)
        {
            url += "&key=" + filter.text;
        }
        MixDebug.Log("url:" + url);
        m_VendorSearchTable.m_DoubleCell = true;
        m_VendorSearchTable.m_ReqNum = 20;
        m_VendorSearchTable.m_ReqUrl = url;
        m_VendorSearchTable.Refresh();
    }

    /// <summary>
    /// Part index per picked item, written by OnOpenSelect and OnPartsClick.
    /// </summary>
    protected Dictionary<string, int> mDefaultMatIdx;

    /// <summary>
    /// Sets the static handler for texture-cell taps. Type 601 changes materials on the parts named
    /// by the cell, and type 602 switches the picked model to the scene named by the cell.
    /// </summary>
    protected virtual void InitMaterialEvent()
    {
        TextureCell.OnCellClick = delegate (TextureCell cell)
        {
            if (cell.type == 601)//材质
            {
                int type = 2;
                // A LineRenderer anywhere under the loader, inactive ones included, selects mode
                // 1, which takes materials from that renderer. Without one, mode 2 takes them from
                // each PickPart's Optionals array.
                LineRenderer renderer = m_loader.GetComponentInChildren<LineRenderer>(true);
                if (renderer != null)
                {
                    type = 1;
                }
                if (type == 2)
                {
                    List<PickPart> parts = getParts(cell.partname);
                    if (m_loader == null || parts.Count == 0)
                    {
                        return;
                    }
                    GameObject target = m_loader.getSelectTarget();
                    if (target == null)
                    {
                        return;
                    }

                    foreach (PickPart part in parts)
                    {
                        Renderer render = part.GetComponent<Renderer>();
                        if (render == null)
                        {
                            continue;
                        }
                        // Optionals is read as consecutive groups, one per material id, each as
                        // long as the renderer's own material list.
                        Material[] materials = part.Optionals;
                        Material[] mats = render.materials;
                        int id = 0;
                        // The id is the number before ".mat": "3.mat" gives 3, and a name that
                        // does not parse leaves 0.
                        int.TryParse(cell.matname.Replace(".mat", string.Empty), out id);

                        // With 2 materials per renderer and id 3, the loop reads Optionals[6] and
                        // Optionals[7]. With a single material it sets render.material to
                        // Optionals[id]. A renderer with no materials runs no iterations.
                        int count = mats.Length;
                        if (count == 0)
                        {
                            count = 1;
                        }
                        Material[] shows = new Material[mats.Length];
                        for (int i = 0; i < mats.Length; ++i)
                        {
                            if (count == 1)
                            {
                                render.material = materials[count * id + i];
                            }
                            else
                            {
                                shows[i] = materials[count * id + i];
                            }
                        }
                        // The array is assigned only for renderers with more than one material;
                        // single-material renderers were set inside the loop.
                        if (shows.Length > 1)
                        {
                            render.materials = shows;
                        }
                    }
                }
                else
                {
                    List<MeshRenderer> renders = getPartRenders(cell.partname);
                    if (m_loader == null || renders.Count == 0)
                    {
                        return;
                    }
                    GameObject target = m_loader.getSelectTarget();
                    if (target == null)
                    {
                        return;
                    }
                    foreach (MeshRenderer render in renders)
                    {
                        Transform p = render.transform;
                        // Walks up from the part's renderer to the target's direct child, which is
                        // where the candidate materials are looked up. The part must sit under the
                        // target or the walk never reaches it.
                        while (p.parent != target.transform)
                        {
                            p = p.parent;
                        }
                        LineRenderer line = p.GetComponentInChildren<LineRenderer>(true);
                        if (line == null)
                        {
                            // A child with no LineRenderer ends the whole handler, so the
                            // remaining renderers are left unchanged.
                            return;
                        }
                        Material[] lmats = line.materials;
                        foreach (Material mat in lmats)
                        {
                            // Matches names without case and without Unity's instance suffix: a
                            // material named "Oak (Instance)" matches a cell named "oak.mat".
                            if (cell.matname.ToLower().Equals(mat.name.Replace("(Instance)", string.Empty).Trim().ToLower() + ".mat"))
                            {
                                render.material = mat;
                                break;
                            }
                        }
                    }
                }
            }
            else if (cell.type == 602)//场景
            {
                if (m_loader != null)
                {
                    if (string.IsNullOrEmpty(m_PickedItemId))
                    {
                        m_PickedItemId = m_loader.getSelectTarget().name;
                    }
                    // The scene name is the text before the first dot: "night.mat" switches to
                    // scene "night".
                    m_loader.SwitchScene(m_PickedItemId, cell.matname.Split(new char[] { '.' })[0]);
                    m_loader.ResetBoxCollider();
                }
            }
        };
    }

    /// <summary>
    /// Collects the PickParts under the selected target whose "part_" + PartID equals the given
    /// name: PartID 3 matches "part_3". An empty list comes back when there is no target or no
    /// match.
    /// </summary>
    public virtual List<PickPart> getParts(string partname)
    {
        GameObject target = m_loader.getSelectTarget();
        if (target == null)
        {
            return new List<PickPart>();
        }
        List<PickPart> part = new List<PickPart>();
        PickPart[] renders = target.GetComponentsInChildren<PickPart>();
        foreach (PickPart pick in renders)
        {
            string name = "part_" + pick.PartID;
            if (partname.Equals(name))
            {
                part.Add(pick);
            }
        }
        return part;
    }

    [Obsolete("Function getPartRenders is Obsolete")]
    public virtual List<MeshRenderer> getPartRenders(string partname)
    {
        GameObject target = m_loader.getSelectTarget();
        if (target == null)
        {
            return new List<MeshRenderer>();
        }
        List<MeshRenderer> mr = new List<MeshRenderer>();
        PickPart[] renders = target.GetComponentsInChildren<PickPart>();
        foreach (PickPart pick in renders)
        {
            string name = "part_" + pick.PartID;
            if (partname.Equals(name))
            {
                MeshRenderer render = pick.GetComponent<MeshRenderer>();
                mr.Add(render);
            }
        }
        return mr;
    }

    /// <summary>
    /// Hashes the UTF-16 (Encoding.Unicode) bytes of the string with MD5. Each of the 16 hash bytes
    /// becomes two lowercase hex digits, giving a 32-character name used for cached thumbnail
    /// files.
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

    /// <summary>
    /// Coroutine that loads a thumbnail from the local cache when a file named after the URL's MD5
    /// exists, and from the network otherwise. It then calls onSuccess with the texture, or onFail
    /// on any error.
    /// </summary>
    protected virtual IEnumerator<WWW> LoadImgUrl(string url, string name, GameObject obj, Action<GameObject, Texture> onSuccess, System.Action onFail)
    {
        string localImg = mLocalImagePath + GetMD5(url) + ".jpg";
        string localUrl = "file:///" + localImg;
        WWW www = null;

        if (System.IO.File.Exists(localImg))
        {
            // Load From Local Cache
            www = new WWW(localUrl);
        }
        else
        {
            // Load From Net URL 
            www = new WWW(url);
        }

        // Yielding the WWW suspends the coroutine until the request completes.
        yield return www;
        if (www != null && www.isDone && string.IsNullOrEmpty(www.error))
        {
            Texture2D texture = www.texture;
            // Store To Local File
            if (!System.IO.File.Exists(localImg))
            {
                byte[] bytes = texture.EncodeToPNG();
                System.IO.FileStream file = System.IO.File.Open(localImg, System.IO.FileMode.Create);
                System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
                writer.Write(bytes);
                file.Close();
            }

            if (onSuccess != null)
            {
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

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the children stay in place and the index
    /// loop reaches each of them.
    /// </summary>
    protected virtual void RefreshPartsPanel()
    {
        if (mPartPanel != null)
        {
            int cnt = mPartPanel.transform.childCount;
            for (int i = 0; i < cnt; ++i)
            {
                GameObject.Destroy(mPartPanel.transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Replaces the thumbnails with one TextureCell per material of the part. Each cell carries the
    /// part name, material name and type that the TextureCell click handler needs, and its image
    /// loads in its own coroutine.
    /// </summary>
    protected virtual void RefreshMaterialPanel(MaterialData.PartData part)
    {
        if (mTexturePanel != null)
        {
            int cnt = mTexturePanel.transform.childCount;
            for (int i = 0; i < cnt; ++i)
            {
                GameObject.Destroy(mTexturePanel.transform.GetChild(i).gameObject);
            }
        }

        for (int j = 0; j < part.mats.Count; j++)
        {
            GameObject obj = Instantiate<GameObject>(m_TextureObj);
            obj.transform.parent = mTexturePanel.transform;
            obj.transform.localScale = new Vector3(1, 1, 1);
            var cell = obj.GetComponent<TextureCell>();
            if (cell != null)
            {
                cell.partname = part.name;
                cell.matname = part.mats[j].name;
                cell.type = part.type;
            }

            StartCoroutine(LoadImgUrl(part.mats[j].img, part.mats[j].name, obj, (GameObject targetobj, Texture texture) =>
            {
                if (targetobj == null)
                {
                    return;
                }
                targetobj.GetComponent<RawImage>().texture = texture;
                targetobj.SetActive(true);
            }, () =>
            {
                MixDebug.LogError("Download Error!");
            }));
        }
    }

    /// <summary>
    /// Stores the chosen part for the picked item and lists that part's materials; idx must be a
    /// valid index into m_LoadData.parts.
    /// </summary>
    public virtual void OnPartsClick(int idx)
    {
        mDefaultMatIdx[m_PickedItemId] = idx;
        RefreshMaterialPanel(m_LoadData.parts[idx]);
    }

    public virtual void OnCancelModelPanel()
    {
        SelectPanel.SetActive(false);
    }

    /// <summary>
    /// Lookups under the main panel; the sliders are the Slider components on HeightPanel and
    /// LightPanel.
    /// </summary>
    public virtual Transform getMain_HeightPanel()
    {
        if (mMainPanel != null)
        {
            return mMainPanel.transform.Find("HeightPanel");
        }

        return null;
    }

    public virtual Transform getMain_LightPanel()
    {
        if (mMainPanel != null)
        {
            return mMainPanel.transform.Find("LightPanel");
        }

        return null;
    }

    public virtual Slider getMain_HeightSlider()
    {
        Transform p = getMain_HeightPanel();
        if (p != null)
        {
            return p.GetComponent<Slider>();
        }

        return null;
    }

    public virtual Slider getMain_LightSlider()
    {
        Transform p = getMain_LightPanel();
        if (p != null)
        {
            return p.GetComponent<Slider>();
        }

        return null;
    }

    /// <summary>
    /// Lookups under the select panel, by fixed paths below FunPanel.
    /// </summary>
    public virtual Transform getSelect_ObjImage()
    {
        if (mSelectPanel != null)
        {
            return mSelectPanel.transform.Find("FunPanel/Image");
        }

        return null;
    }

    public virtual Transform getSelect_ObjName()
    {
        if (mSelectPanel != null)
        {
            return mSelectPanel.transform.Find("FunPanel/Name");
        }

        return null;
    }

    public virtual Transform getSelect_ObjCategory()
    {
        if (mSelectPanel != null)
        {
            return mSelectPanel.transform.Find("FunPanel/Cate");
        }

        return null;
    }

    public virtual Transform getSelect_SwitchPanel()
    {
        if (mSelectPanel != null)
        {
            return mSelectPanel.transform.Find("FunPanel/SwitchPanel");
        }

        return null;
    }

    public virtual Transform getSelect_ModelPanel()
    {
        if (mSelectPanel != null)
        {
            return mSelectPanel.transform.Find("FunPanel/ModelPanel");
        }

        return null;
    }

    /// <summary>
    /// Container whose children are the scene-switch text rows; OnSwitchModel scrolls it and reads
    /// the row text.
    /// </summary>
    public virtual Transform getSelect_SwitchMoveable()
    {
        if (mSelectPanel != null)
        {
            return mSelectPanel.transform.Find("FunPanel/SwitchPanel/Scroll View/Viewport/MarkView/Content");
        }

        return null;
    }

    public virtual Transform getSelect_FavoriteBtn()
    {
        if (mSelectPanel != null)
        {
            return mSelectPanel.transform.Find("FunPanel/BtnPanel/Favorite");
        }

        return null;
    }

    /// <summary>
    /// Lookups under the filter panel's Container, one child per catalogue panel.
    /// </summary>
    public virtual Transform getFilter_HomePanel()
    {
        if (mFilterPanel != null)
        {
            return mFilterPanel.transform.Find("Container/HomePanel");
        }

        return null;
    }

    public virtual Transform getFilter_CategoryPanel()
    {
        if (mFilterPanel != null)
        {
            return mFilterPanel.transform.Find("Container/CategoryPanel");
        }

        return null;
    }

    public virtual Transform getFilter_SpacePanel()
    {
        if (mFilterPanel != null)
        {
            return mFilterPanel.transform.Find("Container/SpacePanel");
        }

        return null;
    }

    public virtual Transform getFilter_StylePanel()
    {
        if (mFilterPanel != null)
        {
            return mFilterPanel.transform.Find("Container/StylePanel");
        }

        return null;
    }

    public virtual Transform getFilter_VendorPanel()
    {
        if (mFilterPanel != null)
        {
            return mFilterPanel.transform.Find("Container/VendorPanel");
        }

        return null;
    }

    public virtual Transform getFilter_BrandPanel()
    {
        if (mFilterPanel != null)
        {
            return mFilterPanel.transform.Find("Container/BrandPanel");
        }

        return null;
    }

    public virtual Transform getFilter_FavoritePanel()
    {
        if (mFilterPanel != null)
        {
            return mFilterPanel.transform.Find("Container/FavoritePanel");
        }

        return null;
    }

    public virtual Transform getFilterFav_ContentView()
    {
        Transform favoritePanel = getFilter_FavoritePanel();
        if (favoritePanel != null)
        {
            return favoritePanel.transform.Find("ContentsView");
        }

        return null;
    }

    public virtual Transform getFilterHome_SearchPanel()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("SearchView");
        }

        return null;
    }

    public virtual Transform getFilterHome_SearchMask()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("MaskPanel");
        }

        return null;
    }

    public virtual Transform getFilterHome_SearchClose()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/SearchInput/Close");
        }

        return null;
    }

    public virtual Transform getFilterHome_SearchPlaceHolder()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/SearchInput/PlaceHolder");
        }

        return null;
    }

    public virtual Transform getFilterHome_SearchFavorite()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/SearchInput/Favorite");
        }

        return null;
    }

    /// <summary>
    /// Returns null when the home panel or its search input is missing; Update relies on that to
    /// keep retrying.
    /// </summary>
    public InputField getFilterHome_SearchInput()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            Transform searchInput = home.transform.Find("Head/SearchInput");
            if (searchInput != null)
            {
                return searchInput.GetComponent<InputField>();
            }

            return null;
        }

        return null;
    }

    public virtual Transform getFilterHome_ContentView()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("ContentsView");
        }

        return null;
    }

    public virtual Transform getFilterHome_CategoryHead()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/Groups/Category/Select");
        }

        return null;
    }

    public virtual Transform getFilterHome_CategoryHeadTitle()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/Groups/Category/Name");
        }

        return null;
    }

    public virtual Transform getFilterHome_SpaceHead()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/Groups/Space/Select");
        }

        return null;
    }

    public virtual Transform getFilterHome_SpaceHeadTitle()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/Groups/Space/Name");
        }

        return null;
    }

    public virtual Transform getFilterHome_StyleHead()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/Groups/Style/Select");
        }

        return null;
    }

    public virtual Transform getFilterHome_StyleHeadTitle()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/Groups/Style/Name");
        }

        return null;
    }

    public virtual Transform getFilterHome_VendorHead()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/Groups/Vendor/Select");
        }

        return null;
    }

    public virtual Transform getFilterHome_VendorHeadTitle()
    {
        Transform home = getFilter_HomePanel();
        if (home != null)
        {
            return home.transform.Find("Head/Groups/Vendor/Name");
        }

        return null;
    }

    public virtual Transform getFilterCategory_ContentView()
    {
        Transform cate = getFilter_CategoryPanel();
        if (cate != null)
        {
            return cate.transform.Find("ContentsView");
        }

        return null;
    }

    public virtual Transform getFilterCategory_Title()
    {
        Transform cate = getFilter_CategoryPanel();
        if (cate != null)
        {
            return cate.transform.Find("Head/Title");
        }

        return null;
    }

    public virtual Transform getFilterCategory_Reset()
    {
        Transform cate = getFilter_CategoryPanel();
        if (cate != null)
        {
            return cate.transform.Find("Head/Reset");
        }

        return null;
    }

    public virtual Transform getFilterSpace_ContentView()
    {
        Transform space = getFilter_SpacePanel();
        if (space != null)
        {
            return space.transform.Find("ContentsView");
        }

        return null;
    }

    public virtual Transform getFilterSpace_Title()
    {
        Transform space = getFilter_SpacePanel();
        if (space != null)
        {
            return space.transform.Find("Head/Title");
        }

        return null;
    }

    public virtual Transform getFilterSpace_Reset()
    {
        Transform space = getFilter_SpacePanel();
        if (space != null)
        {
            return space.transform.Find("Head/Reset");
        }

        return null;
    }

    public virtual Transform getFilterStyle_ContentView()
    {
        Transform style = getFilter_StylePanel();
        if (style != null)
        {
            return style.transform.Find("ContentsView");
        }

        return null;
    }

    public virtual Transform getFilterStyle_Title()
    {
        Transform style = getFilter_StylePanel();
        if (style != null)
        {
            return style.transform.Find("Head/Title");
        }

        return null;
    }

    public virtual Transform getFilterStyle_Reset()
    {
        Transform style = getFilter_StylePanel();
        if (style != null)
        {
            return style.transform.Find("Head/Reset");
        }

        return null;
    }

    public virtual Transform getFilterVendor_SearchPanel()
    {
        Transform vendor = getFilter_VendorPanel();
        if (vendor != null)
        {
            return vendor.transform.Find("SearchView");
        }

        return null;
    }

    public virtual Transform getFilterVendor_SearchMask()
    {
        Transform vendor = getFilter_VendorPanel();
        if (vendor != null)
        {
            return vendor.transform.Find("MaskPanel");
        }

        return null;
    }

    public virtual Transform getFilterVendor_SearchClose()
    {
        Transform vendor = getFilter_VendorPanel();
        if (vendor != null)
        {
            return vendor.transform.Find("Head/SearchInput/Close");
        }

        return null;
    }

    public virtual Transform getFilterVendor_SearchPlaceHolder()
    {
        Transform vendor = getFilter_VendorPanel();
        if (vendor != null)
        {
            return vendor.transform.Find("Head/SearchInput/PlaceHolder");
        }

        return null;
    }

    /// <summary>
    /// Vendor counterpart of getFilterHome_SearchInput, with the same null behaviour.
    /// </summary>
    public InputField getFilterVendor_SearchInput()
    {
        Transform vendor = getFilter_VendorPanel();
        if (vendor != null)
        {
            Transform searchInput = vendor.transform.Find("Head/SearchInput");
            if (searchInput != null)
            {
                return searchInput.GetComponent<InputField>();
            }

            return null;
        }

        return null;
    }

    public virtual Transform getFilterVendor_ContentView()
    {
        Transform vendor = getFilter_VendorPanel();
        if (vendor != null)
        {
            return vendor.transform.Find("ContentsView");
        }

        return null;
    }

    public virtual Transform getFilterVendor_Reset()
    {
        Transform vendor = getFilter_VendorPanel();
        if (vendor != null)
        {
            return vendor.transform.Find("Head/Reset");
        }

        return null;
    }

    public virtual Transform getFilterBrand_ContentView()
    {
        Transform brand = getFilter_BrandPanel();
        if (brand != null)
        {
            return brand.transform.Find("ContentsView");
        }

        return null;
    }

    public virtual Transform getFilterBrand_Title()
    {
        Transform brand = getFilter_BrandPanel();
        if (brand != null)
        {
            return brand.transform.Find("Head/Title");
        }

        return null;
    }

    /// <summary>
    /// Lookups under the detect panel for the scanning animation, notice, labels and confirm
    /// buttons.
    /// </summary>
    public virtual Transform getDetect_Phone()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("DetectUI/Phone");
        }

        return null;
    }

    public virtual Transform getDetect_Notice()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("DetectUI/Notice");
        }

        return null;
    }

    public virtual Transform getDetect_NoticeText()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("DetectUI/Notice/Text");
        }

        return null;
    }

    public virtual Transform getDetect_UseLast()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("DetectUI/UseLast");
        }

        return null;
    }

    public virtual Transform getDetect_Detect()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("DetectUI/DetectText");
        }

        return null;
    }

    public virtual Transform getDetect_Scan()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("DetectUI/ScanText");
        }

        return null;
    }

    public virtual Transform getDetect_DetectUI()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("DetectUI");
        }

        return null;
    }

    public virtual Transform getDetect_ConfirmUI()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("ConfirmUI");
        }

        return null;
    }

    public virtual Transform getDetect_Title()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("Title");
        }

        return null;
    }

    public virtual Transform getDetect_ConfirmDelete()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("ConfirmUI/Delete/Text");
        }

        return null;
    }

    public virtual Transform getDetect_ConfirmOK()
    {
        if (mDetectPanel != null)
        {
            return mDetectPanel.transform.Find("ConfirmUI/OK/Text");
        }

        return null;
    }

    /// <summary>
    /// Hides the move hint and records that a move gesture happened, so OnEndObject can advance
    /// tutorial step 1.
    /// </summary>
    public override void OnMoveObject(Transform obj, AttachType type)
    {
        base.OnMoveObject(obj, type);
        transform.Find("Portrait/UIPanel/GuidePanel/MoveBackground").gameObject.SetActive(false);
        m_GuideGesture = 1;
    }

    /// <summary>
    /// Hides the rotate hint and records a rotate gesture, used by OnEndObject for tutorial step 2.
    /// </summary>
    public override void OnRotateObject(Transform obj, AttachType type)
    {
        base.OnRotateObject(obj, type);
        transform.Find("Portrait/UIPanel/GuidePanel/RotateBackground").gameObject.SetActive(false);
        m_GuideGesture = 2;
    }

    /// <summary>
    /// When the gesture that just ended matches the current step, the step advances: a move at step
    /// 1 sets 2 and starts the rotate hint, and a rotate at step 2 sets 3 and starts the tap hint.
    /// The gesture is reset to -1 so it counts only once.
    /// </summary>
    public override void OnEndObject(Transform obj, Vector3 pos, AttachType type)
    {
        base.OnEndObject(obj, pos, type);

        int step = CoreConfig.GetOne().GetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG);
        if (m_GuideGesture == 1 && step == 1)
        {
            m_GuideGesture = -1;
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG, 2);
            onRotate();
        }
        if (m_GuideGesture == 2 && step == 2)
        {
            m_GuideGesture = -1;
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG, 3);
            onClickModel();
        }
    }

    /// <summary>
    /// Last gesture seen by the tutorial: 1 for move, 2 for rotate, -1 once consumed, 0 before any.
    /// </summary>
    protected int m_GuideGesture = 0;

    /// <summary>
    /// Holds the most recent tutorial tween. No code in this class sets it back to null, so
    /// InitGuidePanel starts at most one tween; later hints are started from OnEndObject.
    /// </summary>
    protected Tween m_tween;
    /// <summary>
    /// Bobs mSingleMovePanel 80 units up and back every 1.2 s, looping forever; SetAutoKill(false)
    /// keeps the tween alive after each cycle.
    /// </summary>
    protected virtual void onMove()
    {
        transform.Find("Portrait/UIPanel/GuidePanel/MoveBackground").gameObject.SetActive(true);
        float itemY = mSingleMovePanel.transform.localPosition.y + 80;
        float dourationY = 1.2f;
        m_tween = mSingleMovePanel.transform.DOLocalMoveY(itemY, dourationY).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
    }

    /// <summary>
    /// Shows the rotate hint and moves mDoubleRotatePanel back and forth toward an x 60 units right
    /// of mSingleMovePanel's local x, looping every 1.2 s.
    /// </summary>
    protected virtual void onRotate()
    {
        transform.Find("Portrait/UIPanel/GuidePanel/RotateBackground").gameObject.SetActive(true);
        float itemX = mSingleMovePanel.transform.localPosition.x + 60;
        float durationX = 1.2f;
        m_tween = mDoubleRotatePanel.transform.DOLocalMoveX(itemX, durationX).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
    }

    /// <summary>
    /// Shows the tap hint and pulses mClickModelPanel to 1.2 times its size and back every 0.8 s.
    /// </summary>
    protected virtual void onClickModel()
    {
        transform.Find("Portrait/UIPanel/GuidePanel/ClickBackground").gameObject.SetActive(true);
        float scaleItem = 1.2f;
        float scaleduration = 0.8f;
        m_tween = mClickModelPanel.transform.DOScale(scaleItem, scaleduration).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
    }

    /// <summary>
    /// Step -1 means the tutorial has not started: the mask and the pulsing add-model prompt are
    /// shown until closeMaskPanel moves on to step 1.
    /// </summary>
    protected virtual void InitAddPanel()
    {
        int step = CoreConfig.GetOne().GetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG);
        if (step == -1)
        {
            transform.Find("Portrait/UIPanel/MaskPanel").gameObject.SetActive(true);
            mAddModelPanel.SetActive(true);
            float scaleItem = 1.2f;
            float scaleduration = 0.8f;
            mAddModelPanel.transform.DOScale(scaleItem, scaleduration).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        }
    }

    /// <summary>
    /// Starts the hint for the current step (1 move, 2 rotate, 3 tap), but only when a restore
    /// model exists and no tutorial tween has been created yet.
    /// </summary>
    protected virtual void InitGuidePanel()
    {
        if (GetModel(true) == null)
        {
            return;
        }

        int step = CoreConfig.GetOne().GetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG);
        if (step == 1)
        {
            if (m_tween == null)
            {
                onMove();
            }
        }
        else if (step == 2)
        {
            if (m_tween == null)
            {
                onRotate();
            }
        }
        else if (step == 3)
        {
            if (m_tween == null)
            {
                onClickModel();
            }
        }
    }

    /// <summary>
    /// Shows the pulsing copy prompt over the mask; closeMaskPanel dismisses it at step 4.
    /// </summary>
    protected virtual void onCopyPanel()
    {
        Transform copyModelPanel = transform.Find("Portrait/UIPanel/GuidePanel/Copy");
        copyModelPanel.gameObject.SetActive(true);
        float scaleItem = 1.2f;
        float scaleduration = 0.8f;
        copyModelPanel.transform.DOScale(scaleItem, scaleduration).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);

        transform.Find("Portrait/UIPanel/MaskPanel").gameObject.SetActive(true);
    }

    /// <summary>
    /// Advances the tutorial on each mask tap: -1 to 1 (hides the add prompt and starts the move
    /// hint if a model exists), 4 to 5 (copy prompt to enter prompt), 5 to 6 (enter prompt to
    /// change-model prompt), and 6 to 7 (hides the last prompt and the mask). Any other step does
    /// nothing.
    /// </summary>
    public virtual void closeMaskPanel()
    {
        int step = CoreConfig.GetOne().GetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG);
        if (step == -1)
        {
            mAddModelPanel.SetActive(false);
            transform.Find("Portrait/UIPanel/MaskPanel").gameObject.SetActive(false);
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG, 1);
            if (GetModel(true) != null)
            {
                InitGuidePanel();
            }
        }
        else if (step == 4)
        {
            transform.Find("Portrait/UIPanel/GuidePanel/Copy").gameObject.SetActive(false);
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG, 5);
            Transform enterpanel = transform.Find("Portrait/UIPanel/GuidePanel/Enter");
            enterpanel.gameObject.SetActive(true);
            float scaleItem = 1.2f;
            float scaleduration = 0.8f;
            enterpanel.transform.DOScale(scaleItem, scaleduration).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
        }
        else if (step == 5)
        {
            transform.Find("Portrait/UIPanel/GuidePanel/Enter").gameObject.SetActive(false);
            Transform modelpanel = transform.Find("Portrait/UIPanel/GuidePanel/ChangeModel");
            modelpanel.gameObject.SetActive(true);
            float scaleItem = 1.2f;
            float scaleduration = 0.8f;
            modelpanel.transform.DOScale(scaleItem, scaleduration).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG, 6);
        }
        else if (step == 6)
        {
            transform.Find("Portrait/UIPanel/GuidePanel/ChangeModel").gameObject.SetActive(false);
            transform.Find("Portrait/UIPanel/MaskPanel").gameObject.SetActive(false);
            CoreConfig.GetOne().SetTeacherFlag((int)TechFlag.DIY_VIEW_FLAG, 7);
        }
    }
}
