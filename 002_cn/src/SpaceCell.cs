/*
 * Shows one space entry in a table: Chinese and English names, a check mark when it matches the
 * shared selection, and an asynchronously loaded thumbnail. A click stores the item as the static
 * selection and passes it to the static OnClick handler. Check marks are only set during InitCell,
 * so other cells update when they are next initialized.
 */
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using LitJson;
using System;

/// <summary>
/// Space Cell class.
/// </summary>

public class SpaceCell : TableViewCell
{

    private SpaceItem m_Data;
	/// <summary>
	/// Shared by every cell and matched by id, so a separately parsed item with the same id still
	/// shows as checked.
	/// </summary>
	public static SpaceItem m_SelectItem = null;

	public static Action<SpaceItem> OnClick;

    public override void InitCell(JsonData  data)
    {
        base.InitCell(data);
        if (!this.needReinit)
			return;

        //parse item
        m_Data = new SpaceItem(data);

        this.transform.Find("Panel/cn").GetComponent<Text>().text = m_Data.cn_name;
        this.transform.Find("Panel/en").GetComponent<Text>().text = m_Data.en_name;

		// 是否是选中项
		if (m_SelectItem != null && m_SelectItem.id == m_Data.id) {
			transform.Find("Panel/Check").gameObject.SetActive(true);
		}else{
			transform.Find("Panel/Check").gameObject.SetActive(false);
		}

        SpaceItem item = m_Data;
        LLOptions options = new LLOptions();
        // The load is ignored if the cell was given a different item before it finished.
        options.onImageLoad = (tex) => { if (m_Data == item) this.OnThumbnail(tex); };
        options.setUseFile(true).setUseCache(true).setCacheLife(5 * 24 * 3600);
        LeanLoader.load(m_Data.pic, options);
    }

    void OnEnable()
    {
    }

    void OnDestroy()
    {
    }

    public void OnObjectClick()
    {
        if (Input.touchCount > 1)
            return;

		// The selection is stored before the handler runs, so the handler already sees the new
		// m_SelectItem.
		m_SelectItem = m_Data;

		if (OnClick != null) 
		{
			OnClick (m_Data);
		}
    }

	public static void ClearSelectItem()
    {
        m_SelectItem = null;
    }

	public static void ClearAll(){
		m_SelectItem = null;
		OnClick = null;
	}

	private void OnThumbnail(Texture2D tex)
	{
		RawImage image = transform.Find("Panel/Thumbnail").GetComponent<RawImage>();
		image.texture = tex;
	}
}
