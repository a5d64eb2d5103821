/*
 * Shows a two-per-row table of products for one category, with optional search keywords. Start
 * builds a table view from a loaded prefab and installs the shared ObjectCell click handler. It
 * then schedules Refresh, which builds the request URL and reloads the table. A tap opens the
 * product detail page and times how long that page stays open.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Tacticsoft;
using LitJson;

public class ProductsListPage : BasePage
{
	public ObjectCell m_ObjectCell;

	public string m_Title;
	public string m_Category;
	public string m_Keywords;

	private UITableView m_SubsTableView;

	public override void Start()
	{
		float w = GetComponent<RectTransform>().sizeDelta.x;
		// The top 88 units are kept for the navigation bar, and the table is anchored 88 units
		// down to match.
		float h = GetComponent<RectTransform>().sizeDelta.y - 88;

		string path = CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout);
		GameObject tableview = Instantiate(Resources.Load(path)) as GameObject;
		m_SubsTableView = tableview.GetComponent<UITableView>();
		m_SubsTableView.m_CellPrefab = m_ObjectCell;
		m_SubsTableView.m_DoubleCell = true;

		m_SubsTableView.m_ReqUrl = "";
		m_SubsTableView.m_ReqNum = 20;


		m_SubsTableView.transform.SetParent(transform, false);
		// Sibling index 1 places the table just above the first child in draw order.
		m_SubsTableView.transform.SetSiblingIndex(1);
		var recttransf = m_SubsTableView.GetComponent<RectTransform>();
		recttransf.anchoredPosition3D = new Vector3(0, -88f, 0);
		recttransf.sizeDelta = new Vector2(w, h);
		m_SubsTableView.gameObject.SetActive(true);

		transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("category/" + m_Title);

		// OnClick is static, so this handler replaces any other page's handler until OnDestory
		// clears it. view_count is stored as a string and is raised locally by one, so "41"
		// becomes "42".
		ObjectCell.OnClick = delegate(int pos, ItemInfo item) {

			int viewCount = int.Parse(item.view_count) + 1;
			item.view_count = "" + viewCount;
			ProductDetailPage detailPage = MixUIManager.GetOne().NewPage(MixPageTag.ProductDetailPage) as ProductDetailPage;
			detailPage.m_ItemInfo = item;

			// The enter event stores a timestamp on the shared MixUIManager, and the back event
			// subtracts it to send the viewing time with the tag "product".
			detailPage.OnEnterEvent = delegate() {
				MixUIManager.GetOne().setTimeStamp(Time.fixedTime);
			};

			detailPage.OnBackEvent = delegate() {
				float elapsed = Time.fixedTime - MixUIManager.GetOne().getTimeStamp();
				CoreConfig.GetOne().RequestDot(3, int.Parse(item.id), "product", elapsed);
			};

			MixDebug.Log("info:" + item.meta_type);
			MixUIManager.GetOne().PushPage(detailPage);
		};

		Invoke("Refresh", 0.5f);
	}

	/// <summary>
	/// Clears the static selection and click handler so that no later cell calls into this
	/// destroyed page.
	/// </summary>
	public override void OnDestory()
	{
		base.OnDestory();
		ObjectCell.m_SelectItem = null;
		ObjectCell.OnClick = null;
	}

	/// <summary>
	/// The keyword is added only when it is non-null; an empty string still adds "&amp;key=". If
	/// the table does not exist yet, only the URL is built and nothing is requested.
	/// </summary>
	public override void Refresh()
	{
		string api = CoreConfig.HomeUrl + "/app/api/lists?category=" + m_Category + "&from=list" + CoreConfig.GetOne().ApiCommonParams();
		if (m_Keywords != null) {
			api += "&key=" + m_Keywords;
		}

		if (m_SubsTableView != null) {
			m_SubsTableView.m_ReqUrl = api;
			m_SubsTableView.Refresh();
		}
	}

	/// <summary>
	/// Empty override; nothing runs when this page is enabled.
	/// </summary>
	public override void OnEnable()
	{

	}
}
