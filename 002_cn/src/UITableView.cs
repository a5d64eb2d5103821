/*
 * Drives a paged, server-backed scrolling list. Awake makes this object the TableView's data
 * source and creates the centre and footer loading spinners. Refresh clears all state and requests
 * page 1, and LoadMore adds each returned page to m_ItemList and reloads the table. More pages are
 * requested when the last row becomes visible or scrolling reaches the end; while the footer
 * spinner is active, no second request starts. m_NoMore stops paging once a short or empty page
 * arrives, and the no-data and error panels show the result of each request.
 */
using System.Collections.Generic;
using Tacticsoft;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class UITableView:MonoBehaviour, ITableViewDataSource
{
    public string m_ReqUrl = string.Empty;
    /// <summary>
    /// Sent as the page size in count; a page that returns exactly this many items means more may
    /// follow.
    /// </summary>
    public int m_ReqNum = 10;
    public TableViewCell m_CellPrefab;
    /// <summary>
    /// When true, each row shows two items, so the row count is half the item count, rounded up.
    /// </summary>
    public bool m_DoubleCell = false;
    public List<JsonData> m_ItemList = new List<JsonData>();
    private Transform m_NoDataPanel;
    private Transform m_ErrorPanel;
    /// <summary>
    /// The 1-based page to request next; it advances only after a successful response with data.
    /// </summary>
    private int m_Page = 1;
    private LoadingPanel m_LoadingFooter;
    private LoadingPanel m_LoadingCenter;
    private TableView m_TableView;
    private bool m_NoMore;
    /// <summary>
    /// Counts Refresh calls; a response to a request sent before the latest Refresh is dropped.
    /// </summary>
    private int m_Generation;

    void Awake()
    {
        m_NoDataPanel = transform.Find("NoDataPanel");
        m_ErrorPanel = transform.Find("ErrorPanel");

        string _path = CoreConfig.GetOne().getPageLoadPath(PageTag.LoadingFooter);
        GameObject loading =  Instantiate(Resources.Load(_path)) as GameObject;
        m_LoadingFooter = loading.GetComponentInChildren<LoadingPanel>();
        // Passing false to SetParent keeps the prefab's local layout instead of its world
        // position, and the spinner is then pinned at the anchor origin.
        m_LoadingFooter.transform.SetParent(this.transform,false);
        RectTransform rect = m_LoadingFooter.GetComponent<RectTransform>();
        rect.anchoredPosition3D = new Vector3(0, 0, 0);
        // The footer starts hidden; while it is active, a paging request is in flight.
        m_LoadingFooter.gameObject.SetActive(false);

        _path = CoreConfig.GetOne().getPageLoadPath(PageTag.LoadingCenter);
        loading =  Instantiate(Resources.Load(_path)) as GameObject;
        m_LoadingCenter = loading.GetComponentInChildren<LoadingPanel>();
        m_LoadingCenter.transform.SetParent(this.transform, false);
        rect = m_LoadingCenter.GetComponent<RectTransform>();
        rect.anchoredPosition3D = new Vector3(0, 0, 0);

        m_TableView = GetComponentInChildren<TableView>();
        m_TableView.dataSource = this;
        m_TableView.onCellVisibilityChanged.AddListener((int row, bool isVisible) => {
            TableViewCellVisibilityChanged(row,isVisible);
        });
        m_TableView.onScrollEnd.AddListener(()=>{
            TableViewScrollToEnd();
        });
    }

    void OnEnable()
    {
        // Sets the localised texts of the empty and error panels each time the view is enabled.
        // Missing child objects are skipped, but both panels must exist from Awake.
        var _miniTitle = m_NoDataPanel.Find("Title");
        var _miniDetail = m_NoDataPanel.Find("Detail");
        var _title = m_ErrorPanel.Find("Title");
        var _detail = m_ErrorPanel.Find("Detail");
        var _retry = m_ErrorPanel.Find("Retry");
        var _retryText = m_ErrorPanel.Find("Retry/Text");

        if(_miniTitle != null)
        {
            _miniTitle.GetComponent<Text>().text = MultiLang.text("show/no-data-found");
        }
        if(_miniDetail != null)
        {
            _miniDetail.GetComponent<Text>().text = MultiLang.text("show/showrm-search-desc");
        }
        if(_title != null)
        {
            _title.GetComponent<Text>().text = MultiLang.text("show/connection-problem");
        }
        if(_detail != null)
        {
            _detail.GetComponent<Text>().text = MultiLang.text("show/showrm-error-desc");
        }
        if(_retryText != null)
        {
            _retryText.GetComponent<Text>().text = MultiLang.text("show/retry");
        }
        if(_retry != null)
        {
            _retry.GetComponent<Image>().color = MixGoSDKMain.GetOne().ActiveColor;
        }
    }

    public void Refresh()
    {
        m_Generation++;
        m_Page = 1;
        m_NoMore = false;
        m_ItemList.Clear();
        // Reloading with the emptied list clears the visible rows before the first page arrives.
        m_TableView.ReloadData();
        m_NoDataPanel.gameObject.SetActive(false);
        m_ErrorPanel.gameObject.SetActive(false);
        m_LoadingCenter.gameObject.SetActive(true);
        LoadMore();
    }

    public void RefreshViewsOnly()
    {
        m_TableView.ReloadData();
        if(m_ItemList.Count == 0)
        {
            // Marks the list finished so that scrolling an empty view doesn't trigger a fetch.
            m_NoMore = true;
            m_NoDataPanel.gameObject.SetActive(true);
        }
    }

    private int getRows()
    {
        int _rows = 0;
        if(m_DoubleCell)
        {
             // Ceiling of half the item count; for example, 5 items give 2 + 1 = 3 rows.
             _rows = m_ItemList.Count / 2 + m_ItemList.Count % 2;
        }
        else
        {
            _rows = m_ItemList.Count;
        }
        return _rows;
    }

    private void LoadMore()
    {
        // Page and count are appended with '&', so m_ReqUrl is expected to already carry a query
        // string.
        string url = m_ReqUrl +"&page="+m_Page +"&count="+m_ReqNum;
        int generation = m_Generation;
        HttpProxy.SendRequest<ModelBase>(url,(int status, string msg, ModelBase data)=>
        {
            // A page of the list as it was before a later Refresh; the newer request answers instead.
            if(generation != m_Generation)
            {
                return;
            }
            // Both spinners are hidden for every outcome of a current request, which also lets the
            // next paging request start.
            m_LoadingCenter.gameObject.SetActive(false);
            m_LoadingFooter.gameObject.SetActive(false);
            MixGoUtils.DebugLog("SingHome LoadMore() Done");
            if(status == (int)MixGoError.OK)
            {
                m_ErrorPanel.gameObject.SetActive(false);
                if(data.rawdata == null)
                {
                    MixDebug.LogError("Empty Raw Data!");
                    return;
                }
 
                JsonData dataitems = data.rawdata;

                if(dataitems.Count > 0)
                {
                    for(int i = 0;i < dataitems.Count; i++)
                    {
                        m_ItemList.Add(dataitems[i]);
                    }
                    // With m_ReqNum at 10, a page of 10 items keeps paging on and a page of 7
                    // marks the end.
                    if(dataitems.Count == m_ReqNum)
                    {
                        m_NoMore = false;
                    }
                    else
                    {
                        m_NoMore = true;
                    }
                    m_NoDataPanel.gameObject.SetActive(false);
                    m_TableView.ReloadData();
                }
                else
                {
                    // An empty page ends paging; the no-data panel appears only if nothing was
                    // loaded before.
                    m_NoMore = true;
                    if(m_ItemList.Count == 0)
                    {
                        m_NoDataPanel.gameObject.SetActive(true);
                    }
                }
                m_Page++;
            }
            else if(status == (int)MixGoError.Unauthorized)
            {
                MixGoSDKMain.GetOne().Logout();
            }
            else if(status == (int)MixGoError.KickOut)
            {
                msg = MultiLang.text("login/kickout");
                MessageDialog.Show(MultiLang.text("warning/title"),MultiLang.text("login/kickout"),()=>{
                    MixGoSDKMain.GetOne().Logout();
                });
            }
            else
            {
                // m_Page is not advanced on failure, so the next attempt requests the same page
                // again.
                m_ErrorPanel.gameObject.SetActive(true);
            }
        });
    }

    public int GetNumberOfRowsForTableView (TableView tableView)
    {
        return getRows();
    }
 
    public float GetHeightForRowInTableView (TableView tableView, int row)
    {
        // Every row has the same height: the prefab's UIElement value if it has one, else the
        // prefab's rect height.
        UIElement _uiElement = m_CellPrefab.GetComponent<UIElement>();
        if (_uiElement)
            return _uiElement.getValue();

        return (m_CellPrefab.transform as RectTransform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView (TableView tableView, int row)
    {
        // The reuse identifier includes the row, so a cell is reused only for the same row index.
        TableViewCell cell = tableView.GetReusableCell(m_CellPrefab.reuseIdentifier + row);
        if (cell == null)
            cell = GameObject.Instantiate(m_CellPrefab);
        if(m_DoubleCell)
        {
            // Row r shows items 2r and 2r+1. With 5 items, row 2 gets item 4 on the left and no
            // right item, since index 5 is past the last index 4.
            int index = 2 * row;
            JsonData leftData = m_ItemList[index];
            JsonData rightData = null;
            index++;
            if(index <= m_ItemList.Count - 1)
            {
                rightData = m_ItemList[index];
            }
            cell.InitDoubleCell(leftData,rightData);
            cell.gameObject.SetActive(true);
        }
        else
        {
            JsonData data = m_ItemList[row];
            cell.InitCell(data);
            cell.gameObject.SetActive(true);
        }
        return cell;
    }

    public void TableViewCellVisibilityChanged(int row, bool isVisible)
    {
        if(isVisible)
        {
            TableViewCell cell = m_TableView.GetCellAtRow(row);
            cell.NotifyBecameVisible();

            if(!m_NoMore)
            {
                // Only the last row triggers paging, and row > 2 keeps lists of three rows or
                // fewer from loading on first display.
                if(row >= getRows() -1 && row > 2)
                {
                    // An active footer means a request is already running, so no second one is
                    // sent.
                    if(m_LoadingFooter.isActiveAndEnabled == false)
                    {
                        m_LoadingFooter.gameObject.SetActive(true);
                        LoadMore();
                    }
                }
            }
        }
    }

    public void TableViewScrollToEnd()
    {
        if(!m_NoMore)
        {
            if(m_LoadingFooter.isActiveAndEnabled == false)
            {
                // Requires at least two rows, so reaching the end of a near-empty list doesn't
                // fetch.
                if(getRows() > 1)
                {
                    m_LoadingFooter.gameObject.SetActive(true);
                    LoadMore();
                }
            }
        }
    }
}
