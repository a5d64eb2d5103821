/*
 * Shows two items side by side in one table row, built either from JSON in InitDoubleCell or from
 * ready-made items passed to InitViews. Each side shows its flags, title, brand and a cached
 * thumbnail. A missing left item hides the whole row, while a missing right item hides only the
 * right half. Outside edit mode, a tap stores the item in the static m_SelectItem and raises the
 * static OnClick with 0 for left or 1 for right. In edit mode, a tap toggles a check sprite that
 * IsLeftChecked and IsRightChecked read back.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using HeritableEnum;

// 自定义cell，当做模板
public class ObjectCell : Tacticsoft.TableViewCell
{
    /// <summary>
    /// Static, so every ObjectCell shares it. It holds the item from the last tap in any row, and
    /// OnClick has one subscriber list for all cells.
    /// </summary>
    public static ItemInfo m_SelectItem = null;
    public static Action<int, ItemInfo> OnClick;

    public Sprite m_CheckImage;
    public Sprite m_UncheckImage;

    [SerializeField]
    public ItemInfo m_LeftData;
    [SerializeField]
    public ItemInfo m_RightData;
    public GameObject m_LeftObject;
    public GameObject m_RightObject;

    bool m_EditMode = false;

    public void InitViews(ItemInfo leftData, ItemInfo rightData)
    {
        m_LeftData = leftData;
        m_RightData = rightData;
        // Looked up here and kept for SetEditMode, the click handlers and the thumbnail callbacks,
        // which all need InitViews to have run first.
        m_LeftObject = transform.Find("Left").gameObject;
        m_RightObject = transform.Find("Variable/Right").gameObject;

        // 需要隐藏空的cell
        if (m_LeftData == null)
        {
            // The whole row is hidden, but the right-side code below still runs.
            gameObject.SetActive(false);
        }
        else
        {
            m_LeftObject.SetActive(true);

            Transform new_obj = transform.Find("Left/New");
            Transform _3d_obj = transform.Find("Left/3D");
            Transform top_obj = transform.Find("Left/Top");

            if (top_obj != null)
                top_obj.gameObject.SetActive(m_LeftData.is_Top);
            if (new_obj != null)
                new_obj.gameObject.SetActive(m_LeftData.is_New && (top_obj == null || !m_LeftData.is_Top));

            if (_3d_obj != null)
                _3d_obj.gameObject.SetActive(m_LeftData.is_3D);

            var titleText = m_LeftObject.transform.Find("Title").GetComponent<Text>();
            titleText.text = m_LeftData.title;

            var brandText = m_LeftObject.transform.Find("Brand").GetComponent<Text>();
            brandText.text = m_LeftData.brand_name;

            if (m_LeftData.image_urls.Count > 0)
            {
                // item captures the data at request time. The callback applies the texture only if
                // m_LeftData is still that item, so a download that finishes after the cell is
                // refilled cannot paint over the newer thumbnail.
                ItemInfo item = m_LeftData;
                LLOptions options = new LLOptions();
                options.onImageLoad = (tex) => { if (m_LeftData == item) OnLeftThumbnail(tex); };
                // The cache life is 5 * 24 * 3600 = 432000 seconds, which is five days.
                options.setUseFile(true).setUseCache(true).setCacheLife(5 * 24 * 3600);
                LeanLoader.load(m_LeftData.image_urls[0], options);
            }
        }

        // 需要隐藏空的cell
        if (m_RightData == null)
        {
            m_RightObject.SetActive(false);
        }
        else
        {
            m_RightObject.SetActive(true);

            Transform new_obj = transform.Find("Variable/Right/New");
            Transform _3d_obj = transform.Find("Variable/Right/3D");
            Transform top_obj = transform.Find("Variable/Right/Top");

            if (top_obj != null)
                top_obj.gameObject.SetActive(m_RightData.is_Top);
            if (new_obj != null)
                new_obj.gameObject.SetActive(m_RightData.is_New && (top_obj == null || !m_RightData.is_Top));

            if (_3d_obj != null)
                _3d_obj.gameObject.SetActive(m_RightData.is_3D);

            var titleText = m_RightObject.transform.Find("Title").GetComponent<Text>();
            titleText.text = m_RightData.title;

            var brandText = m_RightObject.transform.Find("Brand").GetComponent<Text>();
            brandText.text = m_RightData.brand_name;

            if (m_RightData.image_urls.Count > 0)
            {
                ItemInfo item = m_RightData;
                LLOptions options = new LLOptions();
                // Uses the same stale-load check as the left side, against m_RightData.
                options.onImageLoad = (tex) => { if (m_RightData == item) OnRightThumbnail(tex); };
                options.setUseFile(true).setUseCache(true).setCacheLife(5 * 24 * 3600);
                LeanLoader.load(m_RightData.image_urls[0], options);
            }
        }
    }

    /// <summary>
    /// 首次实例化
    /// </summary>
    /// <param name="data">数据</param>
    public override void InitDoubleCell(JsonData leftData, JsonData rightData)
    {
        base.InitDoubleCell(leftData, rightData);

        // When the base class reports no rebuild, the existing items and views stay as they are.
        if (!needReinit)
            return;

        {
            // Null JSON becomes a null item, which makes InitViews hide that side.
            m_LeftData = leftData != null ? new ItemInfo(leftData) : null;
            m_RightData = rightData != null ? new ItemInfo(rightData) : null;
            // 初始化UI
            InitViews(m_LeftData, m_RightData);
        }
    }

	void OnEnable()
	{
	}

    public void OnLeftObjectClick()
    {
        // 两根及以上手指按下，属于操作冲突，放弃处理
        if (Input.touchCount > 1)
            return;

        if (m_EditMode)
        {
            if (IsLeftChecked())
            {
                var image = m_LeftObject.transform.Find("Check").GetComponent<Image>();
                image.sprite = m_UncheckImage;
            }
            else
            {
                var image = m_LeftObject.transform.Find("Check").GetComponent<Image>();
                image.sprite = m_CheckImage;
            }
        }
        else
        {
            // Stored before OnClick is raised, so subscribers can read ObjectCell.m_SelectItem as
            // well as the argument.
            m_SelectItem = m_LeftData;
            if (OnClick != null)
                OnClick.Invoke(0, m_LeftData);
        }
    }

    public void OnRightObjectClick()
    {
        // 两根及以上手指按下，属于操作冲突，放弃处理
        if (Input.touchCount > 1)
            return;

        if (m_EditMode)
        {
            if (IsRightChecked())
            {
                var image = m_RightObject.transform.Find("Check").GetComponent<Image>();
                image.sprite = m_UncheckImage;
            }
            else
            {
                var image = m_RightObject.transform.Find("Check").GetComponent<Image>();
                image.sprite = m_CheckImage;
            }
        }
        else
        {
            m_SelectItem = m_RightData;
            if (OnClick != null)
                OnClick.Invoke(1, m_RightData);
        }
    }

    private void OnLeftThumbnail(Texture2D tex)
    {
        var img = m_LeftObject.transform.Find("Thumbnail").GetComponent<RawImage>();
        img.texture = tex;
    }
    private void OnRightThumbnail(Texture2D tex)
    {
        var img = m_RightObject.transform.Find("Thumbnail").GetComponent<RawImage>();
        img.texture = tex;
    }

    public bool IsLeftChecked()
    {
        var image = m_LeftObject.transform.Find("Check").GetComponent<Image>();
        return image.sprite == m_CheckImage;
    }

    public bool IsRightChecked()
    {
        var image = m_RightObject.transform.Find("Check").GetComponent<Image>();
        return image.sprite == m_CheckImage;
    }

    public void SetEditMode(bool edit)
    {
        m_EditMode = edit;
        // Both check images are looked up on every call, so m_LeftObject and m_RightObject must
        // already have been set by InitViews.
        var leftCheck = m_LeftObject.transform.Find("Check").GetComponent<Image>();
        var rightCheck = m_RightObject.transform.Find("Check").GetComponent<Image>();
        if (m_EditMode)
        {
            leftCheck.enabled = true;
            rightCheck.enabled = true;
            // Entering edit mode resets both sides to unchecked.
            leftCheck.sprite = m_UncheckImage;
            rightCheck.sprite = m_UncheckImage;
        }
        else
        {
            // Leaving edit mode only hides the images; the sprites keep their state for the
            // Is...Checked methods.
            leftCheck.enabled = false;
            rightCheck.enabled = false;
        }
    }
}
