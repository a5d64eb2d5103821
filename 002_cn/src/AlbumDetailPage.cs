/*
 * Shows one album's items in a two-column table view built at runtime below the navigation bar,
 * and opens a product detail page when a cell is tapped. The data loads half a second after Start,
 * when Refresh points the table at the album API. The viewing time for each product is measured
 * between the detail page's enter and back events and reported through RequestDot.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class AlbumDetailPage : BasePage
{
    public AlbumItem m_AlbumInfo;

    public ObjectCell m_CellPrefab;
    UITableView m_TableView;

    public AlbumDetailPage()
    {

    }

    public override void Start()
    {
        transform.Find("NavigationBar/Title").GetComponent<Text>().text =m_AlbumInfo.title;

        //新建view
        RectTransform rtr;
        float width = (GetComponent<RectTransform>().sizeDelta.x);
        // The table fills the page below the 88-unit bar: a page 1334 tall gives a view 1246 tall
        // placed at y = -88.
        float height = (GetComponent<RectTransform>().sizeDelta.y - 88);
        string viewpath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
        GameObject view = GameObject.Instantiate(Resources.Load(viewpath)) as GameObject;
        m_TableView = view.GetComponent<UITableView>();
        m_TableView.m_CellPrefab = m_CellPrefab;
        m_TableView.m_DoubleCell = true;
        // The URL stays empty until Refresh sets the album endpoint.
        m_TableView.m_ReqUrl = string.Empty;
        m_TableView.m_ReqNum = 20;
        m_TableView.transform.SetParent(this.transform, false);
        // Index 0 draws the table first, behind the page's other children such as the navigation
        // bar.
        m_TableView.transform.SetSiblingIndex(0);
        rtr = m_TableView.GetComponent<RectTransform>();
        rtr.anchoredPosition3D = new Vector3(0.0f, -88.0f, 0f);
        rtr.sizeDelta = new Vector2(width, height);
        m_TableView.gameObject.SetActive(true);
        // OnClick is static and shared by every ObjectCell, so this handler replaces any other
        // page's; OnDestory clears it.
        ObjectCell.OnClick = (pos, item) =>
        {
            // view_count is stored as a string, so "41" becomes "42"; int.Parse throws if the
            // value is not numeric.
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
                // Elapsed fixed time since OnEnterEvent stored the stamp.
                float time = Time.fixedTime - MixUIManager.GetOne().getTimeStamp();

                //发送点击请求
                CoreConfig.GetOne().RequestDot(3, int.Parse(item.id), "album", time, null);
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
    public override void Refresh()
    {
        if (m_TableView !=null)
                {
                string apiUrl = CoreConfig.HomeUrl + "/app/api/album?id=" + m_AlbumInfo.id + CoreConfig.GetOne().ApiCommonParams();
                m_TableView.m_ReqUrl = apiUrl;
                m_TableView.Refresh();
                }
        
    }

}
