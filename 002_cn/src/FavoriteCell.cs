/*
 * Fills one row of a two-column favorites table from a pair of JSON items, where position 0 is the
 * left slot and any other value is the right. For each side it shows a localized title and a
 * downloaded or not-downloaded icon on the Add button. It also sets the favorite toggle from
 * CoreConfig and starts an asynchronous thumbnail load. Clicks on an item, its Add button or its
 * Fav button go to static callbacks, which receive the cell, the item and the position. The
 * download-bar and loading-indicator methods are then driven by that same position.
 */
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using LitJson;
using System;

/// <summary>
/// Favorite Row
/// </summary>
public class FavoriteCell : TableViewCell
{
    //------------------------------------
    protected GameObject m_LeftObject;
    /// <summary>
    /// Slot roots, looked up again on every rebuild. The right slot lives under the Variable child.
    /// </summary>
    protected GameObject m_RightObject;
    /// <summary>
    /// Parsed item per slot. When a slot's JSON is null, the previous value stays. Thumbnail
    /// callbacks compare against these to drop results for an item that is no longer shown.
    /// </summary>
    protected ItemInfo m_LeftData;
    protected ItemInfo m_RightData;
    //------------------------------------

    public static Action<FavoriteCell,ItemInfo,int> OnAddClick = null;
    /// <summary>
    /// These are static, so one handler serves every cell until ClearAll resets all three. The int
    /// argument is the slot position.
    /// </summary>
    public static Action<FavoriteCell,ItemInfo,int> OnFavClick = null;
    public static Action<FavoriteCell,ItemInfo,int> OnItemClick = null;

    //-------------Multi Lang----------
    public string MultiLang_Prefix = "favorite/cell/";
    //-------------------------------

    public override void InitDoubleCell(JsonData leftData,JsonData rightData)
	{
        base.InitDoubleCell(leftData,rightData);
		// After the base call, a false needReinit skips the whole rebuild below, including the
		// thumbnail loads.
		if (!this.needReinit)
			return;

        m_LeftObject = this.transform.Find("Left").gameObject;
        m_RightObject = this.transform.Find("Variable/Right").gameObject;

        // A missing left item deactivates the entire row, yet the right side is still processed
        // below.
        if (leftData == null)
        {
            this.gameObject.SetActive(false);
        }else{

            m_LeftData = new ItemInfo(leftData);
            m_LeftObject.SetActive(true);

            // The title is a MultiLang key made from the prefix plus the item's title. For
            // example, a title "chair" looks up "favorite/cell/chair".
            m_LeftObject.transform.Find("Panel/Title").GetComponent<Text>().text = MultiLang.text(MultiLang_Prefix + m_LeftData.title);

            Transform btnLeftAdd = this.getCellAddBtn(0);
            Transform btnLeftFav = this.getCellFavBtn(0);

            Transform m_NonDownloadIcon = btnLeftAdd.Find("NonDownloadIcon");
            Transform m_DownloadedIcon = btnLeftAdd.Find("DownloadedIcon");

            CheckButton m_FavBtn = btnLeftFav.GetComponent<CheckButton>();
            // Download state is looked up by image_id, while favorite state is looked up by id.
            bool isDownloaded = CoreConfig.GetOne().IsModelLoaded(m_LeftData.image_id);
            bool isFavorited = CoreConfig.GetOne().IsFavoritedItem(m_LeftData.id);

            if (isDownloaded)
            {
                m_NonDownloadIcon.gameObject.SetActive(false);
                m_DownloadedIcon.gameObject.SetActive(true);
            }else{
                m_NonDownloadIcon.gameObject.SetActive(true);
                m_DownloadedIcon.gameObject.SetActive(false);

            }

            // A Fav button without a CheckButton keeps whatever state it already shows.
            if (m_FavBtn != null)
            {
                m_FavBtn.CheckedOn = isFavorited;
            }

            // The thumbnail is hidden until the first URL finishes loading. With no URLs, its
            // visibility is left unchanged.
            if (m_LeftData.image_urls.Count > 0)
            {
                m_LeftObject.transform.Find("Thumbnail").gameObject.SetActive(false);
                ItemInfo item = m_LeftData;
                LLOptions options = new LLOptions();
                // The captured item guards recycled cells. If the slot was refilled with a
                // different item before the load completed, the texture is ignored.
                options.onImageLoad = (tex) => { if (m_LeftData == item) this.OnLeftThumbnail(tex); };
                // 5 * 24 * 3600 = 432000, the number of seconds in five days.
                options.setUseFile(true).setUseCache(true).setCacheLife(5 * 24 * 3600);
                LeanLoader.load(m_LeftData.image_urls[0], options);
            }
        }

        // With no right item, only the right slot is hidden, and the left slot stays as filled
        // above.
        if (rightData == null)
        {
            m_RightObject.SetActive(false);
            return;
        }else{

            m_RightData = new ItemInfo(rightData);
            m_RightObject.SetActive(true);

            m_RightObject.transform.Find("Panel/Title").GetComponent<Text>().text = MultiLang.text(MultiLang_Prefix + m_RightData.title);
            Transform btnRightAdd = this.getCellAddBtn(1);
            Transform btnRightFav = this.getCellFavBtn(1);

            Transform m_NonDownloadIcon = btnRightAdd.Find("NonDownloadIcon");
            Transform m_DownloadedIcon = btnRightAdd.Find("DownloadedIcon");

            CheckButton m_FavBtn = btnRightFav.GetComponent<CheckButton>();

            bool isDownloaded = CoreConfig.GetOne().IsModelLoaded(m_RightData.image_id);

            bool isFavorited = CoreConfig.GetOne().IsFavoritedItem(m_RightData.id);


            if (isDownloaded)
            {
                m_NonDownloadIcon.gameObject.SetActive(false);
                m_DownloadedIcon.gameObject.SetActive(true);
            }else{
                m_NonDownloadIcon.gameObject.SetActive(true);
                m_DownloadedIcon.gameObject.SetActive(false);
            }

            if (m_FavBtn != null)
            {
                m_FavBtn.CheckedOn = isFavorited;
            }

            if (m_RightData.image_urls.Count > 0)
            {
                m_RightObject.transform.Find("Thumbnail").gameObject.SetActive(false);
                ItemInfo item = m_RightData;
                LLOptions options = new LLOptions();
                options.onImageLoad = (tex) => { if (m_RightData == item) this.OnRightThumbnail(tex); };
                options.setUseFile(true).setUseCache(true).setCacheLife(5 * 24 * 3600);
                LeanLoader.load(m_RightData.image_urls[0], options);
            }
        }
    }

