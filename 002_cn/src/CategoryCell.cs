/*
 * Fills a single-column row with one category. The row shows a check mark when its id matches the
 * shared selected category, a translated name, and a cached thumbnail from pic1. A click stores
 * the item as the shared selection and passes it to the static OnClick listener.
 */
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using LitJson;
using System;

public class CategoryCell : TableViewCell
{
    public static CategoryItem m_SelectItem = null;
    private CategoryItem m_Data;

    public static System.Action<CategoryItem> OnClick;

    public string MultiLang_Prefix = "category/cell/";


    public override void InitCell(JsonData data)
    {
        base.InitCell(data);

        // Same data object as last time, so the current check mark, name and image are kept.
        if (!needReinit) {
            return;
        }

        m_Data = new CategoryItem(data);

        if (m_SelectItem != null && m_SelectItem.id == m_Data.id)
        {
            transform.Find("Panel/Check").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Panel/Check").gameObject.SetActive(false);
        }

        // Unlike brand rows, the name goes into the key as given, without lower-casing.
        transform.Find("Panel/name").GetComponent<Text>().text = MultiLang.text(MultiLang_Prefix + m_Data.name);

        CategoryItem item = m_Data;
        LLOptions op = new LLOptions();
        op.onImageLoad = (tex) => { if (m_Data == item) OnThumbnail(tex); };
        op.setUseFile(true).setUseCache(true).setCacheLife(432000);
        // The thumbnail is not hidden first, so any earlier texture stays visible until
        // OnThumbnail replaces it.
        LeanLoader.load(m_Data.pic1, op);

    }

    void OnEnable ()
    {
        
    }

    void OnDestroy ()
    {
	
    }

    public void OnObjectClick()
    {
        // Multi-touch taps are ignored, matching the brand rows.
        if(Input.touchCount > 1) {
            return;
        }
        m_SelectItem = m_Data;
        if (OnClick != null)
        {
            OnClick(m_Data);
        }
    }

    public static void ClearSelectItem()
    {
        m_SelectItem = null;
    }


    public static void ClearAll()
    {
        m_SelectItem = null;
        OnClick = null;
    }

    void OnThumbnail(Texture2D tex)
    {
        RawImage img = transform.Find("Panel/Thumbnail").GetComponent<RawImage>();
        img.texture = tex;
    }
}
