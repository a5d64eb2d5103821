/*
 * Fills a row with two brand entries. Each entry shows a translated title, a check mark when it
 * matches the shared selected brand, and a cached thumbnail loaded asynchronously. The selection
 * and the click callback are static, so every brand row shares them. A click records the selection
 * and reports side 0 or 1 with the item.
 */
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;
using LitJson;
using System;

public class BrandCell : TableViewCell
{
    /// <summary>
    /// Shared across rows so the check mark follows the choice as rows are reused. It is matched by
    /// id, not by reference.
    /// </summary>
    public static BrandItem m_SelectItem = null;
    private GameObject m_LeftObject;
    private GameObject m_RightObject;
    private BrandItem m_LeftData;
    private BrandItem m_RightData;

    public static System.Action<int ,BrandItem> OnClick;

    public string MultiLang_Prefix = "brand/cell/";


    public override void InitDoubleCell(JsonData leftData, JsonData rightData)
    {
        base.InitDoubleCell(leftData, rightData);
        // Both sides are bound to the same objects as before, so the existing labels, check marks
        // and images are kept.
        if (!needReinit) return;

        m_LeftObject = transform.Find("Left").gameObject;
        m_RightObject = transform.Find("Variable/Right").gameObject;

        //左半
        if (leftData == null)
        {
            // A missing left item hides the whole row, not just the left half. The right half
            // below is still filled in.
            gameObject.SetActive(false);
        }
        else
        {
            
            m_LeftData = new BrandItem(leftData);
            m_LeftObject.SetActive(true);

            // The translation key is the prefix plus the lower-cased name; for example, name "Foo"
            // gives "brand/cell/foo".
            m_LeftObject.transform.Find("Title").GetComponent<Text>().text = MultiLang.text(MultiLang_Prefix + m_LeftData.name.ToLower());
            if (m_SelectItem != null && m_SelectItem.id == m_LeftData.id)
            {
                m_LeftObject.transform.Find("Check").gameObject.SetActive(true);
            }
            else
            {
                m_LeftObject.transform.Find("Check").gameObject.SetActive(false);
            }
            // The thumbnail stays hidden until OnLeftThumbnail receives the texture. With an empty
            // image string, the loader is not called.
            if (m_LeftData.image != string.Empty)
            {
                m_LeftObject.transform.Find("Thumbnail").gameObject.SetActive(false);
                LLOptions op = new LLOptions();
                op.onImageLoad = OnLeftThumbnail;
                op.setUseFile(true).setUseCache(true).setCacheLife(432000);
                LeanLoader.load(m_LeftData.image, op);
            }
        }

        //右半
        if (rightData == null)
        {
            m_RightObject.SetActive(false);
        }
        else
        {
            m_RightData = new BrandItem(rightData);
            m_RightObject.SetActive(true);

            m_RightObject.transform.Find("Title").GetComponent<Text>().text = MultiLang.text(MultiLang_Prefix + m_RightData.name.ToLower());
            if (m_SelectItem != null && m_SelectItem.id == m_RightData.id)
            {
                m_RightObject.transform.Find("Check").gameObject.SetActive(true);
            }
            else
            {
                m_RightObject.transform.Find("Check").gameObject.SetActive(false);
            }
            if (m_RightData.image != string.Empty)
            {
                m_RightObject.transform.Find("Thumbnail").gameObject.SetActive(false);
                LLOptions op = new LLOptions();
                op.onImageLoad = OnRightThumbnail;
                op.setUseFile(true).setUseCache(true).setCacheLife(432000);
                LeanLoader.load(m_RightData.image, op);
            }
        }
    }

    void OnEnable ()
    {
        
    }

    void OnDestroy ()
    {
		
    }

    public void OnLeftObjectClick()
    {
        // Taps are ignored while more than one finger touches the screen.
        if(Input.touchCount > 1) {
            return;
        }
        // The selection is stored before notifying, so a listener reading m_SelectItem sees the
        // new choice.
        m_SelectItem = m_LeftData;
        if (OnClick != null)
        {
            OnClick(0, m_LeftData);
        }
    }

    public void OnRightObjectClick()
    {
        if(Input.touchCount > 1) {
            return;
        }
        m_SelectItem = m_RightData;
        if (OnClick != null)
        {
            OnClick(1, m_RightData);
        }
    }

    /// <summary>
    /// Unlike ClearAll, this keeps the OnClick listener.
    /// </summary>
    public static void ClearSelectItem()
    {
        m_SelectItem = null;
    }

    public static void ClearAll()
    {
        m_SelectItem = null;
        OnClick = null;
    }

    //左画像
    void OnLeftThumbnail(Texture2D tex)
    {
        // Runs when the loader delivers the texture. It finds the Thumbnail child again and
        // reveals it.
        RawImage img = m_LeftObject.transform.Find("Thumbnail").GetComponent<RawImage>();
        img.texture = tex;
        img.gameObject.SetActive(true);
    }

    //右画像
    void OnRightThumbnail(Texture2D tex)
    {
        RawImage img = m_RightObject.transform.Find("Thumbnail").GetComponent<RawImage>();
        img.texture = tex;
        img.gameObject.SetActive(true);
    }

}