    void OnEnable()
    {
    }

    #region Button Click Callback
    /// <summary>
    /// Taps are ignored while more than one finger is on the screen, so a multi-touch gesture
    /// doesn't open an item.
    /// </summary>
    public void OnLeftObjectClick()
    {
        if (Input.touchCount > 1)
            return;

        if (OnItemClick != null)
        {
            OnItemClick(this, m_LeftData, 0);
        }
    }

    public void OnRightObjectClick()
    {
        if (Input.touchCount > 1)
            return;

        if (OnItemClick != null)
        {
            OnItemClick(this, m_RightData, 1);
        }

    }

    /// <summary>
    /// Unlike item clicks, Add and Fav clicks are forwarded without the touch-count check.
    /// </summary>
    public void OnLeftAddClick()
    {
        if (OnAddClick != null){
            OnAddClick(this, m_LeftData, 0);
        }
    }

    public void OnRightAddClick(){

        if (OnAddClick != null){
            OnAddClick(this, m_RightData, 1);
        }
    }

    public void OnLeftFavClick()
    {
        if (OnFavClick != null)
        {
            OnFavClick(this, m_LeftData, 0);
        }
    }

    public void OnRightFavClick(){
        if (OnFavClick != null)
        {
            OnFavClick(this, m_RightData,1);
        }
    }
    #endregion

    /// <summary>
    /// Removes every handler. Clicks on any cell then do nothing until new handlers are assigned.
    /// </summary>
    public static void ClearAll(){
        OnAddClick = null;
        OnFavClick = null;
        OnItemClick = null;
    }

    /// <summary>
    /// Puts the slot's Add button into progress mode. Both status icons and the error mark are
    /// hidden, and DownloadBar is shown with an empty fill.
    /// </summary>
    public void OnBeginDownload(int pos)
    {
        Transform btnAdd = this.getCellAddBtn(pos);
        Transform m_NonDownloadIcon = btnAdd.Find("NonDownloadIcon");
        Transform m_DownloadedIcon = btnAdd.Find("DownloadedIcon");
        Transform m_DownloadBarBg = btnAdd.Find("DownloadBar");
        Transform m_DownloadBarError = btnAdd.Find("DownloadBar/Error");
        Image m_DownloadBar = m_DownloadBarBg.GetComponent<Image>();

        m_NonDownloadIcon.gameObject.SetActive(false);
        m_DownloadedIcon.gameObject.SetActive(false);
        m_DownloadBarError.gameObject.SetActive(false);
        m_DownloadBarBg.gameObject.SetActive(true);
        m_DownloadBar.fillAmount = 0;
    }

