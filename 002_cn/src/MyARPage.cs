/*
 * Lists the signed-in user's own items two per row in a table view. Awake creates a loading
 * overlay, makes the page the table's data source, installs a shared click handler that opens
 * product detail, and schedules the list request one second later. OnMyARListResp hides the
 * overlay, turns the returned entries into ItemInfo objects, shows the no-data panel when there
 * are none and reloads the table. The table's callbacks then read m_List.
 */
using HeritableEnum;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using BestHTTP;
using LitJson;

public class MyARPage : BasePage, Tacticsoft.ITableViewDataSource
{
	public ObjectCell m_CellPrefab;
	
	private Tacticsoft.TableView m_TableView = null;

	/// <summary>
	/// Only appended to in OnMyARListResp and never cleared, so each response adds to what is
	/// already there.
	/// </summary>
	private List<ItemInfo> m_List = new List<ItemInfo>();
	private bool m_Edit = false;

    //加载中
    private LoadingPanel m_LoadingCenter;

	public MyARPage()
	{
	}


	override public void Awake()
	{
		

		// The overlay prefab path comes from CoreConfig. The instance is reparented under this
		// page and its scale and anchored position are reset so it sits centred at scale 1. It
		// stays shown until the list response arrives.
		string loadingPath = CoreConfig.GetOne().getPageLoadPath(PageTag.LoadingCenter);
        GameObject loadingObj = Instantiate(Resources.Load(loadingPath)) as GameObject;
        m_LoadingCenter = loadingObj.GetComponentInChildren<LoadingPanel>();
        m_LoadingCenter.transform.parent = this.transform;
        m_LoadingCenter.transform.localScale = new Vector3(1, 1, 1);
        RectTransform rt = m_LoadingCenter.GetComponent<RectTransform>();
        rt.anchoredPosition3D = new Vector3(0, 0, 0);
        m_LoadingCenter.gameObject.SetActive(true);

        m_TableView = transform.Find("TableViewContainer/TableView").GetComponent<Tacticsoft.TableView>();
		m_TableView.dataSource = this;

		
		// OnClick is static, so it serves every ObjectCell, and OnDestory sets it back to null.
		ObjectCell.OnClick = (pos, item) =>
		{
			// view_count is a numeric string bumped locally, for example "7" becomes "8", and
			// int.Parse throws if it is not numeric.
			int viewCount = int.Parse (item.view_count) + 1;
			item.view_count = string.Empty + viewCount;
			ProductDetailPage page = MixUIManager.GetOne().NewPage(MixPageTag.ProductDetailPage) as ProductDetailPage;
			page.m_ItemInfo = item;
			// Entering records Time.fixedTime on the manager. Going back reports the elapsed time
			// through RequestDot with the item id and "myar".
			page.OnEnterEvent = delegate(){ MixUIManager.GetOne().setTimeStamp(Time.fixedTime); };
			page.OnBackEvent = delegate(){
				float duration = Time.fixedTime - MixUIManager.GetOne().getTimeStamp();
				CoreConfig.GetOne().RequestDot(3, int.Parse(item.id), "myar", duration, null);
			};
			MixDebug.Log("info:" + item.meta_type);
			MixUIManager.GetOne().PushPage(page);
		};
		
		// Invoke finds the method by its name string after 1 second, so renaming RequsetMyARList
		// silently stops the request.
		Invoke("RequsetMyARList",1f);
	}

	override public void OnDestory()
	{
		base.OnDestory();
		ObjectCell.m_SelectItem = null;
		ObjectCell.OnClick = null;
	}

	// Update is called once per frame
	override public void Update()
	{
	}

	override public void OnEnable()
	{
		transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("myar/myar");
        transform.Find("NoDataPanel/tip1").GetComponent<Text>().text = MultiLang.text("myar/tip1");
        transform.Find("NoDataPanel/tip2").GetComponent<Text>().text = MultiLang.text("myar/tip2");
        transform.Find("NoDataPanel/phone1").GetComponent<Text>().text = MultiLang.text("myar/sg-phone");
        transform.Find("NoDataPanel/phone2").GetComponent<Text>().text = MultiLang.text("myar/cn-phone");
        transform.Find("NoDataPanel/Button/Text").GetComponent<Text>().text = MultiLang.text("myar/contact-us");
	}

