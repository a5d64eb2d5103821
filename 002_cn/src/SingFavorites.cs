/*
 * Page for one customer. It lists that customer's saved items two per row, lets the user check and
 * delete items in edit mode, and edits or removes the customer. Every lookup goes through
 * SingCustomerManager keyed by m_Customer.m_Ctime. Awake builds the UI and installs the static
 * ObjectCell click handler, then defers InitLoad by 0.1 s. The caller must set m_Customer before
 * that runs, as CustomerCell does right after NewPage. The page also serves as the table's data
 * source, computing rows from the item count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Tacticsoft;
using LitJson;

public class SingFavorites : BasePage, ITableViewDataSource
{
	public ObjectCell m_CellPrefab;

	public CustomerInfo m_Customer;

	private TableView m_TableView;

	private bool m_Edit = false;

	private LoadingPanel m_LoadingCenter;
	private Component m_AddPanel;
	private InputField m_NameInput;
	private InputField m_PhoneInput;
	private Dropdown m_SexInput;
	private InputField m_DescInput;

	public override void Awake()
	{
		m_AddPanel = transform.Find("AddPanel");
		m_NameInput = transform.Find("AddPanel/Panel/NameInput").GetComponentInChildren<InputField>();
		m_PhoneInput = transform.Find("AddPanel/Panel/PhoneInput").GetComponentInChildren<InputField>();
		m_SexInput = transform.Find("AddPanel/Panel/SexDropdown").GetComponentInChildren<Dropdown>();
		m_DescInput = transform.Find("AddPanel/Panel/DescInput").GetComponentInChildren<InputField>();
		m_AddPanel.gameObject.SetActive(false);

		string path = CoreConfig.GetOne().getPageLoadPath(PageTag.LoadingCenter);
		GameObject loading = Instantiate(Resources.Load(path)) as GameObject;
		m_LoadingCenter = loading.GetComponentInChildren<LoadingPanel>();
		// The loading panel stays visible over the page until InitLoad hides it.
		m_LoadingCenter.transform.parent = transform;
		m_LoadingCenter.transform.localScale = new Vector3(1f, 1f, 1f);
		var recttransf = m_LoadingCenter.GetComponent<RectTransform>();
		recttransf.anchoredPosition3D = new Vector3(0, 0f, 0);
		m_LoadingCenter.gameObject.SetActive(true);

		m_TableView = transform.Find("TableViewContainer/TableView").GetComponent<TableView>();
		m_TableView.dataSource = this;

		m_TableView.onCellVisibilityChanged.AddListener(delegate(int row, bool isVisible){ 
			TableViewCellVisibilityChanged(row, isVisible);
		});

		// This replaces the static handler set by any other page. It raises the item's view count
		// by one and records viewing time tagged "custom".
		ObjectCell.OnClick = delegate(int pos, ItemInfo item) {
			int viewCount = int.Parse(item.view_count) + 1;
			item.view_count = "" + viewCount;
			ProductDetailPage detailPage = MixUIManager.GetOne().NewPage(MixPageTag.ProductDetailPage) as ProductDetailPage;
			detailPage.m_ItemInfo = item;

			detailPage.OnEnterEvent = delegate() {
				MixUIManager.GetOne().setTimeStamp(Time.fixedTime);
			};

			detailPage.OnBackEvent = delegate() {
				float elapsed = Time.fixedTime - MixUIManager.GetOne().getTimeStamp();
				CoreConfig.GetOne().RequestDot(3, int.Parse(item.id), "custom", elapsed);
			};

			MixDebug.Log("info:" + item.meta_type);
			MixUIManager.GetOne().PushPage(detailPage);
		};

		Invoke("InitLoad", 0.1f);
	}

	public override void Update()
	{
	}

    public override void OnEnable()
    {
        transform.Find("NoDataPanel/Text").GetComponent<Text>().text = MultiLang.text("favorites/empty");
        if (m_Edit)
        {
            transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("favorites/done");
        }
        else
        {
            transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("favorites/delete");
        }
    }

    /// <summary>
    /// Copies the customer into the edit form and title. It then shows the empty-state panel when
    /// the item list is null or empty and reloads the table.
    /// </summary>
    private void InitLoad()
	{
		m_NameInput.text = m_Customer.m_Name;
		m_PhoneInput.text = m_Customer.m_Phone;
		m_SexInput.value = m_Customer.m_Sex;
		m_DescInput.text = m_Customer.m_Desc;

		transform.Find("NavigationBar/Title").GetComponent<Text>().text = m_Customer.m_Name;
		m_LoadingCenter.gameObject.SetActive(false);

		List<ItemInfo> list = SingCustomerManager.Instance().GetCustomerItems(m_Customer.m_Ctime);

		transform.Find("NoDataPanel").gameObject.SetActive(list == null || list.Count == 0);

		m_TableView.ReloadData();
	}

	/// <summary>
	/// Two items per row, rounded up: 5 items give 5/2 + 5%2 = 2 + 1 = 3 rows. A null list gives 0.
	/// </summary>
	private int getRows()
	{
		List<ItemInfo> list = SingCustomerManager.Instance().GetCustomerItems(m_Customer.m_Ctime);
		if (list == null)
		{
			return 0;
		}

		return list.Count / 2 + list.Count % 2;
	}

	public void OnEditClick()
	{
		// With no rows, the tap does nothing and the edit state stays as it was.
		int rows = getRows();
		if (rows > 0)
		{
			if (m_Edit)
			{
				// Leaving edit mode: the row count is read before any removal. Each checked side
				// of each cell is removed by item id, and edit mode is switched off on that cell.
				// Rows for which GetCellAtRow returns null are skipped.
				bool changed = false;
				for (int i = 0; i < rows; ++i) 
				{
					ObjectCell cell = m_TableView.GetCellAtRow(i) as ObjectCell;
					if (cell == null)
						continue;
					if (cell.IsLeftChecked())
					{
						changed = true;
						SingCustomerManager.Instance().RemoveCustomerItem(m_Customer.m_Ctime, cell.m_LeftData.id);
					}
					if (cell.IsRightChecked())
					{
						changed = true;
						SingCustomerManager.Instance().RemoveCustomerItem(m_Customer.m_Ctime, cell.m_RightData.id);
					}

					cell.SetEditMode(false);
				}

                transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("favorites/delete");
				// The table is reloaded and the empty panel is rechecked only if something was
				// removed.
				if (changed)
				{
					m_TableView.ReloadData();
					transform.Find("NoDataPanel").gameObject.SetActive(getRows() == 0);
				}

				m_Edit = false;
			}
			else
			{
				// Entering edit mode turns on checkboxes for every cell returned for the current
				// rows.
				for (int i = 0; i < rows; ++i)
				{
					ObjectCell cell = m_TableView.GetCellAtRow(i) as ObjectCell;
					if (cell == null)
						continue;
					cell.SetEditMode(true);
				}

                transform.Find("NavigationBar/Edit/Text").GetComponent<Text>().text = MultiLang.text("favorites/done");
				m_Edit = true;
			}
		}
	}

	public void OnDelCustomer()
	{
		// Asks for confirmation first; removal happens only in DoDelCustomer.
		ConfirmDialog.Show("删除用户", "删除之后不可不想回复，您确定要删除这个客户的所有信息吗？", DoDelCustomer);
	}

	/// <summary>
	/// Removes the customer by key and leaves the page.
	/// </summary>
	public void DoDelCustomer()
	{
		SingCustomerManager.Instance().RemoveCustomer(m_Customer.m_Ctime);
		MixUIManager.GetOne().PopPage();
	}

	public void OnEditCustomer()
	{
		m_AddPanel.gameObject.SetActive(true);
	}

	public void OnEditCustomerConfirm()
	{
		// An empty name is rejected silently and the panel stays open.
		if (m_NameInput.text == string.Empty)
		{
			return;
		}

		// The dropdown index is saved as the sex code, matching how InitLoad fills it.
		SingCustomerManager.Instance().EditCustomer(m_Customer.m_Ctime, m_NameInput.text, m_SexInput.value, m_PhoneInput.text, m_DescInput.text);
		m_AddPanel.gameObject.SetActive(false);
	}

	public void OnEditCustomerConcel()
	{
		m_AddPanel.gameObject.SetActive(false);
	}

    public int GetNumberOfRowsForTableView(TableView tableView)
    {
		return getRows();
    }

    /// <summary>
    /// Every row gets the same height: the UIElement value when the prefab has one, otherwise the
    /// prefab's rect height.
    /// </summary>
    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        var uiElement = m_CellPrefab.GetComponent<UIElement>();
        if (uiElement)
        {
            return uiElement.getValue();
        }
        return (m_CellPrefab.transform as RectTransform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        // The reuse key includes the row number, so a cell can be reused only for the same row.
        // Otherwise a new instance of the prefab is created.
        ObjectCell cell = tableView.GetReusableCell(m_CellPrefab.reuseIdentifier + "fav" + row) as ObjectCell;
        if (cell == null)
        {
            cell = Instantiate<ObjectCell>(m_CellPrefab);
        }

		List<ItemInfo> elements = SingCustomerManager.Instance().GetCustomerItems(m_Customer.m_Ctime);

		// Row r shows items 2r and 2r+1. With 5 items, row 2 gets item 4 on the left and no right
		// item, since 5 is past the last index.
		int index = 2 * row;
		ItemInfo left = elements[index];
		ItemInfo right = null;
		++index;
		if (index <= elements.Count - 1)
		{
			right = elements[index];
		}

        cell.InitViews(left, right);
        cell.gameObject.SetActive(true);
        return cell;
    }

    public void TableViewCellVisibilityChanged(int row, bool isVisible)
    {
    }
}
