/*
 * Fills a two-item table row with vendor tiles built from JSON. Each tile gets a localised title
 * from MultiLang_Prefix plus the vendor name, a check mark when its id matches the shared
 * m_SelectItem, and a thumbnail loaded asynchronously through LeanLoader with file caching. A tap
 * stores the tapped vendor in the static m_SelectItem and reports it through the static OnClick,
 * with 0 for left and 1 for right. ClearAll resets both statics.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class VendorCell:Tacticsoft.TableViewCell
{
    private GameObject m_LeftObject;
    private GameObject m_RightObject;
    private VendorItem m_LeftData = null;
    private VendorItem m_RightData = null;
    public string MultiLang_Prefix = "vendor/cell/";
    /// <summary>
    /// Static, so every cell shares one selection; a cell shows it only the next time it is
    /// initialised.
    /// </summary>
    public static VendorItem m_SelectItem = null;
    public static System.Action<int,VendorItem> OnClick;
    public override void InitDoubleCell(JsonData leftData, JsonData rightData)
    {
        base.InitDoubleCell(leftData, rightData);
        // Skips rebuilding the tiles when the base call leaves needReinit false.
        if(!needReinit)
        {
            return;
        }
        m_LeftObject = transform.Find("Left").gameObject;
        m_RightObject = transform.Find("Variable/Right").gameObject;
        // A null left item hides the whole row.
        if(leftData == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            m_LeftData = new VendorItem(leftData);
            m_LeftObject.SetActive(true);
            Transform _title = m_LeftObject.transform.Find("Title");
            _title.GetComponent<Text>().text = MultiLang.text(MultiLang_Prefix+m_LeftData.name);
            if(m_SelectItem != null && m_SelectItem.id == m_LeftData.id)
            {
                Transform _left_check = m_LeftObject.transform.Find("Check");
                _left_check.gameObject.SetActive(true);
            }
            else
            {
                // The check is cleared explicitly because the same cell object can be
                // reinitialised with different data.
                Transform _left_check = m_LeftObject.transform.Find("Check");
                _left_check.gameObject.SetActive(false);
            }
            Transform _left_thumbnail = m_LeftObject.transform.Find("Thumbnail");
            if(m_LeftData.image != string.Empty)
            {
                // The thumbnail stays hidden until its texture arrives; an empty image string
                // leaves it as it was.
                _left_thumbnail.gameObject.SetActive(false);
                LLOptions _option = new LLOptions();
                _option.onImageLoad = OnLeftThumbnail;
                _option.setUseFile(true).setUseCache(true).setCacheLife(432000);//5days
                LeanLoader.load(m_LeftData.image,_option);
            }
        }
        if(rightData == null)
        {
            // The right tile is hidden for the unpaired last item of an odd-length list.
            m_RightObject.SetActive(false);
        }
        else
        {
            m_RightData = new VendorItem(rightData);
            m_RightObject.SetActive(true);
            Transform _title = m_RightObject.transform.Find("Title");
            _title.GetComponent<Text>().text = MultiLang.text(MultiLang_Prefix+m_RightData.name);
            if(m_SelectItem != null && m_SelectItem.id == m_RightData.id)
            {
                Transform _right_check = m_RightObject.transform.Find("Check");
                _right_check.gameObject.SetActive(true);
            }
            else
            {
                Transform _right_check = m_RightObject.transform.Find("Check");
                _right_check.gameObject.SetActive(false);
            }
            Transform _right_thumbnail = m_RightObject.transform.Find("Thumbnail");
            if(m_RightData.image != string.Empty)
            {
                _right_thumbnail.gameObject.SetActive(false);
                LLOptions _option = new LLOptions();
                _option.onImageLoad = OnRightThumbnail;
                _option.setUseFile(true).setUseCache(true).setCacheLife(432000);//5days
                LeanLoader.load(m_RightData.image,_option);
            }
        }
    }

    void OnEnable()
    {

    }
    void OnDestroy()
    {
        
    }
    public void OnLeftObjectClick()
    {
        // Taps made with more than one finger are ignored and change no selection.
        if(Input.touchCount > 1)
        {
            return;
        }
        // Check marks update only when cells are reinitialised, for example when the table is
        // reloaded.
        m_SelectItem = m_LeftData;
        if(OnClick != null)
        {
            OnClick(0,m_LeftData);
        }
    }
    public void OnRightObjectClick()
    {
        if(Input.touchCount > 1)
        {
            return;
        }
        m_SelectItem = m_RightData;
        if(OnClick != null)
        {
            OnClick(1,m_RightData);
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
    /// <summary>
    /// Called by the loader with the downloaded or cached texture; shows the thumbnail that
    /// InitDoubleCell hid.
    /// </summary>
    private void OnLeftThumbnail(Texture2D tex)
    {
       Transform _img_transform = m_LeftObject.transform.Find("Thumbnail");
       RawImage _thumb = _img_transform.GetComponent<RawImage>();
       _thumb.texture = tex;
       _thumb.gameObject.SetActive(true);
    }
    private void OnRightThumbnail(Texture2D tex)
    {
       Transform _img_transform = m_RightObject.transform.Find("Thumbnail");
       RawImage _thumb = _img_transform.GetComponent<RawImage>();
       _thumb.texture = tex;
       _thumb.gameObject.SetActive(true);
    }
}
