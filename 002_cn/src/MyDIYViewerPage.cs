/*
 * Sets up the DIY viewer's filter screens. The first OnOpenMarket builds two table views from one
 * layout prefab, brands and categories, and hands them to the Seg2Page tab switch. Clicking a cell
 * stores the lowercased name and slides in a brand or category panel. That panel builds its own
 * item table and loads it after 0.5 s. Closing a panel slides it out, destroys its table once the
 * slide ends, and reloads the home list filtered by both stored names. The search box text is
 * added as a key to both filter URLs each time Refresh runs.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

using ZentaTo;

public class MyDIYViewerPage : DIYViewerPage
{
    /// <summary>
    /// Cell prefab for the brands table view built in OnOpenMarket; m_SubsCell plays the same role
    /// for the categories table.
    /// </summary>
    public BrandCell m_BrandCell;
    public SubsCell m_SubsCell;
    /// <summary>
    /// Both views stay null until the first OnOpenMarket and are then kept for the life of the
    /// page.
    /// </summary>
    private UITableView m_SubsTableView;
    private UITableView m_BrandsTableView;

    public override void Start()
    {
        if (mFavoriteCell != null)
            mFavoriteCell.MultiLang_Prefix = string.Empty;
        // m_SelectItem is static, so its value is shared by all brand cells and is cleared each
        // time this page starts.
        BrandCell.m_SelectItem = null;
        // The left tab gets the brand label and the right tab the category label, matching how
        // seg2 assigns its left and right views in OnOpenMarket.
        this.getFilter_HomePanel().transform.Find("Head/Groups/Space/Name").GetComponent<Text>().text = MultiLang.text("diy/brand");
        this.getFilter_HomePanel().transform.Find("Head/Groups/Category/Name").GetComponent<Text>().text = MultiLang.text("diy/category");
    }

    /// <summary>
    /// Each call slides the filter panel up from below the screen to y = -100. The two filter
    /// tables are built only when either one is still null.
    /// </summary>
    public override void OnOpenMarket()
    {
        
        // 初始化时需要加载这些brand和category的列表
        if (mFilterPanel != null)
        {
            // 恢复正式面板
            mFilterPanel.SetActive(true);

            BetweenPosition bp = mFilterPanel.GetComponentInChildren<BetweenPosition>();
            bp.From = new Vector3(0f, -Screen.height, 0f);
            bp.To = new Vector3(0f, -100f, 0f);
            // Clears any finish handlers on this tween so nothing from an earlier slide runs when
            // this one ends.
            bp.OnFinish.RemoveAllListeners();
            bp.PlayForward();

            if(m_SubsTableView == null || m_BrandsTableView == null)
            {
                // homeContentView 节点
                Transform homeContentView = getFilterHome_ContentView();

                // The same layout prefab is instantiated twice below, once per filter table.
                string tableViewPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
                // 注意！必须设置为实例化parent去设置，对应panel位置才是正确的！
                m_SubsTableView = (GameObject.Instantiate(Resources.Load(tableViewPath)) as GameObject).GetComponent<UITableView>();
                m_SubsTableView.m_CellPrefab = m_SubsCell;
                m_SubsTableView.m_DoubleCell = true;
                // Passing false keeps the prefab's local position and scale relative to the new
                // parent instead of its world position.
                m_SubsTableView.transform.SetParent(homeContentView, false);
                // Both tables are inserted at index 1. The brands table goes in second, so it ends
                // at 1 and the subs table is pushed to 2.
                m_SubsTableView.transform.SetSiblingIndex(1);
                m_SubsTableView.gameObject.SetActive(true);

                m_BrandsTableView = (GameObject.Instantiate(Resources.Load(tableViewPath)) as GameObject).GetComponent<UITableView>();
                m_BrandsTableView.m_CellPrefab = m_BrandCell;
                m_BrandsTableView.m_DoubleCell = true;
                // The brands URL stays empty until Refresh fills it. Only this table sets a page
                // size of 20; the subs table keeps the prefab's default.
                m_BrandsTableView.m_ReqUrl = string.Empty;
                m_BrandsTableView.m_ReqNum = 20;
                m_BrandsTableView.transform.SetParent(homeContentView, false);
                m_BrandsTableView.transform.SetSiblingIndex(1);
                m_BrandsTableView.gameObject.SetActive(true);

                GameObject groups = getFilter_HomePanel().transform.Find("Head/Groups").gameObject;
                Seg2Page seg2 = groups.GetComponent<Seg2Page>();
                // Seg2Page switches between these two views as its left and right segments.
                seg2.m_LeftSegView = m_BrandsTableView;
                seg2.m_RightSegView = m_SubsTableView;

                if (MixGoSDKMain.IsConnectionOk())
                {
                    // Invoke finds the method by its string name, so renaming InitLoad would
                    // quietly stop the first load. When offline, nothing loads until something
                    // calls Refresh.
                    Invoke("InitLoad", 0.5f);
                }

                // Runs only while the tables are being built, so the static click handlers are set
                // once per build.
                InitAllEvents();
            }
        }

        Transform holder = getFilterHome_SearchPlaceHolder();
        if (holder != null)
        {
            holder.GetComponent<Text>().text = MultiLang.text("default/search");
        }
    }

    private void InitAllEvents()
    {
        // OnClick is a static delegate, so this assignment replaces any earlier handler. The
        // lowercased name is later used in both list URLs and MultiLang keys.
        SubsCell.OnClick = (pos, category) => {
            m_SelectCate = category.name.ToLower();
            OnOpenCategoryPanel();
        };

        BrandCell.OnClick = (pos, info) => {
            m_SelectBrand = info.name.ToLower();
            OnOpenBrandPanel();
        };
    }

    /// <summary>
    /// Hides the brands view when the subs view is active, so only one tab's list is visible.
    /// Refresh then loads both lists.
    /// </summary>
    public void InitLoad()
    {
        // 初始状态--加载subs
        if (m_SubsTableView.gameObject.activeSelf)
        {
            m_BrandsTableView.gameObject.SetActive(false);
        }
        Refresh();
    }

    /// <summary>
    /// Rebuilds both URLs from the current search text, so calling this after a search applies the
    /// same key to both tables. A table that is still null is skipped.
    /// </summary>
    public override void Refresh()
    {
        if (m_SubsTableView != null)
        {
            m_SubsTableView.m_ReqUrl = GetSubsRequestUrl();
            m_SubsTableView.Refresh();
        }
        
        // 初始时需要加载这些brand和category的列表
        if (m_BrandsTableView != null)
        {
            // 搜索时会用到
            m_BrandsTableView.m_ReqUrl  = GetBrandsRequestUrl();
            // 拉区列表卓是为了下次重新打开时 数据 都是 最新的~！
            m_BrandsTableView.Refresh();
        }
    }

    /// <summary>
    /// With search text "sofa", the URL is HomeUrl + "/app/api/category?category=all" + common
    /// params + "&amp;key=sofa". With an empty box, no key is added.
    /// </summary>
    private string GetSubsRequestUrl()
    {
        InputField search = getFilterHome_SearchInput();

        string urlStr = CoreConfig.HomeUrl + "/app/api/category?category=all" + CoreConfig.GetOne().ApiCommonParams();
        if (search.text.Length > 0)
        {
            urlStr += ("&key=" + search.text);
        }
        return urlStr;
    }

    private string GetBrandsRequestUrl()
    {
        InputField search = getFilterHome_SearchInput();

        string urlStr = CoreConfig.HomeUrl + "/app/api/brandlist?vendor=1" + CoreConfig.GetOne().ApiCommonParams();
        if (search.text.Length > 0)
        {
            urlStr += ("&key=" + search.text);
        }
        return urlStr;
    }

    /// <summary>
    /// Slides the category panel from below the screen to y = 0. Its table and title are built only
    /// when m_CategoryTable is null, which is true on the first open and after each close.
    /// </summary>
    public override void OnOpenCategoryPanel()
    {
        Transform categoryPanel = getFilter_CategoryPanel();
        if (categoryPanel != null)
        {
            // 恢复正式面板
            categoryPanel.gameObject.SetActive(true);
            BetweenPosition bp = categoryPanel.GetComponent<BetweenPosition>();
            bp.From = new Vector3(0f, -Screen.height, 0f);
            bp.To = new Vector3(0f, 0f, 0f);
            bp.OnFinish.RemoveAllListeners();
            bp.PlayForward();

            if (m_CategoryTable == null)
            {
                Transform contentView = getFilterCategory_ContentView();
                // Returns with the panel already shown and sliding, but no table is built.
                if (contentView == null) return;

                Transform title = getFilterCategory_Title();
                if (title != null)
                {
                    title.GetComponent<Text>().text = MultiLang.text("category/" + m_SelectCate);
                }

                string tableViewPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
                // 注意！必须设置为实例化parent去设置，对应panel位置才是正确的！
                m_CategoryTable = (GameObject.Instantiate(Resources.Load(tableViewPath)) as GameObject).GetComponent<UITableView>();
                m_CategoryTable.m_CellPrefab = mFavoriteCell;
                m_CategoryTable.transform.SetParent(contentView, false);
                m_CategoryTable.transform.SetSiblingIndex(1);
                m_CategoryTable.gameObject.SetActive(true);

                // The list loads 0.5 s later through RefreshCategoryList, which is also invoked by
                // its string name.
                Invoke("RefreshCategoryList", 0.5f);
            }
        }
    }

    /// <summary>
    /// Slides the panel down off screen. The panel is hidden and its table destroyed only when the
    /// slide finishes, and nulling the field lets the next open build a new table.
    /// </summary>
    public override void OnCloseCategoryPanel()
    {
        Transform categoryPanel = this.getFilter_CategoryPanel();
        if (categoryPanel != null)
        {
            BetweenPosition bp = categoryPanel.GetComponent<BetweenPosition>();
            bp.From = new Vector3(0f, 0f, 0f);
            bp.To = new Vector3(0f, -Screen.height, 0f);

            bp.PlayForward();

            bp.OnFinish.RemoveAllListeners();
            bp.OnFinish.AddListener(delegate ()
            {
                categoryPanel.gameObject.SetActive(false);

                if (m_CategoryTable != null)
                {
                    Destroy(m_CategoryTable.gameObject);
                }
                m_CategoryTable = null;

                Resources.UnloadUnusedAssets();
            });
        }
        // Runs right away rather than after the slide, so the home list reloads while the panel is
        // still moving.
        RefreshHomeList();
    }

    /// <summary>
    /// Same flow as OnOpenCategoryPanel, using the brand panel, m_BrandTable and the stored brand
    /// name.
    /// </summary>
    public override void OnOpenBrandPanel()
    {
        Transform brandPanel = getFilter_BrandPanel();
        if (brandPanel != null)
        {
            // 恢复正式面板
            brandPanel.gameObject.SetActive(true);

            BetweenPosition betweenPos = brandPanel.GetComponent<BetweenPosition>();
            betweenPos.From = new Vector3(0f, -Screen.height, 0f);
            betweenPos.To = new Vector3(0f, 0f, 0f);
            betweenPos.OnFinish.RemoveAllListeners();
            betweenPos.PlayForward();

            if (m_BrandTable == null)
            {
                Transform title = getFilterBrand_Title();
                Transform contentView = getFilterBrand_ContentView();
                if (contentView == null) return;

                if (title != null)
                {
                    title.GetComponent<Text>().text = MultiLang.text("brand/cell/" + m_SelectBrand);
                }

                string tableViewPath = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
                // 注意！必须设置为实例化parent去设置，对应panel位置才是正确的！
                m_BrandTable = (GameObject.Instantiate(Resources.Load(tableViewPath)) as GameObject).GetComponent<UITableView>();
                m_BrandTable.m_CellPrefab = mFavoriteCell;
                m_BrandTable.transform.SetParent(contentView, false);
                m_BrandTable.transform.SetSiblingIndex(1);
                m_BrandTable.gameObject.SetActive(true);

                Invoke("RefreshBrandList", 0.5f);
            }
        }
    }

    /// <summary>
    /// Same flow as OnCloseCategoryPanel, for the brand panel and m_BrandTable.
    /// </summary>
    public override void OnCloseBrandPanel()
    {
        Transform brandPanel = this.getFilter_BrandPanel();
        if (brandPanel != null)
        {
            BetweenPosition bp = brandPanel.GetComponent<BetweenPosition>();
            bp.From = new Vector3(0f, 0f, 0f);
            bp.To = new Vector3(0f, -Screen.height, 0f);

            bp.PlayForward();

            bp.OnFinish.RemoveAllListeners();
            bp.OnFinish.AddListener(delegate ()
            {
                brandPanel.gameObject.SetActive(false);

                if (m_BrandTable != null)
                {
                    Destroy(m_BrandTable.gameObject);
                }
                m_BrandTable = null;

                Resources.UnloadUnusedAssets();
            });
        }
        RefreshHomeList();
    }

    /// <summary>
    /// Filters by both stored names. For category "sofa" and brand "x", the URL is HomeUrl +
    /// "/app/api/lists?category=sofa&amp;brand=x&amp;from=diy" + common params. Nothing happens if
    /// the home table doesn't exist.
    /// </summary>
    public override void RefreshHomeList()
    {
        if (m_HomeTable == null) return;

        string urlStr = CoreConfig.HomeUrl + "/app/api/lists?category=" + m_SelectCate +
             "&brand=" + m_SelectBrand + "&from=diy" +
                     CoreConfig.GetOne().ApiCommonParams();

        if (m_HomeTable != null)
        {
            m_HomeTable.m_DoubleCell = true;
            m_HomeTable.m_ReqNum = 20;
            m_HomeTable.m_ReqUrl = urlStr;
            m_HomeTable.Refresh();
        }
    }

    /// <summary>
    /// Filters by category only and requests 30 items per page, unlike the 20 used by the home and
    /// brand lists.
    /// </summary>
    public override void RefreshCategoryList()
    {
        if (m_CategoryTable == null) return;
        
        string urlStr = CoreConfig.HomeUrl + "/app/api/lists?category=" + m_SelectCate + "&from=diy" +
                     CoreConfig.GetOne().ApiCommonParams();

        if (m_CategoryTable != null)
        {
            m_CategoryTable.m_DoubleCell = true;
            m_CategoryTable.m_ReqNum = 30;
            m_CategoryTable.m_ReqUrl = urlStr;
            m_CategoryTable.Refresh();
        }
    }

    /// <summary>
    /// Filters by brand only. This runs 0.5 s after OnOpenBrandPanel builds the table.
    /// </summary>
    public override void RefreshBrandList()
    {
        if (m_BrandTable == null) return;

        string urlStr = CoreConfig.HomeUrl + "/app/api/lists?brand=" +
                m_SelectBrand + "&from=diy" + CoreConfig.GetOne().ApiCommonParams();

        if (m_BrandTable != null)
        {
            m_BrandTable.m_DoubleCell = true;
            m_BrandTable.m_ReqNum = 20;
            m_BrandTable.m_ReqUrl = urlStr;
            m_BrandTable.Refresh();
        }
    }
}
