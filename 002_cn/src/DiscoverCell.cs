/*
 * Fills one discovery-list row from JSON. InitCell turns the data into an AlbumItem, writes the
 * title, subtitle and category, starts a cached thumbnail load, and hooks the row's button. A
 * single-finger tap on that button opens the album detail page for the stored item.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using HeritableEnum;

// 自定义cell，当做模板
public class DiscoverCell : Tacticsoft.TableViewCell
{
    [SerializeField]
    private AlbumItem m_Data;

    /// <summary>
    /// 首次实例化
    /// </summary>
    /// <param name="data">数据</param>
    public override void InitCell(JsonData data)
    {
        base.InitCell(data);

        // The base class decides through needReinit whether the row must be rebuilt. When it is
        // false, the earlier content and listener stay as they are.
        if (!needReinit)
            return;

        m_Data = new AlbumItem(data);

        var titleText = transform.Find("Content/Title").GetComponent<Text>();
        titleText.text = m_Data.title;

        var detailText = transform.Find("Content/Detail").GetComponent<Text>();
        detailText.text = m_Data.subtitle;

        var categoryText = transform.Find("Content/Image/Text").GetComponent<Text>();
        categoryText.text = m_Data.category;

        LLOptions options = new LLOptions();
        options.onImageLoad = OnThumbnail;
        // The cache life is 5 * 24 * 3600 = 432000 seconds, which is five days.
        options.setUseFile(true).setUseCache(true).setCacheLife(5 * 24 * 3600);
        LeanLoader.load(m_Data.image, options);

        var button = GetComponentInChildren<Button>();
        button.onClick.AddListener(OnObjectClick);
    }

    void OnEnable()
    {
    }

    void OnObjectClick()
    {
        // 两根及以上手指按下，属于操作冲突，放弃处理
        if (Input.touchCount > 1)
            return;

        // 打开专辑
        var page = (AlbumDetailPage)MixUIManager.GetOne().NewPage(MixPageTag.AlbumDetailPage);
        // The album is handed to the detail page before the page is pushed.
        page.m_AlbumInfo = m_Data;
        MixUIManager.GetOne().PushPage(page);
    }

    void OnThumbnail(Texture2D tex)
    {
        var img = transform.Find("Content/Thumbnail").GetComponent<RawImage>();
        img.texture = tex;
    }
}
