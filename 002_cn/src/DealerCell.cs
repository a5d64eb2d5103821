/*
 * A dealer row that fills its name, description, phone and location from a SellerItem built from
 * JSON and loads a thumbnail asynchronously. Tapping the profile, the phone or the location opens
 * the dealer's site, a phone call or a map page.
 */
using DG.Tweening;
using LitJson;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 经销商代理商元素
/// </summary>
public class DealerCell : TableViewCell
{
    public SellerItem m_Data;

    public DealerCell() { }

    public override void InitCell(JsonData data)
    {
        base.InitCell(data);

        // The base InitCell decides through needReinit whether the row must be rebuilt; if not,
        // the existing contents and listeners are kept.
        if(!needReinit)
        {
            return;
        }

        m_Data = new SellerItem(data);

        transform.Find("Profile/Name").GetComponent<Text>().text = m_Data.name;
        transform.Find("Profile/Desc").GetComponent<Text>().text = m_Data.desc;
        transform.Find("Contact/Text").GetComponent<Text>().text = m_Data.phone;
        transform.Find("Location/Text").GetComponent<Text>().text = m_Data.location;

        // The arrow is only ever switched on here, never off, when weburl is non-empty.
        if (m_Data.weburl != string.Empty)
        {
            transform.Find("Profile/Arrow").gameObject.SetActive(true);
        }

        // These listeners are added on each rebuild, without removing earlier ones first.
        transform.Find("Profile").GetComponent<Button>().onClick.AddListener(OnProfileClick);
        transform.Find("Contact").GetComponent<Button>().onClick.AddListener(OnPhoneClick);
        transform.Find("Location").GetComponent<Button>().onClick.AddListener(OnLocationClick);

        LLOptions options = new LLOptions();
        options.onImageLoad = OnThumbnail;
        options.setUseFile(true).setUseCache(true).setCacheLife(5 * 24 * 3600);
        // The thumbnail arrives later via OnThumbnail; the cache life equals five days in seconds
        // (432000).
        LeanLoader.load(m_Data.thumb, options);
    }
    
    private void OnThumbnail(Texture2D tex)
    {
        RawImage icon = transform.Find("Profile/Icon").GetComponent<RawImage>();
        icon.texture = tex;
    }

    private void OnProfileClick()
    {
        // This checks for null, whereas the arrow above checks for an empty string.
        if (m_Data.weburl != null)
        {
            WebViewPage view = MixUIManager.GetOne().NewPage(PageTag.WebPage) as WebViewPage;
            view.m_Title = m_Data.name;
            view.m_Site = m_Data.weburl;
            view.m_EnableShare = true;
            MixUIManager.GetOne().PushPage(view);
        }
    }

    void OnPhoneClick()
    {
        // Taps with more than one finger are ignored, as in OnLocationClick.
        if (Input.touchCount > 1)
        {
            return;
        }
        // An empty phone string makes no call.
        if (m_Data.phone != string.Empty)
        {
            MixUIManager.GetOne().OpenPhoneCall(m_Data.phone);
        }
    }
    void OnLocationClick()
    {
        if (Input.touchCount > 1)
        {
            return;
        }
        // Opens the map URL titled with the location text, with sharing turned off, unlike the
        // profile page.
        if (m_Data.mapurl !=  null)
        {
            WebViewPage view = MixUIManager.GetOne().NewPage(PageTag.WebPage) as WebViewPage;
            view.m_Title = m_Data.location;
            view.m_Site = m_Data.mapurl;
            view.m_EnableShare = false;
            MixUIManager.GetOne().PushPage(view);
        }
    }
}
