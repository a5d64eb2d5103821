/*
 * Shows a brand's logo, description and a two-column table of its products below a 178-unit
 * header. The table is created at runtime, and Refresh fills it from the brand API half a second
 * after Start. Tapping a product opens its detail page, and the time spent there is reported
 * through RequestDot, as the album page does. The logo loads asynchronously into a RawImage, and
 * the previous texture is freed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 品牌详情主界面
/// </summary>
public class BrandDetailPage : BasePage
{
    public BrandItem m_BrandInfo;

    public ObjectCell m_CellPrefab;
    public UITableView m_TableView;

    public BrandDetailPage()
    {

    }

    public override void Start()
    { 
        //新建view
        RectTransform rtr;
        float width = (GetComponent<RectTransform>().sizeDelta.x);
        // Worked: a page 1334 tall gives a table 1156 tall, placed 178 units down.
        float height = (GetComponent<RectTransform>().sizeDelta.y - 178);
        string viewpath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
        GameObject view = GameObject.Instantiate(Resources.Load(viewpath)) as GameObject;
        m_TableView = view.GetComponent<UITableView>();
        m_TableView.m_CellPrefab = m_CellPrefab;
        m_TableView.m_DoubleCell = true;
        m_TableView.m_ReqUrl = string.Empty;
        m_TableView.m_ReqNum = 20;
        m_TableView.transform.SetParent(this.transform, false);
        // Index 1 keeps the table behind the children that come after it while leaving the first
        // child below it.
        m_TableView.transform.SetSiblingIndex(1);
        rtr = m_TableView.GetComponent<RectTransform>();
        rtr.anchoredPosition3D = new Vector3(0.0f, -178.0f, 0f);
        rtr.sizeDelta = new Vector2(width, height);
        m_TableView.gameObject.SetActive(true);

        transform.Find("Panel2/Text").GetComponent<Text>().text = MultiLang.text("brand/title");
        // The title key is built from the lower-case brand name, e.g. "Foo" looks up
        // "brand/cell/foo".
        transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("brand/cell/"+m_BrandInfo.name.ToLower());
        transform.Find("Panel/Scroll/Viewport/Content/Description").GetComponent<Text>().text = m_BrandInfo.desc;

        // Descriptions shorter than 250 characters turn off vertical scrolling of the description
        // area.
        if(m_BrandInfo.desc.Length < 250)
        {
            transform.Find("Panel/Scroll").GetComponentInChildren<ScrollRect>().vertical = false;
        }

        LLOptions options = new LLOptions();
        options.onImageLoad = OnImage;
        // The cache life 5 * 24 * 3600 = 432000 is the number of seconds in five days.
        options.setUseFile(true).setUseCache(true).setCacheLife(5 * 24 * 3600);
        LeanLoader.load(m_BrandInfo.image, options);
        
        // OnClick is static and shared by all ObjectCells, so this page's handler replaces any
        // earlier one until OnDestory clears it.
        ObjectCell.OnClick = (pos, item) =>
        {
            // view_count is a string, incremented locally, e.g. "9" becomes "10"; int.Parse throws
            // on a non-numeric value.
            int count = int.Parse(item.view_count) + 1;
            item.view_count = "" + count;

            //点击进入该商品的详情页面
            ProductDetailPage page = MixUIManager.GetOne().NewPage(MixPageTag.ProductDetailPage) as ProductDetailPage;
            page.m_ItemInfo = item;

            page.OnEnterEvent = () =>
            {
                MixUIManager.GetOne().setTimeStamp(Time.fixedTime);
            };
            page.OnBackEvent = () =>
            {
                // Fixed time elapsed since the detail page's OnEnterEvent stored the stamp.
                float time = Time.fixedTime - MixUIManager.GetOne().getTimeStamp();

                //发送点击请求
                CoreConfig.GetOne().RequestDot(3, int.Parse(item.id), "brand", time, null);
            };

            MixDebug.Log("info:" + item.meta_type);
            MixUIManager.GetOne().PushPage(page);
        };

        /// 加载数据
        Invoke("Refresh", 0.5f);
    }

    public override void OnDestory()
    {
        base.OnDestory();
        ObjectCell.m_SelectItem = null;
        ObjectCell.OnClick = null;
    }
    /// <summary>
    /// 刷新数据
    /// </summary>
    public override void Refresh()
    {
        if (m_TableView != null)
        {
            // Fetches this brand's items; until this runs, the table's request URL is empty.
            string apiUrl = CoreConfig.HomeUrl + "/app/api/brand?id=" + m_BrandInfo.id + CoreConfig.GetOne().ApiCommonParams();
            m_TableView.m_ReqUrl = apiUrl;
            m_TableView.Refresh();
        }
    }

    private void OnImage(Texture2D tex)
    {
        RawImage logo = transform.Find("Panel/Logo").GetComponent<RawImage>();
        // The old texture is destroyed before it is replaced, so repeated loads free the earlier
        // logo; allowDestroyingAssets is true.
        if (logo.texture != null)
        {
            DestroyImmediate(logo.texture, true);
        }
        logo.texture = tex;
    }

    public void OpenWebsite()
    {
        
    }
}
