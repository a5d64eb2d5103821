/*
 * Shows two categories per table row, each with a localized title and a thumbnail loaded later.
 * InitDoubleCell builds CategoryItem objects from JSON. It hides the whole row when the left side
 * is null, or only the right half when the right side is null, and looks up each title under
 * MultiLang_Prefix plus the category name. OnEnable repeats that lookup each time the cell is
 * enabled. Taps store the category in the static m_SelectItem and raise the static OnClick with 0
 * for left or 1 for right.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using HeritableEnum;

// 自定义cell，当做模板
public class SubsCell : Tacticsoft.TableViewCell
{
    /// <summary>
    /// Key prefix for titles: a category named x is looked up under the key subs/cell/x.
    /// </summary>
    public string MultiLang_Prefix = "subs/cell/";

    GameObject m_LeftObject;
    GameObject m_RightObject;

    [SerializeField]
    CategoryItem m_LeftData;
    [SerializeField]
    CategoryItem m_RightData;

	/// <summary>
	/// Static, so it is shared by all SubsCell instances and holds the last tapped category from
	/// any row.
	/// </summary>
	public static CategoryItem m_SelectItem = null;

    public static Action<int, CategoryItem> OnClick;

    /// <summary>
    /// 首次实例化
    /// </summary>
    /// <param name="data">数据</param>
    public override void InitDoubleCell(JsonData leftData, JsonData rightData)
    {
        base.InitDoubleCell(leftData, rightData);

        if (!needReinit)
            return;

        // Found before the null checks, since the hiding code and the thumbnail callbacks both use
        // them.
        m_LeftObject = transform.Find("Left").gameObject;
        m_RightObject = transform.Find("Variable/Right").gameObject;

        // 需要隐藏空的cell
        if (leftData == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            m_LeftData = new CategoryItem(leftData);
            m_LeftObject.SetActive(true);

            // 填充UI
            var titleText = m_LeftObject.transform.Find("Title").GetComponent<Text>();
            titleText.text = MultiLang.text(MultiLang_Prefix + m_LeftData.name);

            // 填充缩略图
            if (m_LeftData.pic != string.Empty)
            {
                // The thumbnail stays hidden until the image arrives, and OnLeftThumbnail shows it
                // again. When pic is empty, the thumbnail object is left as it is.
                m_LeftObject.transform.Find("Thumbnail").gameObject.SetActive(false);

                LLOptions options = new LLOptions();
                options.onImageLoad = OnLeftThumbnail;
                // The cache life is 5 * 24 * 3600 = 432000 seconds, which is five days.
                options.setUseFile(true).setUseCache(true).setCacheLife(5 * 24 * 3600);
                LeanLoader.load(m_LeftData.pic, options);
            }
        }

        if (rightData == null)
        {
            m_RightObject.SetActive(false);
        }
        else
        {
            m_RightData = new CategoryItem(rightData);
            m_RightObject.SetActive(true);

            // 填充UI
            var titleText = m_RightObject.transform.Find("Title").GetComponent<Text>();
            titleText.text = MultiLang.text(MultiLang_Prefix + m_RightData.name);

            // 填充缩略图
            if (m_RightData.pic != string.Empty)
            {
                m_RightObject.transform.Find("Thumbnail").gameObject.SetActive(false);

                LLOptions options = new LLOptions();
                options.onImageLoad = OnRightThumbnail;
                options.setUseFile(true).setUseCache(true).setCacheLife(5 * 24 * 3600);
                LeanLoader.load(m_RightData.pic, options);
            }
        }
    }

	void OnEnable()
	{
		// Sides without data are skipped, so only halves filled by InitDoubleCell get their titles
		// looked up again.
		if (m_LeftData != null)
		{
			var titleText = transform.Find ("Left/Title").GetComponent<Text> ();
			titleText.text = MultiLang.text (MultiLang_Prefix + m_LeftData.name);
		}

		if (m_RightData != null)
		{
			var titleText = transform.Find ("Variable/Right/Title").GetComponent<Text> ();
			titleText.text = MultiLang.text (MultiLang_Prefix + m_RightData.name);
		}
	}

	public void OnLeftObjectClick()
    {
        // 两根及以上手指按下，属于操作冲突，放弃处理
        if (Input.touchCount > 1)
            return;

		// Set before OnClick is raised, so handlers can read it as well. This cell has no edit
		// mode, so every single-finger tap selects.
		m_SelectItem = m_LeftData;
        if (OnClick != null)
            OnClick.Invoke(0, m_LeftData);
    }

    public void OnRightObjectClick()
    {
        // 两根及以上手指按下，属于操作冲突，放弃处理
        if (Input.touchCount > 1)
            return;

		m_SelectItem = m_RightData;
        if (OnClick != null)
            OnClick.Invoke(1, m_RightData);
    }

    private void OnLeftThumbnail(Texture2D tex)
    {
        var img = m_LeftObject.transform.Find("Thumbnail").GetComponent<RawImage>();
        img.texture = tex;
        // Shows the thumbnail object that was hidden when the load started.
        img.gameObject.SetActive(true);
    }

    private void OnRightThumbnail(Texture2D tex)
    {
        var img = m_RightObject.transform.Find("Thumbnail").GetComponent<RawImage>();
        img.texture = tex;
        img.gameObject.SetActive(true);
    }
}
