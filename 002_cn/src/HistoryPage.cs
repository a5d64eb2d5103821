/*
 * Shows browsing history in a TableView with two items per row, and lets the user delete entries
 * in edit mode. No server request is made: InitLoad, run half a second after Awake, hides the
 * loading panel, points m_List at CoreConfig's shared history list and reloads the table.
 * Deletions remove items from that shared list and call UpdateHistory after each one. The static
 * ObjectCell click handler opens a detail page and reports the time spent on it under the
 * "history" tag.
 */
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HistoryPage : BasePage, ITableViewDataSource {
    //这是你想重用的 cell 的预设
    public ObjectCell m_CellPrefab;

    private TableView m_TableView;
    /// <summary>
    /// Null until InitLoad runs; getRows treats null as zero rows.
    /// </summary>
    private List<ItemInfo> m_List = null;
    private bool m_Edit = false;
    private LoadingPanel m_LoadingCenter = null;

    public override void Awake() {
        //加载 LoadingPageCenter
        var lpath = CoreConfig.GetOne().getPageLoadPath(PageTag.LoadingCenter);
        // The loading panel is parented under this page, given unit scale, centered and shown
        // until InitLoad.
        var loadingObj = Instantiate(Resources.Load(lpath)) as GameObject;
        m_LoadingCenter = loadingObj.GetComponentInChildren<LoadingPanel>();
        m_LoadingCenter.transform.parent = transform;
        m_LoadingCenter.transform.localScale = new Vector3(1, 1, 1);
        var rect = m_LoadingCenter.GetComponent<RectTransform>();
        rect.anchoredPosition3D = new Vector3(0, 0, 0);
        m_LoadingCenter.gameObject.SetActive(true);

        m_TableView = transform.Find("TableViewContainer/TableView").GetComponent<TableView>();
        m_TableView.dataSource = this;
        m_TableView.onCellVisibilityChanged.AddListener((row, isVisible) => { TableViewCellVisibilityChanged(row, isVisible); });
        // Replaces the static ObjectCell handler set by any other page; the string view count is
        // parsed, incremented and stored back, e.g. "7" becomes "8".
        ObjectCell.OnClick = (pos, item) => {
            //增加查看 次数
            var viewCount = int.Parse(item.view_count);
            viewCount += 1;
            item.view_count = "" + viewCount;
            var page = MixUIManager.GetOne().NewPage(MixPageTag.ProductDetailPage) as ProductDetailPage;
            page.m_ItemInfo = item;
            page.OnEnterEvent = () => { MixUIManager.GetOne().setTimeStamp(Time.fixedTime); };
            page.OnBackEvent = () => {
                var sec = Time.fixedTime - MixUIManager.GetOne().getTimeStamp();
                CoreConfig.GetOne().RequestDot(3, int.Parse(item.id), "history", sec);
            };

            MixDebug.Log("info:" + item.meta_type);
            MixUIManager.GetOne().PushPage(page);
        };

        // Loads after half a second, while the loading panel is showing.
        Invoke("InitLoad", 0.5f);
    }

    public override void OnDestory() {
        base.OnDestory();
        // Clears the static click handler and selection so they do not outlive this page.
        ObjectCell.m_SelectItem = null;
        ObjectCell.OnClick = null;
    }
    
    public override void Update() { }
    public override void OnEnable() {
        transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("history/history");
        transform.Find("NoDataPanel/Text").GetComponent<Text>().text = MultiLang.text("history/empty");
        if (m_Edit) {
            transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("history/done");
        } else
            transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("history/delete");
    }

    private void InitLoad() {
        m_LoadingCenter.gameObject.SetActive(false);
        // Uses the shared history list itself, not a copy, and reads its Count directly.
        m_List = CoreConfig.GetOne().V.m_History;
        transform.Find("NoDataPanel").gameObject.SetActive(m_List.Count == 0);
        m_TableView.ReloadData();
    }

    private int getRows() {
        if (m_List == null) {
            return 0;
        }
        // Rounds up: 3 items give 3/2 + 3%2 = 1 + 1 = 2 rows.
        var rows = m_List.Count / 2 + m_List.Count % 2;
        return rows;
    }

    //编辑模式切换
    public void OnEditClick() {
        // Leaving edit mode removes each checked item and calls UpdateHistory once per removed
        // item. The row count is fixed before any removal.
        if (m_Edit) {
            bool ischange = false;
            var rows = getRows();
            for (int i = 0; i < rows; i++) {
                var cell = m_TableView.GetCellAtRow(i) as ObjectCell;
                // Rows with no ObjectCell from GetCellAtRow are skipped, so their items stay and
                // their cells keep edit mode.
                if (cell == null)
                    continue;
                if (cell.IsLeftChecked()) {
                    ischange = true;
                    m_List.Remove(cell.m_LeftData);
                    CoreConfig.GetOne().UpdateHistory();
                }
                if (cell.IsRightChecked()) {
                    ischange = true;
                    m_List.Remove(cell.m_RightData);
                    CoreConfig.GetOne().UpdateHistory();
                }

                cell.SetEditMode(false);
            }
            transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("favorites/delete");
            // Reloads only after a removal, then shows NoDataPanel if no rows remain.
            if (ischange) {
                m_TableView.ReloadData();
                transform.Find("NoDataPanel").gameObject.SetActive(getRows() == 0);
            }
            m_Edit = false;
        } else {
            // Entering edit mode switches each returned cell into edit mode.
            var rows = getRows();
            for (int i = 0; i < rows; i++) {
                var cell = m_TableView.GetCellAtRow(i) as ObjectCell;
                if (cell == null)
                    continue;
                cell.SetEditMode(true);
            }
            transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("favorites/done");
            m_Edit = true;
        }
    }

    #region TableView  implement ITableViewDataSource

    public int GetNumberOfRowsForTableView(TableView tableView) {
        return getRows();
    }

    public float GetHeightForRowInTableView(TableView tableView, int row) {
        // Each row uses the prefab's UIElement value, or the prefab's rect height when there is
        // none.
        var uie = m_CellPrefab.GetComponent<UIElement>();
        if (uie) {
            return uie.getValue();
        }
        return (m_CellPrefab.transform as RectTransform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row) {
        // Looks up a reusable cell by the prefab's reuseIdentifier plus "fav" and the row;
        // otherwise instantiates the prefab.
        var cell = tableView.GetReusableCell(m_CellPrefab.reuseIdentifier + "fav" + row) as ObjectCell;
        if (cell == null) {
            cell = Instantiate<ObjectCell>(m_CellPrefab);
        }

        // With 3 items, row 1 takes index 2 on the left; index 3 is past the last index, so the
        // right side is null.
        int index = 2 * row;
        var leftItem = m_List[index];
        ItemInfo rightItem = null;
        index++;
        if (index <= m_List.Count - 1) {
            rightItem = m_List[index];
        }
        cell.InitViews(leftItem, rightItem);
        cell.gameObject.SetActive(true);

        return cell;
    }

    /// <summary>
    /// Registered as the visibility listener in Awake; it does nothing.
    /// </summary>
    public void TableViewCellVisibilityChanged(int row, bool isVisible) {

    }

    #endregion
}
