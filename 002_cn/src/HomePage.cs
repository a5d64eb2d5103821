/*
 * Drives the home screen: a categories view and a brands view share one slot and are swapped by a
 * Seg2Page, a third view lists search results inside the search panel, and a country filter and a
 * category strip change what they load. Awake builds the three views and wires the buttons.
 * InitLoad then runs once the connection is up: it labels the categories, loads favourites and
 * calls Refresh. Refresh and OnSearch rebuild each view's request URL from the search input before
 * reloading. Static cell click handlers are set on every enable and cleared when the page is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using LitJson;
using BestHTTP;


public class HomePage : BasePage 
{
	public Component	m_CatagoryPanel;
	public Button		m_CatagoryButton;
	
	public Component	m_MaskPanel;

	public Component	m_SearchPanel;
	public InputField	m_SearchInput;
	public Button		m_CancelButton;
	
	public Component	m_FilterPanel;

	public SubsCell		m_SubsCell = null;
	public BrandCell	m_BrandCell = null;
	public ObjectCell	m_ItemCell = null;
	
	/// <summary>
	/// Currently selected category button; it starts as the first button in the category strip and
	/// is compared by reference.
	/// </summary>
	private Button		m_LastCate = null;
	/// <summary>
	/// Filter button whose name matches the stored country, or null when none matches; InitLoad
	/// moves the highlight onto it.
	/// </summary>
	private Button		m_StoreFilter = null;
	private string		m_CategoryKey = string.Empty;
	/// <summary>
	/// Currently highlighted country filter button; it starts as the first filter button found.
	/// </summary>
	private Button		m_LastFilter = null;
	private string		m_LastKeywords = string.Empty;
	private UITableView m_SubsTableView = null;
	private UITableView	m_BrandsTableView = null;
	private UITableView m_SearchTableView = null;
	/// <summary>
	/// Country names whose position is passed to SetCountry; a filter button's lowercased name is
	/// looked up here, and any name not listed falls back to entry 0.
	/// </summary>
	private List<string> m_Countries = new List<string>(new string[]{ "default", "singapore", "china", "malaysia", "cambodia", "indonesia", "myanmar", "vietnam" });

	
	public HomePage() {}
	
	public override void Awake()
	{
		BetweenBase catagory = m_CatagoryPanel.GetComponentInChildren<BetweenBase>(true);
		// The first button becomes the initial selection; each listener gets its own copy of the
		// loop variable, so every click passes its own button.
		foreach (Button b in catagory.GetComponentsInChildren<Button>()) {
			if (m_LastCate == null) {
				m_LastCate = b;
			}
			Button tmp = b;
			b.onClick.AddListener(delegate {
				OnCatagoryChange(tmp);
			});
		}

	    // The stored country name is lowercased so it compares case-insensitively with the filter
	    // buttons' object names below.
	    string countrySimpleName = CoreConfig.GetOne().GetCountryName().ToLower();
		
		foreach (Button b in m_FilterPanel.transform.Find("Filter").Find("Target").GetComponentsInChildren<Button>(true)) {
			if (b.name.ToLower().Equals(countrySimpleName))
				m_StoreFilter = b;
			if (m_LastFilter == null) {
				m_LastFilter = b;
			}
			Button tmp = b;
			b.onClick.AddListener(delegate {
				OnFilterChange(tmp);
			});
		}
		
		// Each list view is instantiated from the shared table-view prefab with its cell prefab, a
		// page size of 20 and an empty URL; Refresh fills in the URL later.
		var subsObj = Instantiate(Resources.Load(CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout))) as GameObject;
		m_SubsTableView = subsObj.GetComponent<UITableView>();
		m_SubsTableView.m_CellPrefab = m_SubsCell;
		m_SubsTableView.m_DoubleCell = true;
		m_SubsTableView.m_ReqUrl = string.Empty;
		m_SubsTableView.m_ReqNum = 20;
		m_SubsTableView.transform.SetParent(transform, false);
		// Sibling index 1 places the view right after the first child, so every later sibling
		// draws over it.
		m_SubsTableView.transform.SetSiblingIndex(1);
		RectTransform ownerRt = m_SubsTableView.GetComponent<RectTransform>();
		ownerRt.anchoredPosition3D = new Vector3(0, -158, 0);
		// Full page width and 258 units less than the page height, matching the brands view so
		// both fill the same slot.
		ownerRt.sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x,
										GetComponent<RectTransform>().sizeDelta.y-258);
		m_SubsTableView.gameObject.SetActive(true);

		var brandsObj = Instantiate(Resources.Load(CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout))) as GameObject;
		m_BrandsTableView = brandsObj.GetComponent<UITableView>();
		m_BrandsTableView.m_CellPrefab = m_BrandCell;
		m_BrandsTableView.m_DoubleCell = true;
		m_BrandsTableView.m_ReqUrl = string.Empty;
		m_BrandsTableView.m_ReqNum = 20;
		m_BrandsTableView.transform.SetParent(transform, false);
		m_BrandsTableView.transform.SetSiblingIndex(1);
		ownerRt = m_BrandsTableView.GetComponent<RectTransform>();
		ownerRt.anchoredPosition3D = new Vector3(0, -158, 0);
		ownerRt.sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x,
										GetComponent<RectTransform>().sizeDelta.y-258);
		m_BrandsTableView.gameObject.SetActive(true);
		
		var searchObj = Instantiate(Resources.Load(CoreConfig.GetOne().getPageLoadPath(PageTag.TableViewLayout))) as GameObject;
		m_SearchTableView = searchObj.GetComponent<UITableView>();
		m_SearchTableView.m_CellPrefab = m_ItemCell;
		m_SearchTableView.m_DoubleCell = true;
		m_SearchTableView.m_ReqUrl = string.Empty;
		m_SearchTableView.m_ReqNum = 20;
		// The search view lives under the search panel, so hiding that panel hides the results; a
		// zero size delta makes its size equal its anchor span.
		m_SearchTableView.transform.SetParent(m_SearchPanel.transform, false);
		ownerRt = m_SearchTableView.GetComponent<RectTransform>();
		ownerRt.anchoredPosition3D = new Vector3(0, 0, 0);
		ownerRt.sizeDelta = new Vector2(0, 0);
		m_SearchTableView.gameObject.SetActive(true);

		// onEndEdit fires on submit and also when the field loses focus.
		m_SearchInput.onEndEdit.AddListener(OnSearch);

		// put table view objects to slideable drag page component
		Seg2Page seg = GetComponentInChildren<Seg2Page>();
		seg.m_LeftSegView = m_SubsTableView;
		seg.m_RightSegView = m_BrandsTableView;

		InitAllEvents();

		// Initial loading only starts when MixGoSDKMain reports a working connection, and Invoke
		// delays it by 0.1 s, so it runs after Awake returns.
		if (MixGoSDKMain.IsConnectionOk()) {
			Invoke ("InitLoad", 0.1f);
		}
	}

	public override void OnDestory() 
	{
		base.OnDestory ();

		// Static state outlives the page, so the selected item and the click handler that captures
		// this page are cleared here.
		ObjectCell.m_SelectItem = null;
		ObjectCell.OnClick = null;
	}

	public override void Update() 
	{
		// Escape closes the search results only while they are showing.
		if (Input.GetKeyDown(KeyCode.Escape) && m_SearchPanel.gameObject.activeSelf) {
			CancelSearch();
		} 

		// Focusing the search input raises the mask; OnSearch lowers it again when editing ends.
		if(m_SearchInput.isFocused) {
			m_MaskPanel.gameObject.SetActive(true);
		}
	}
	
	public override void OnEnable()
	{
		// multi lang
		transform.Find("NavigationBar/SearchInput/Placeholder").GetComponentInChildren<Text>().text = MultiLang.text("show/search");
		transform.Find("Segment/CATEGORIES/Text").GetComponent<Text>().text = MultiLang.text("menu/catagories");
		transform.Find("Segment/BRANDS/Text").GetComponent<Text>().text = MultiLang.text("menu/brands");
		
		// The handlers are static and reassigned with =, so redoing this on every enable makes
		// this page's handlers current again if they were replaced elsewhere.
		InitAllEvents();
		// cat lang
		MixUIManager mixGoPageMgr = MixUIManager.GetOne();
		Transform TypeRt = transform.Find("CatagoryPanel/Catagory");
		// Labels are matched to categories by position; the loop stops when either the category
		// list or the label children run out.
		for (int i=0; i<mixGoPageMgr.m_Categories.Count && i<TypeRt.childCount; i++) {
			Transform typeObj = TypeRt.GetChild(i);
			CategoryItem catInfo = mixGoPageMgr.m_Categories [i];
			typeObj.Find("Type").GetComponent<Text>().text = MultiLang.text("category/" + catInfo.cate);
		}
	}

	private void InitAllEvents()
	{
		if (m_SubsCell != null)
			m_SubsCell.MultiLang_Prefix = "category/";

		// Opening a product raises its view count in memory, so a view_count of "41" becomes "42";
		// int.Parse throws if the string is not a whole number.
		ObjectCell.OnClick = ((int pos, ItemInfo item) => {	
			int newCount = int.Parse(item.view_count) + 1;
			item.view_count = string.Empty + newCount;

			ProductDetailPage dp = MixUIManager.GetOne ().NewPage (MixPageTag.ProductDetailPage) as ProductDetailPage;
			dp.m_ItemInfo = item;
			// Entering the detail page stamps the time, and leaving it reports the elapsed seconds
			// with the product id, so the stamp must be set before the back event reads it.
			dp.OnEnterEvent = delegate {
				MixUIManager.GetOne ().setTimeStamp (Time.fixedTime);
			};
			dp.OnBackEvent = delegate {
				float duration = Time.fixedTime - MixUIManager.GetOne ().getTimeStamp ();
				CoreConfig.GetOne ().RequestDot (3, int.Parse(item.id), "home", duration);
			};
			MixDebug.Log ("info:" + item.meta_type);
			MixUIManager.GetOne ().PushPage (dp);
		});
	
		SubsCell.OnClick = ((int pos, CategoryItem category) => {			
			// A category cell opens the product list for that category name, which also serves as
			// its title.
			ProductsListPage lp = MixUIManager.GetOne().NewPage(MixPageTag.ProductsListPage) as ProductsListPage;
			lp.m_Title = category.cate;
			lp.m_Category = category.cate;
			MixUIManager.GetOne().PushPage(lp);
		});
		
		BrandCell.OnClick = ((int pos, BrandItem info) => {
			BrandDetailPage bp = MixUIManager.GetOne().NewPage(MixPageTag.BrandDetailPage) as BrandDetailPage;
			bp.m_BrandInfo = info;
			MixUIManager.GetOne().PushPage(bp);
		});
	}

	/// <summary>
	/// The selected button's category is found by matching its transform against the label children
	/// by position. The URL is the category endpoint plus the common parameters, plus the search
	/// text as key when any is typed.
	/// </summary>
	private string GetSubsRequestUrl()
	{
		string strCategory = string.Empty;
		MixUIManager mixGoPageMgr = MixUIManager.GetOne();
		Transform TypeRt = transform.Find("CatagoryPanel/Catagory");
		for (int i=0; i<mixGoPageMgr.m_Categories.Count && i<TypeRt.childCount; i++) {
			Transform typeObj = TypeRt.GetChild(i);
			if (typeObj == m_LastCate.transform) {
				CategoryItem catInfo = mixGoPageMgr.m_Categories[i];
				strCategory = catInfo.cate;
			}
		}
		string strReqUrl = CoreConfig.HomeUrl + "/app/api/category?category=all" + CoreConfig.GetOne().ApiCommonParams();
		if (m_SearchInput.text.Length > 0) {
			strReqUrl += "&key=" + m_SearchInput.text;
		}
		return strReqUrl;
	}
	/// <summary>
	/// Same shape as the category URL but for the brand list; the search text, when present, is
	/// added as key.
	/// </summary>
	private string GetBrandsRequestUrl()
	{
		string strCategory = string.Empty;
		MixUIManager mixGoPageMgr = MixUIManager.GetOne();
		Transform TypeRt = transform.Find("CatagoryPanel/Catagory");
		for (int i=0; i<mixGoPageMgr.m_Categories.Count && i<TypeRt.childCount; i++) {
			Transform typeObj = TypeRt.GetChild(i);
			if (typeObj == m_LastCate.transform) {
				CategoryItem catInfo = mixGoPageMgr.m_Categories[i];
				strCategory = catInfo.cate;
			}
		}
		string strReqUrl = CoreConfig.HomeUrl + "/app/api/brandlist?vendor=1" + CoreConfig.GetOne().ApiCommonParams();
		if (m_SearchInput.text.Length > 0) {
			strReqUrl += "&key=" + m_SearchInput.text;
		}
		return strReqUrl;
	}
	/// <summary>
	/// Product search URL; the keyword is read from the input field, which holds the same text that
	/// onEndEdit passes to OnSearch.
	/// </summary>
	private string GetSearchRequestUrl()
	{	
		string strReqUrl = CoreConfig.HomeUrl + "/app/api/lists?category=all&from=home" + CoreConfig.GetOne().ApiCommonParams();
		if (m_SearchInput.text.Length > 0) {
			strReqUrl += "&key=" + m_SearchInput.text;
		}
		return strReqUrl;
	}

	private void RequsetFavoritesList()
	{
		// Requires a signed-in user, because both the token and the user id go into the query
		// string.
		var url = CoreConfig.HomeUrl + "/app/api/getfav?token="+ CoreConfig.GetOne().V.Token + "&id="+ CoreConfig.GetOne().V.UserId + CoreConfig.GetOne().ApiCommonParams();
		MixDebug.print(CoreConfig.HomeUrl + "/app/api/getfav");
		HTTPManager.SendRequest(url, OnFavoritesListResp);
	}
	
	private void OnFavoritesListResp(HTTPRequest req, HTTPResponse resp)
	{
		MixDebug.print(resp != null ? string.Format("Status Code: {0}-{1} Message: {2}", resp.StatusCode, resp.Message, resp.DataAsText) : "No response");
		// Only a finished request with a success status is parsed; timeouts, aborts and error
		// codes leave the favourites untouched.
		if (req.State == HTTPRequestStates.Finished) {
			if (resp.IsSuccess) {
				JsonData jdStatus = JsonMapper.ToObject(new JsonReader(resp.DataAsText));			
				// Status 0 replaces the shared favourites list with the entries of lists; otherwise
				// errcode 2 logs the user out.
				if ((int)jdStatus["status"] == 0)
				{
					JsonData jdArray = jdStatus["lists"];
					if(jdArray.Count > 0) {
						CoreConfig.GetOne().V.m_Favorites.Clear();
						for (int i = 0; i < jdArray.Count; ++i) { 
							CoreConfig.GetOne().V.m_Favorites.Add(new ItemInfo(jdArray[i]));
						}
					}
				} else {
					if ((int)jdStatus["errcode"] == (int)MixGoError.Unauthorized) {
						MixUIManager.GetOne().Logout();
					}
					return;
				}
			}
		}
	}

	public void InitLoad() 
	{
		MixUIManager mixGoPageMgr = MixUIManager.GetOne();

		// Only one of the two views stays active at first, so the categories view is the one
		// shown.
		if (m_SubsTableView.gameObject.activeSelf) {
			m_BrandsTableView.gameObject.SetActive(false);
		}

		// dot
		CoreConfig.GetOne().RequestDot (1, -1, "home", 0);

		// request version
		CoreConfig.GetOne().RequestVersion(null);

		Transform TypeRt = transform.Find("CatagoryPanel/Catagory");
		for (int i=0; i<mixGoPageMgr.m_Categories.Count && i<TypeRt.childCount; i++) {
			CategoryItem catInfo = mixGoPageMgr.m_Categories [i];
			Transform typeObj = TypeRt.GetChild(i);
			typeObj.Find("Type").GetComponent<Text>().text = MultiLang.text("category/" + catInfo.cate);
		}

		// Favourites are fetched only when a user id is stored.
		if (CoreConfig.GetOne().V.UserId != string.Empty) {
			RequsetFavoritesList();
		}

		// If the stored country is not the first filter button, the highlight moves to it; HSV
		// value 0.29 with no saturation is the grey used for every inactive button.
		if (m_StoreFilter != null && m_LastFilter != null && m_StoreFilter != m_LastFilter) {
			m_LastFilter.GetComponentInChildren<Text>(true).color = Color.HSVToRGB(0,0,0.29f);
			m_StoreFilter.GetComponentInChildren<Text>(true).color = MixUIManager.GetOne().ActiveColor;
			m_LastFilter = m_StoreFilter;
		}

		Refresh();
	}

	private void OnCategoryListResp(HTTPRequest req, HTTPResponse resp)
	{
		// A non-empty list replaces the shared categories, and entries beyond the number of label
		// children are dropped, so 10 items with 8 labels keep 8. An empty list keeps the old
		// categories and skips Refresh.
		if (req.State == HTTPRequestStates.Finished) {
			if (resp.IsSuccess) {
				JsonData jdCat = JsonMapper.ToObject(new JsonReader(resp.DataAsText));	
				if ((int)jdCat["status"] == 0)
				{
					JsonData jdArray = jdCat["lists"];
					if(jdArray.Count > 0) {
						MixUIManager.GetOne().m_Categories.Clear();
						Transform TypeRt = transform.Find("CatagoryPanel/Catagory");
						for(int i=0; i<jdArray.Count && i<TypeRt.childCount; ++i) {
							CategoryItem catInfo = new CategoryItem(jdArray[i]);
							MixUIManager.GetOne().m_Categories.Add(catInfo);
							Transform typeObj = TypeRt.GetChild(i);
							typeObj.Find("Type").GetComponent<Text>().text = MultiLang.text("category/" + catInfo.cate);
						}
						if (CoreConfig.GetOne().V.UserId != string.Empty) {
							RequsetFavoritesList();
						}
						Refresh();
					}
				} else {
					// Error code 2 logs the user out; any other failure is ignored.
					if ((int)jdCat["errcode"] == (int)MixGoError.Unauthorized) {
						MixUIManager.GetOne().Logout();
					} 
					return;
				}
			}
		}
	}

	// See base class
	public override void Refresh()
	{
		// URLs are rebuilt on every refresh so the current search text is included; views not yet
		// built are skipped.
		if (m_SubsTableView != null) {
			m_SubsTableView.m_ReqUrl = GetSubsRequestUrl();
			m_SubsTableView.Refresh();
		}
		if (m_BrandsTableView != null) {
			m_BrandsTableView.m_ReqUrl = GetBrandsRequestUrl();
			m_BrandsTableView.Refresh();
		}
	}

	private void ShowSystemInfo()
	{
		// Shows the screen height and the status bar height in a dialog.
		int statusCbHeight = ApplicationChrome.statusBarHeight();
		string title = "System Info";
		string content = "Screen:" + Screen.height + "/" + statusCbHeight;
		MessageDialog.Show(title, content, null);
	}

	private void UpdateCatagoryPanel()
	{
		BetweenBase bb = m_CatagoryPanel.GetComponentInChildren<BetweenBase>(true);
		
		// Old finish listeners are removed first so they do not pile up on each toggle.
		bb.OnFinish.RemoveAllListeners();
		GameObject panelButton = m_CatagoryPanel.transform.Find("Button").gameObject;
		GameObject objFix = transform.Find("NavigationBar").Find("FixBug").gameObject;
		// An active Button child marks the panel as open. Closing plays the tween backward and
		// hides its object only when the tween finishes, so the animation stays visible; opening
		// activates it before playing forward.
		if (panelButton.activeSelf) {
			bb.PlayReverse();
			bb.OnFinish.AddListener(delegate {
				bb.gameObject.SetActive(false);
			});
			panelButton.SetActive(false);
			objFix.SetActive(false);
			m_MaskPanel.gameObject.SetActive(false);
		} else {
			bb.gameObject.SetActive(true);
			bb.PlayForward();
			panelButton.SetActive(true);
			objFix.SetActive(true);
			m_MaskPanel.gameObject.SetActive(true);
		}
	}

	private void UpdateFilterPanel()
	{
		// The filter panel and the mask always switch together.
		if (m_FilterPanel.gameObject.activeSelf) {
			m_FilterPanel.gameObject.SetActive(false);
			m_MaskPanel.gameObject.SetActive(false);
		} else {
			m_FilterPanel.gameObject.SetActive(true);
			m_MaskPanel.gameObject.SetActive(true);
		}
	}

	// click on left button on top bar
	public void OnLeftButtonClick()
	{
	}

	// click on right button on top bar
	public void OnRightButtonClick()
	{
		UpdateFilterPanel();
	}

	// click one of cats button, update its title and icon color, refresh products view via new reqUrl cat
	public void OnCatagoryChange(Button target)
	{
		// Clicking the selected category does nothing. The second Image in the button's hierarchy,
		// counting inactive ones, is the selection marker and moves to the new button.
		if (m_LastCate != target) {
			m_LastCate.GetComponentInChildren<Text>(true).color = Color.HSVToRGB(0,0,0.29f);
			m_LastCate.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(false);

			target.GetComponentInChildren<Text>(true).color = MixUIManager.GetOne().ActiveColor;
			target.GetComponentsInChildren<Image>(true)[1].gameObject.SetActive(true);
			
			m_LastCate = target;

			// The reload is delayed by 0.3 s through Invoke.
			Invoke("Refresh", 0.3f);
		}
	}

	// click one of country filter buttons, update its title color, store the country and refresh
	public void OnFilterChange(Button target)
	{
		if (m_LastFilter != target) {
			m_LastFilter.GetComponentInChildren<Text>().color = Color.HSVToRGB(0,0,0.29f);
			target.GetComponentInChildren<Text>().color = MixUIManager.GetOne().ActiveColor;
			m_LastFilter = target;
			
			// A button named "Malaysia" gives index 3 and "malaysia"; a name not in m_Countries
			// saves index 0 and "default".
			string countryName = m_LastFilter.name;
			int index = 0;
			if(m_Countries.Contains(countryName.ToLower()))
			{
				index = m_Countries.IndexOf(countryName.ToLower());
			}
			else
			{
				countryName = m_Countries[0];
			}

			CoreConfig.GetOne().SetCountry(index, countryName.ToLower());
			Refresh();
		}
		// The panel is toggled even when the clicked country was already selected, so any click
		// closes it.
		UpdateFilterPanel();
	}

	private void OnSearch(string keywords)
	{
		// An empty submission hides the results and the cancel button; in both cases the mask
		// raised while typing is lowered.
		if (keywords != string.Empty) {
			InitAllEvents();
			m_SearchPanel.gameObject.SetActive(true);
			if (m_SearchTableView != null) {
				m_SearchTableView.m_ReqUrl = GetSearchRequestUrl();
				m_SearchTableView.Refresh();
			}
			m_LastKeywords = keywords;
			m_CancelButton.gameObject.SetActive(true);
			m_CatagoryButton.gameObject.SetActive(false);
		} else {
			m_SearchPanel.gameObject.SetActive(false);
			m_CancelButton.gameObject.SetActive(false);
			m_CatagoryButton.gameObject.SetActive(false);
		}
		m_MaskPanel.gameObject.SetActive(false);
	}

	public void CancelSearch()
	{
		// Clearing the input also removes the key from the URLs that later Refresh calls build.
		m_SearchInput.text = string.Empty;
		m_SearchPanel.gameObject.SetActive(false);
		m_CancelButton.gameObject.SetActive(false);
		m_CatagoryButton.gameObject.SetActive(false);
	}
}