	public void ContactClick()
	{
		MixUIManager.GetOne().OpenPhoneCall("+6500000000");
	}

	private void RequsetMyARList()
	{
		string url = CoreConfig.HomeUrl + "/app/api/mylist?token=" + CoreConfig.GetOne().V.Token + "&id=" + CoreConfig.GetOne().V.UserId + CoreConfig.GetOne().ApiCommonParams();
		MixDebug.print(CoreConfig.HomeUrl + "/app/api/mylist?id=" + CoreConfig.GetOne().V.UserId);
		HTTPRequest request = new HTTPRequest(new System.Uri(url), OnMyARListResp);
		HTTPManager.SendRequest(request);
	}
	
	void OnMyARListResp(HTTPRequest req, HTTPResponse resp)
	{

        //隐藏加载
        m_LoadingCenter.gameObject.SetActive(false);


		MixDebug.print(resp != null ? string.Format("Status Code: {0}-{1} Message: {2}",resp.StatusCode, resp.Message, resp.DataAsText) : "No response");
		switch (req.State)
		{
		// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (resp.IsSuccess)
			{
				JsonData data = JsonMapper.ToObject(new JsonReader(resp.DataAsText));
				if ((int)data["status"] == 0)
				{
					JsonData lists = data["lists"];
					if (lists.Count > 0)
					{
						for (int i = 0; i < lists.Count; i++)
						{
							ItemInfo item = new ItemInfo(lists[i]);
							m_List.Add(item);
						}
					}
					
					// NoDataPanel shows only when no items are stored after this response.
					transform.Find("NoDataPanel").gameObject.SetActive(m_List.Count == 0);
					
                	m_TableView.ReloadData();
				}
				else if((int)data["errcode"] == (int)MixGoError.Unauthorized)
				{
					// An unauthorized error code signs the user out through the manager.
					MixUIManager.GetOne().Logout();
				}
			}
			break;
		default:
			break;
		}
	}

	
    private int getRows()
    {
        if (m_List == null)
            return 0;

		// Rounds up for two items per row: 5 items give 5/2 + 5%2 = 2 + 1 = 3 rows.
		return m_List.Count / 2 + m_List.Count % 2;
    }

    public int GetNumberOfRowsForTableView(Tacticsoft.TableView tableView)
    {
        return getRows();
    }

    /// <summary>
    /// Every row has the same height: the UIElement value when the prefab has one, otherwise the
    /// prefab's rect height.
    /// </summary>
    public float GetHeightForRowInTableView(Tacticsoft.TableView tableView, int row)
    {
        UIElement element = m_CellPrefab.GetComponent<UIElement>();
        if (element)
        {
            return element.getValue();
        }
        return (m_CellPrefab.transform as RectTransform).rect.height;
    }

    public Tacticsoft.TableViewCell GetCellForRowInTableView(Tacticsoft.TableView tableView, int row)
    {
		// The reuse key includes the row number, so a pooled cell is only reused for that same
		// row.
		ObjectCell cell = tableView.GetReusableCell(m_CellPrefab.reuseIdentifier + "fav" + row) as ObjectCell;
        if (cell == null)
        {
            cell = Instantiate<ObjectCell>(m_CellPrefab);
        }
		
		// Row r shows items 2r and 2r+1. With 5 items, row 2 gets item 4 and a null second item,
		// because index 5 exceeds the last index 4.
		int index = 2 * row;
		ItemInfo item = m_List[index];
		ItemInfo item2 = null;
		index ++;
		if (index <= m_List.Count - 1)
		{
			item2 = m_List[index];
		}
		cell.InitViews(item, item2);
		cell.gameObject.SetActive(true);
		
        return cell;
    }

    public void TableViewCellVisibilityChanged(int row, bool isVisible)
    {
    }
}
