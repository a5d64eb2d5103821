/*
 * Shows the user's favorite items in a TableView with two items per row, and lets the user select
 * and delete them in an edit mode. Awake attaches a loading panel, registers this page as the
 * table's data source and sets the static ObjectCell click handler that opens a detail page. One
 * second later InitLoad hides the panel and, when a user id is set, fetches the favorites from the
 * server. Fetched items are stored in CoreConfig's shared favorites list and m_List points at that
 * same list, so deletions made here also change the shared list.
 */
using System.Collections.Generic;
using Tacticsoft;
using UnityEngine;
using UnityEngine.UI;

public class FavoritesPage : BasePage, ITableViewDataSource {
    //这是你想重用的 cell 的预设
    public ObjectCell m_CellPrefab;

    private TableView m_TableView;
    /// <summary>
    /// Stays null until a successful fetch; getRows treats null as zero rows.
    /// </summary>
    private List<ItemInfo> m_List = null;
    /// <summary>
    /// True while cells are in edit mode; OnEnable also uses it to choose the Edit button label.
    /// </summary>
    private bool m_Edit = false;
    private LoadingPanel m_LoadingCenter = null;

    public override void Awake() {
        //加载 LoadingPageCenter
        var lpath = CoreConfig.GetOne().getPageLoadPath(PageTag.LoadingCenter);
        // The loading panel prefab is instantiated, parented under this page, given unit scale and
        // centered, and stays visible until InitLoad hides it.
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

        // OnClick is static on ObjectCell, so this handler replaces any other page's handler until
        // OnDestory clears it. The view count is stored as a string, so it is parsed, incremented
        // and written back: "41" becomes "42". int.Parse throws on text that is not a number.
        ObjectCell.OnClick = (pos, item) => {
            //增加查看 次数
            var viewCount = int.Parse(item.view_count);
            viewCount += 1;
            item.view_count = "" + viewCount;
            var page = MixUIManager.GetOne().NewPage(MixPageTag.ProductDetailPage) as ProductDetailPage;
            page.m_ItemInfo = item;
            // The enter time saved in MixUIManager lets OnBackEvent work out the seconds spent on
            // the detail page, which are reported through RequestDot with the "favorite" tag.
            page.OnEnterEvent = () => { MixUIManager.GetOne().setTimeStamp(Time.fixedTime); };
            page.OnBackEvent = () => {
                var sec = Time.fixedTime - MixUIManager.GetOne().getTimeStamp();
                CoreConfig.GetOne().RequestDot(3, int.Parse(item.id), "favorite", sec);
            };
            MixDebug.Log("info:" + item.meta_type);
            MixUIManager.GetOne().PushPage(page);
        };
        // Runs InitLoad after one second, while the loading panel is showing.
        Invoke("InitLoad", 1);
    }

    public override void OnDestory() {
        base.OnDestory();
        // Clears the static state on ObjectCell so no handler set by this page outlives it.
        ObjectCell.m_SelectItem = null;
        ObjectCell.OnClick = null;
    }


    public override void Update() { }

    public override void OnEnable() {
        transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("favorites/favorites");
        transform.Find("NoDataPanel/Text").GetComponent<Text>().text = MultiLang.text("favorites/empty");
        if (m_Edit) {
            transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("favorites/done");
        } else
            transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("favorites/delete");
    }

    /// <summary>
    /// With no user id, no request is sent, m_List stays null and the table has zero rows.
    /// </summary>
    private void InitLoad() {
        m_LoadingCenter.gameObject.SetActive(false);
        if (CoreConfig.GetOne().V.UserId != string.Empty) {
            RequsetFavoritesList();
        }
    }