    //更新下载 ,Progress 
    public void OnUpdateDownload(int pos,float progress)
    {
        // Progress is written straight into fillAmount, so callers pass 0 to 1. For example, 0.4
        // fills 40% of the bar.
        Transform btnAdd = this.getCellAddBtn(pos);
        Transform m_DownloadBarBg = btnAdd.Find("DownloadBar");
        Image m_DownloadBar = m_DownloadBarBg.GetComponent<Image>();
        m_DownloadBar.fillAmount = progress;

    }

    //下载成功
    public void OnDownloadSuccess(int pos)
    {
        // Ends a download by leaving only the downloaded icon visible and hiding the bar and its
        // error mark.
        Transform btnAdd = this.getCellAddBtn(pos);
        Transform m_NonDownloadIcon = btnAdd.Find("NonDownloadIcon");
        Transform m_DownloadedIcon = btnAdd.Find("DownloadedIcon");
        Transform m_DownloadBarBg = btnAdd.Find("DownloadBar");
        Transform m_DownloadBarError = btnAdd.Find("DownloadBar/Error");

        m_NonDownloadIcon.gameObject.SetActive(false);
        m_DownloadedIcon.gameObject.SetActive(true);
        m_DownloadBarError.gameObject.SetActive(false);
        m_DownloadBarBg.gameObject.SetActive(false);
    }

    public void OnDownloadFail(int pos)
    {
        // The bar stays visible with its Error child shown, and the last fill amount is kept.
        Transform btnAdd = this.getCellAddBtn(pos);
        Transform m_NonDownloadIcon = btnAdd.Find("NonDownloadIcon");
        Transform m_DownloadedIcon = btnAdd.Find("DownloadedIcon");
        Transform m_DownloadBarBg = btnAdd.Find("DownloadBar");
        Transform m_DownloadBarError = btnAdd.Find("DownloadBar/Error");

        m_NonDownloadIcon.gameObject.SetActive(false);
        m_DownloadedIcon.gameObject.SetActive(false);
        m_DownloadBarError.gameObject.SetActive(true);
        m_DownloadBarBg.gameObject.SetActive(true);

    }

    /// <summary>
    /// The loading indicator is an optional Image named Loading under the slot root. Slots without
    /// one are skipped, and both begin and end reset its fill to 0.
    /// </summary>
    public void OnBegionLoading(int pos)
    {
        Transform cellRoot = this.getCellRoot(pos);
        Transform loading = cellRoot.Find("Loading");
        if (loading != null)
        {
            Image loadingImg = loading.GetComponent<Image>();
            loadingImg.fillAmount = 0;
        }
    }

    public void OnUpadateLoading(int pos,float progress)
    {
        Transform cellRoot = this.getCellRoot(pos);
        Transform loading = cellRoot.Find("Loading");
        if (loading != null)
        {
            Image loadingImg = loading.GetComponent<Image>();
            loadingImg.fillAmount = progress;
        }
    }

    public void OnEndLoading(int pos)
    {
        Transform cellRoot = this.getCellRoot(pos);
        Transform loading = cellRoot.Find("Loading");
        if (loading != null)
        {
            Image loadingImg = loading.GetComponent<Image>();
            loadingImg.fillAmount = 0;
        }
    }

    //获取根节点，左侧为0， 右侧为1
    public Transform getCellRoot(int pos){

        // Any pos other than 0, not only 1, selects the right slot. The same rule holds for the
        // Add and Fav lookups.
        if (pos == 0)
        {
            return this.transform.Find("Left");
        }
        else
        {
            return this.transform.Find("Variable/Right");
        }
    }

    //获取Add按钮， 左侧为0， 右侧为1
    public Transform getCellAddBtn(int pos){

        if (pos == 0)
        {
            return this.transform.Find("Left/Add");
        }
        else
        {
            return this.transform.Find("Variable/Right/Add");
        }
    }

    public Transform getCellFavBtn(int pos){
        if (pos == 0)
        {
            return this.transform.Find("Left/Fav");
        }else{
            return this.transform.Find("Variable/Right/Fav");
        }
    }

    public void OnLeftThumbnail(Texture2D tex)
    {
        // The thumbnail becomes visible only here, once its texture is set, which undoes the hide
        // done during the rebuild.
        RawImage image = m_LeftObject.transform.Find("Thumbnail").GetComponent<RawImage>();
        image.texture = tex;
        image.gameObject.SetActive(true);
    }

    public void OnRightThumbnail(Texture2D tex)
    {
        RawImage image = m_RightObject.transform.Find("Thumbnail").GetComponent<RawImage>();
        image.texture = tex;
        image.gameObject.SetActive(true);
    }

}
