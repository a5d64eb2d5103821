/*
 * Shows the discover feed. Awake creates a table view from a prefab, sizes it under the navigation
 * bar, sets the title, records the current site tag and loads at once through Refresh. Refresh
 * points the table at the album list URL and reloads it.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class DiscoverPage : BasePage
{
    public DiscoverCell m_CellPrefab;

    UITableView m_TableView;

    // Use this for initialization
    public override void Awake()
    {
        float width = GetComponent<RectTransform>().sizeDelta.x;
        // 188 units come off the height while the table starts at y -88, so another 100 units stay
        // free below it. Example: a page 1136 high gets a table 948 high that spans from 88 to
        // 1036.
        float height = GetComponent<RectTransform>().sizeDelta.y - 188;

        // 创建列表
        string path = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
        GameObject tableObj = Instantiate(Resources.Load(path)) as GameObject;
        m_TableView = tableObj.GetComponent<UITableView>();
        m_TableView.m_CellPrefab = m_CellPrefab;
        m_TableView.m_DoubleCell = false;
        m_TableView.m_ReqUrl = string.Empty;
        // Ten rows per request, with single cells, 20 units of top padding and 20 units between
        // rows.
        m_TableView.m_ReqNum = 10;
        m_TableView.transform.SetParent(transform, false);
        m_TableView.transform.SetSiblingIndex(0);

        var rect = m_TableView.GetComponent<RectTransform>();
        rect.anchoredPosition3D = new Vector3(0, -88, 0);
        rect.sizeDelta = new Vector2(width, height);
        m_TableView.gameObject.SetActive(true);
        m_TableView.GetComponentInChildren<VerticalLayoutGroup>().padding.top = 20;
        m_TableView.GetComponentInChildren<VerticalLayoutGroup>().spacing = 20;

        // 标题
        var title = transform.Find("NavigationBar/Title").GetComponent<Text>();
        title.text = MultiLang.text("tab/discover");

        mSiteTag = CoreConfig.GetOne().V.Site;   // loaded for this site: the first OnEnable does not load it again
        // Loads right away in Awake; the table already exists here, so the null check in Refresh
        // passes.
        Refresh();
    }

    public override void Update()
    {
        base.Update();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void Refresh()
    {
        string url = CoreConfig.HomeUrl + "/app/api/albumlist?" + CoreConfig.GetOne().ApiCommonParams();
        // Skips the reload when Awake has not yet built the table.
        if (m_TableView != null)
        {
            m_TableView.m_ReqUrl = url;
            m_TableView.Refresh();
        }
    }
}
