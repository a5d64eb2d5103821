/*
 * Lists a vendor's dealers. Awake builds a table view from a prefab below the 88-unit navigation
 * bar, leaves its request URL empty and schedules Refresh for half a second later. Refresh builds
 * the seller URL from m_VendorId and reloads the table. OnEnable writes the localized title and
 * empty-state text, and OpenWebsite opens the buy link when one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using LitJson;

public class DealerPage : BasePage
{
    public string m_VendorId;
    public string m_BuyWebsite;

    public DealerCell m_CellPrefab;

    UITableView m_TableView;

    // Use this for initialization
    public override void Awake()
    {
        float width = GetComponent<RectTransform>().sizeDelta.x;
        // The 88 units removed here match the -88 y offset below, so the table fills the space
        // under the navigation bar.
        float height = GetComponent<RectTransform>().sizeDelta.y - 88;

        // 创建列表
        string path = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
        GameObject tableObj = Instantiate(Resources.Load(path)) as GameObject;
        m_TableView = tableObj.GetComponent<UITableView>();
        m_TableView.m_CellPrefab = m_CellPrefab;
        m_TableView.m_DoubleCell = false;
        // The URL stays empty until Refresh supplies the seller URL; each request asks for 20
        // rows.
        m_TableView.m_ReqUrl = string.Empty;
        m_TableView.m_ReqNum = 20;
        m_TableView.transform.SetParent(transform, false);
        // Sibling index 0 makes the table the first child, so the page's other children draw over
        // it.
        m_TableView.transform.SetSiblingIndex(0);

        var rect = m_TableView.GetComponent<RectTransform>();
        rect.anchoredPosition3D = new Vector3(0, -88, 0);
        rect.sizeDelta = new Vector2(width, height);
        m_TableView.gameObject.SetActive(true);
        m_TableView.GetComponentInChildren<VerticalLayoutGroup>().padding.top = 20;

        // Hides the buy panel when no buy link is set, matching the check in OpenWebsite.
        if (m_BuyWebsite == string.Empty)
            transform.Find("BuyPanel").gameObject.SetActive(false);

        // m_VendorId is read when Refresh runs 0.5 s from now, not during Awake.
        Invoke("Refresh", 0.5f);
    }

    public override void Update()
    {
    }

    public override void OnEnable()
    {
        var title = transform.Find("NavigationBar/Title").GetComponent<Text>();
        title.text = MultiLang.text("dealers/dealers");

        var empty = transform.Find("NoDataPanel/Title").GetComponent<Text>();
        empty.text = MultiLang.text("dealers/empty");
    }

    public override void Refresh()
    {
        string url = CoreConfig.HomeUrl + "/app/api/seller?id=" + m_VendorId + CoreConfig.GetOne().ApiCommonParams();
        // Skips the reload when Awake has not yet created the table.
        if (m_TableView != null)
        {
            m_TableView.m_ReqUrl = url;
            m_TableView.Refresh();
        }
    }

    public void OpenWebsite()
    {
        if (m_BuyWebsite != string.Empty)
            Application.OpenURL(m_BuyWebsite);
    }
}
