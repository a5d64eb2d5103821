/*
 * Shows the saved customers in a Tacticsoft table view and lets the user add one through an
 * in-page form. Awake finds the form fields, attaches a loading panel, registers this page as the
 * table's data source and schedules LoadData. LoadData takes the manager's list, hides the loading
 * panel, toggles the no-data panel and reloads the table. The table then calls back for the row
 * count, row heights and cells. OnAddCart attaches m_ItemInfo to the customer whose creation time
 * is passed in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tacticsoft;

public class SingCustomers : BasePage, ITableViewDataSource
{
    public CustomerCell m_CellPrefab;
    public ItemInfo m_ItemInfo;
    /// <summary>
    /// Copied into every cell this page creates or reuses.
    /// </summary>
    public bool m_Editable = true;

    private Component m_AddPanel;
    private InputField m_NameInput;
    private InputField m_PhoneInput;
    private Dropdown m_SexInput;
    private InputField m_DescInput;
    private bool m_Edit;
    private List<CustomerItems> m_List;
    private TableView m_TableView;
    private LoadingPanel m_LoadingCenter;
    private Component m_NoDataPanel;

    private void Awake()
    {
        m_AddPanel = transform.Find("AddPanel");
        m_NameInput = transform.Find("AddPanel/Panel/NameInput").GetComponentInChildren<InputField>();
        m_PhoneInput = transform.Find("AddPanel/Panel/PhoneInput").GetComponentInChildren<InputField>();
        m_SexInput = transform.Find("AddPanel/Panel/SexDropdown").GetComponentInChildren<Dropdown>();
        m_DescInput = transform.Find("AddPanel/Panel/DescInput").GetComponentInChildren<InputField>();
        m_AddPanel.gameObject.SetActive(false);
        m_NoDataPanel = transform.Find("NoDataPanel");

        string loadingPath = CoreConfig.GetOne().getPageLoadPath(PageTag.LoadingCenter);
        // The loading prefab is loaded by path from Resources, placed under this page and centred;
        // it stays visible until LoadData runs.
        GameObject loading = Instantiate(Resources.Load(loadingPath)) as GameObject;
        m_LoadingCenter = loading.GetComponentInChildren<LoadingPanel>();
        // Assigning parent keeps the world transform, so scale and anchored position are reset
        // right after.
        m_LoadingCenter.transform.parent = transform;
        m_LoadingCenter.transform.localScale = new Vector3(1f, 1f, 1f);
        m_LoadingCenter.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 0f, 0f);
        m_LoadingCenter.gameObject.SetActive(true);

        m_TableView = transform.Find("TableViewContainer/TableView").GetComponent<TableView>();
        m_TableView.dataSource = this;
        m_TableView.onCellVisibilityChanged.AddListener((row, isVisible) => TableViewCellVisibilityChanged(row, isVisible));
        // The data is read 0.6 s later, not here. Until then m_List is null, so getRows reports
        // zero rows.
        Invoke("LoadData", 0.6f);
    }

    public override void Update()
    {
    }

    public override void OnEnable()
    {
    }

    public void AddCustomer()
    {
        m_AddPanel.gameObject.SetActive(true);
    }

    public void OnAddConfirm()
    {
        // An empty name is ignored and leaves the form open; the other fields may be empty.
        if (m_NameInput.text == string.Empty)
            return;
        SingCustomerManager.Instance().AddCustomer(m_NameInput.text, m_SexInput.value, m_PhoneInput.text, m_DescInput.text);
        m_AddPanel.gameObject.SetActive(false);
        // The manager has already saved the new customer; this only refreshes the table shortly
        // after.
        Invoke("LoadData", 0.1f);
    }

    public void OnAddConcel()
    {
        m_AddPanel.gameObject.SetActive(false);
    }

    public void OnAddCart(string ctime)
    {
        SingCustomerManager.Instance().AddCustomerItem(ctime, m_ItemInfo);
    }

    private void LoadData()
    {
        m_LoadingCenter.gameObject.SetActive(false);
        m_List = SingCustomerManager.Instance().GetAllCustomerItems();
        // Looks the panel up again by path instead of using m_NoDataPanel; it is shown only when
        // the list is empty.
        transform.Find("NoDataPanel").gameObject.SetActive(m_List.Count == 0);
        m_TableView.ReloadData();
    }

    public override void OnSetFront()
    {
        base.OnSetFront();
        // Re-reads the list each time this page comes back to the front, picking up changes made
        // elsewhere.
        Invoke("LoadData", 0.1f);
    }

    private int getRows()
    {
        return m_List != null ? m_List.Count : 0;
    }

    public int GetNumberOfRowsForTableView(TableView tableView)
    {
        return getRows();
    }

    public float GetHeightForRowInTableView(TableView tableView, int row)
    {
        // Every row takes the height of the prefab.
        return (m_CellPrefab.transform as RectTransform).rect.height;
    }

    public TableViewCell GetCellForRowInTableView(TableView tableView, int row)
    {
        // Builds a per-row identifier: for example, row 3 gives the prefab's identifier followed
        // by cus3. When nothing comes back, a new copy of the prefab is made.
        CustomerCell cell = tableView.GetReusableCell(m_CellPrefab.reuseIdentifier + "cus" + row) as CustomerCell;
        if (cell == null)
            cell = Instantiate(m_CellPrefab);
        cell.m_Editable = m_Editable;
        cell.InitCell(m_List[row].customer);
        cell.gameObject.SetActive(true);
        return cell;
    }

    public void TableViewCellVisibilityChanged(int row, bool isVisible)
    {
    }
}