    private void RequsetFavoritesList() {
        var url = CoreConfig.HomeUrl + "/app/api/getfav" + "?token=" + CoreConfig.GetOne().V.Token + "&id=" + CoreConfig.GetOne().V.UserId + CoreConfig.GetOne().ApiCommonParams();
        MixDebug.print(CoreConfig.HomeUrl + "/app/api/getfav");
        // Only OK, Unauthorized and KickOut are handled; any other status leaves the page
        // unchanged.
        HttpProxy.SendRequest<GetFavData>(url, (status, msg, data) => {
            if (status == (int)MixGoError.OK) {
                var fds = data.rawdata;
                // An empty server list leaves the cached favorites untouched, so items already
                // held in CoreConfig still show.
                if (fds.Count > 0) {
                    CoreConfig.GetOne().V.m_Favorites.Clear();
                    for (int i = 0; i < fds.Count; i++) {
                        CoreConfig.GetOne().V.m_Favorites.Add(new ItemInfo(fds[i]));
                    }
                }

                // Points at the shared list rather than a copy.
                m_List = CoreConfig.GetOne().V.m_Favorites;
                transform.Find("NoDataPanel").gameObject.SetActive(m_List.Count == 0);
                m_TableView.ReloadData();
            } else if (status == (int)MixGoError.Unauthorized) {
                MixUIManager.GetOne().Logout();
            } else if (status == (int)MixGoError.KickOut) {
                msg = MultiLang.text("login/kickout");
                // On KickOut the SDK logout runs only from the dialog's callback, after the user
                // closes the warning.
                MessageDialog.Show(MultiLang.text("warning/title"), MultiLang.text("login/kickout"),
                    () => {
                        MixGoSDKMain.GetOne().Logout();
                    });
                return;
            }
        });
    }

    private int getRows() {
        if (m_List == null) {
            return 0;
        }
        // Rounds up for an odd count: 5 items give 5/2 + 5%2 = 2 + 1 = 3 rows, and 4 items give 2.
        var rows = m_List.Count / 2 + m_List.Count % 2;
        return rows;
    }

    //编辑模式切换
    public void OnEditClick() {
        // Leaving edit mode: each checked item is removed from the list at once and a removal
        // request (false) is sent for it. The server reply is checked only for Unauthorized, which
        // shows a not-logged-in dialog. The row count is taken before any removal.
        if (m_Edit) {
            bool ischange = false;
            var rows = getRows();
            for (int i = 0; i < rows; i++) {
                var cell = m_TableView.GetCellAtRow(i) as ObjectCell;
                // Rows for which GetCellAtRow returns no ObjectCell are skipped, so their items
                // are neither removed nor switched out of edit mode.
                if (cell == null)
                    continue;
                if (cell.IsLeftChecked()) {
                    ischange = true;
                    m_List.Remove(cell.m_LeftData);
                    CoreConfig.GetOne().RequsetFavoriteOp(cell.m_LeftData, false, (model) => {
                        if (model.errcode == (int)MixGoError.Unauthorized) {
                            MessageDialog.Show(MultiLang.text("me/not-login"), MultiLang.text("me/not-login-warning"));
                        }
                    });
                }
                if (cell.IsRightChecked()) {
                    ischange = true;
                    m_List.Remove(cell.m_RightData);
                    CoreConfig.GetOne().RequsetFavoriteOp(cell.m_RightData, false, (model) => {
                        if (model.errcode == (int)MixGoError.Unauthorized) {
                            MessageDialog.Show(MultiLang.text("me/not-login"), MultiLang.text("me/not-login-warning"));
                        }
                    });
                }
                cell.SetEditMode(false);
            }
            transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("favorites/delete");
            // The table is reloaded only when something was removed, and the NoDataPanel then
            // follows the new row count.
            if (ischange) {
                m_TableView.ReloadData();
                transform.Find("NoDataPanel").gameObject.SetActive(getRows() == 0);
            }
            m_Edit = false;
        } else {
            // Entering edit mode switches every cell the table returns into edit mode.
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
        // Every row gets the same height: the prefab's UIElement value when present, else the
        // prefab's rect height.
        var uie = m_CellPrefab.GetComponent<UIElement>();
        if (uie) {
            return uie.getValue();
        }
        return (m_CellPrefab.transform as RectTransform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row) {
        // The lookup key is the prefab's reuseIdentifier plus "fav" plus the row number; when no
        // cell comes back, a new copy of the prefab is made.
        var cell = tableView.GetReusableCell(m_CellPrefab.reuseIdentifier + "fav" + row) as ObjectCell;
        if (cell == null) {
            cell = Instantiate<ObjectCell>(m_CellPrefab);
        }

        // Row r shows items 2r and 2r+1. With 5 items, row 2 gets index 4 on the left; index 5 is
        // past the last index 4, so the right side is null.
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
