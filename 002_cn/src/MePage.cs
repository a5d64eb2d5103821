/*
 * Drives the "me" tab. It localizes the labels, lays out the menu buttons by login type, and
 * fetches the user's profile to fill the profile header and avatar. RequsetUserProfile sends the
 * request and OnResp handles it. OnResp stores the parsed ProfileData on MixUIManager and starts
 * an avatar download, whose texture OnThumbnail swaps in. The public Show methods push other pages
 * through MixUIManager, and several of them first check CoreConfig's UserId and show a
 * not-logged-in dialog when it is empty. Logout clears the stored login, returns the tab bar to
 * its first tab and opens the agent login page.
 */
using HeritableEnum;
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using BestHTTP;

public class MePage : BasePage
{
	GameObject MyARButton;
	GameObject InviteButton;
	GameObject HistoryButton;
	GameObject FavoritesButton;
	GameObject ContactButton;
	GameObject SettingsButton;
	
	/// <summary>
	/// Starts true and is only ever set to true again in OnResp, so every OnEnable sends a fresh
	/// profile request.
	/// </summary>
	private bool m_Inited = true;
	
	public MePage()
	{
	}

	override public void Awake()
	{
		// The profile URL is built from the stored id and token, so the request is sent only when
		// an id is stored.
		if(CoreConfig.GetOne().V.UserId != string.Empty)
		{
			RequsetUserProfile();
		}
	}
	
	// Update is called once per frame
	override public void Update ()
	{
	}
	
	override public void OnEnable()
	{
		transform.Find("NavigationBar/Title").GetComponentInChildren<Text>().text = MultiLang.text("me/me");
		transform.Find("Panel/ProfileButton/Position").GetComponentInChildren<Text>().text = MultiLang.text("me/company");
		transform.Find("Panel/ProfileButton/Company").GetComponentInChildren<Text>().text = MultiLang.text("me/name");
		transform.Find("Panel/ProfileButton/Name").GetComponentInChildren<Text>().text = MultiLang.text("me/title");
		
		// Button references are looked up again on every enable rather than cached once.
		MyARButton = transform.Find("Panel/MyARButton").gameObject;
		InviteButton = transform.Find("Panel/InviteButton").gameObject;
		
		HistoryButton = transform.Find("Panel/HistoryButton").gameObject;
		FavoritesButton = transform.Find("Panel/FavoritesButton").gameObject;
		ContactButton = transform.Find("Panel/ContactButton").gameObject;
		SettingsButton = transform.Find("Panel/SettingsButton").gameObject;
		
		MyARButton.GetComponentInChildren<Text>(true).text = MultiLang.text("me/list");
		InviteButton.GetComponentInChildren<Text>(true).text = MultiLang.text("me/invite");
		
		HistoryButton.GetComponentInChildren<Text>().text = MultiLang.text("me/history");
		FavoritesButton.GetComponentInChildren<Text>().text = MultiLang.text("me/favorites");
		ContactButton.GetComponentInChildren<Text>().text = MultiLang.text("me/contact-us");
		SettingsButton.GetComponentInChildren<Text>().text = MultiLang.text("me/other-settings");
		
		// Login type 2 shows the list and invite buttons. Each stacked button is 80 high and the
		// top insets step by 80 so rows abut: Contact 390, Favorites 470, History 550, Settings
		// 630.
		if(CoreConfig.GetOne().V.LoginInfo.type == 2)
		{
			MyARButton.gameObject.SetActive(true);
			InviteButton.gameObject.SetActive(true);
			ContactButton.gameObject.SetActive(true);
			
			FavoritesButton.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 470, 80);
			HistoryButton.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 550, 80);
			SettingsButton.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 630, 80);
			ContactButton.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 390, 80);
		}
		else
		{
			// Other login types hide both buttons and reorder the stack: Favorites 230, History
			// 310, Settings 390, and Contact moves to the bottom at 470.
			MyARButton.gameObject.SetActive(false);
			InviteButton.gameObject.SetActive(false);
			ContactButton.gameObject.SetActive(true);
			
			FavoritesButton.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 230, 80);
			HistoryButton.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 310, 80);
			SettingsButton.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 390, 80);
			ContactButton.GetComponent<RectTransform>().SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 470, 80);
			
		}
		
		// The logout row doubles as a sign-in button, and OnLogoutClick branches on the same
		// UserId test.
		if(CoreConfig.GetOne().V.UserId != string.Empty)
		{
			transform.Find("Logout/Text").GetComponentInChildren<Text>().text = MultiLang.text("me/signout");
		}
		else
		{
			transform.Find("Logout/Text").GetComponentInChildren<Text>().text = MultiLang.text("me/signin");
		}
		
		if(m_Inited)
		{
			RequsetUserProfile();
		}
		// Fixed text replaces the Position label right after the request is sent, before any
		// response arrives.
		transform.Find("Panel/ProfileButton/Position").GetComponentInChildren<Text>().text = "示例市示例区示例路1号";
	}
	
	/// <summary>
	/// Appends the common API parameters to the id and token. The logged line leaves the token out,
	/// and the response arrives later in OnResp.
	/// </summary>
	private void RequsetUserProfile()
	{
		string url = CoreConfig.HomeUrl + "/app/api/profile?id=" + CoreConfig.GetOne().V.UserId + "&token=" + CoreConfig.GetOne().V.Token + CoreConfig.GetOne().ApiCommonParams();
		MixDebug.print(CoreConfig.HomeUrl + "/app/api/profile?id=" + CoreConfig.GetOne().V.UserId);
		HTTPRequest request = new HTTPRequest(new System.Uri(url), OnResp);
		HTTPManager.SendRequest(request);
	}

	public void ShowMyInviteCode()
	{
		
	}
	
	/// <summary>
	/// The log line handles a null resp. Beyond that, resp is only read in the Finished case, and
	/// every other request state falls to default without changing the page.
	/// </summary>
	void OnResp(HTTPRequest req, HTTPResponse resp)
	{
		MixDebug.print(resp != null ? string.Format("Status Code: {0}-{1} Message: {2}",resp.StatusCode, resp.Message, resp.DataAsText) : "No response");
		m_Inited = true;
		
		string errormsg = string.Empty;
		switch (req.State)
		{
		// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (resp.IsSuccess)
			{
				// The JSON is parsed and a ProfileData built before the status check, and
				// data["status"] is read as an integer.
				JsonData data = JsonMapper.ToObject(new JsonReader(resp.DataAsText));
				ProfileData profile = new ProfileData(data);
				if((int)data["status"] == 0)
				{
					string detail = string.Empty;
					// The prefix is chosen by login type: type 2 gets the seller label and any
					// other type the visitor label, followed by the profile name.
					if(CoreConfig.GetOne().V.LoginInfo.type == 2)
					{
						detail = MultiLang.text("me/seller") + profile.name;
					}
					else
					{
						detail = MultiLang.text("me/visitor") + profile.name;
					}
					transform.Find("Panel/ProfileButton/Name").GetComponentInChildren<Text>().text = detail;
					transform.Find("Panel/ProfileButton/Company").GetComponentInChildren<Text>().text = "示例家具";
					transform.Find("Panel/ProfileButton/Position").GetComponentInChildren<Text>().text = "示例市示例区示例路1号";
					// Shares the profile with other pages through the manager.
					MixUIManager.GetOne().m_Profile = profile;
					
					// Loads the avatar from profile.photo with file use and caching enabled, and
					// OnThumbnail receives the texture.
					LLOptions options = new LLOptions();
					options.onImageLoad = OnThumbnail;
					options.setUseFile(true).setUseCache(true).setCacheLife(432000);
					LeanLoader.load(profile.photo, options);
				}
				else if((int)data["errcode"] == (int)MixGoError.Unauthorized)
				{
				}
			}
			else
			{
				errormsg = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
					resp.StatusCode,
					resp.Message,
					resp.DataAsText);
			}
			break;
		default:
			
			break;
		}
	}
	
	/// <summary>
	/// Destroys the texture already on the RawImage before assigning the new one, so repeated
	/// profile loads don't leave old textures alive.
	/// </summary>
	void OnThumbnail(Texture2D tex)
	{
		RawImage raw = transform.Find("Panel/ProfileButton/Avatar/Image").GetComponent<RawImage>();
		if (raw.texture != null)
		{
			UnityEngine.Object.Destroy(raw.texture);
		}
		raw.texture = tex;
	}
	
	public void ShowInvite()
	{
		MixUIManager.GetOne().PushPage(MixPageTag.MyInviteCodePage);
	}
	
	public void ShowMyList()
	{
		MixUIManager.GetOne().PushPage(MixPageTag.CustomerManager);
	}

	public void ShowMyAR()
	{
		if(CoreConfig.GetOne().V.UserId != string.Empty)
		{
			MixUIManager.GetOne().PushPage(MixPageTag.MyARPage);
		}
		else
		{
			MessageDialog.Show(MultiLang.text("me/not-login"), MultiLang.text("me/not-login-warning"), null);
		}
	}
	
	/// <summary>
	/// NewPage creates the web page first so its URL, which carries the token and id, and its title
	/// can be set before PushPage shows it.
	/// </summary>
	public void ShowProfile()
	{
		if(CoreConfig.GetOne().V.UserId != string.Empty)
		{
			WebViewPage page = MixUIManager.GetOne().NewPage(PageTag.WebPage) as WebViewPage;
			page.m_Site = CoreConfig.HomeUrl + "/app/profile?token=" + CoreConfig.GetOne().V.Token + "&id=" + CoreConfig.GetOne().V.UserId + CoreConfig.GetOne().ApiCommonParams();
			page.m_Title = MultiLang.text("profile/profile");
			MixUIManager.GetOne().PushPage(page);
		}
		else
		{
			MessageDialog.Show(MultiLang.text("me/not-login"), MultiLang.text("me/not-login-warning"), null);
		}
	}
	
	public void ShowFavorites()
	{
		if(CoreConfig.GetOne().V.UserId != string.Empty)
		{
			MixUIManager.GetOne().PushPage(MixPageTag.FavoritesPage);
		}
		else
		{
			MessageDialog.Show(MultiLang.text("me/not-login"), MultiLang.text("me/not-login-warning"), null);
		}
	}
	
	public void ShowHistory()
	{
		MixUIManager.GetOne().PushPage(MixPageTag.HistoryPage);
	}
	
	public void ShowContact()
	{
		MixUIManager.GetOne().PushPage(MixPageTag.ContactPage);
	}
	
	public void ShowSettings()
	{
		MixUIManager.GetOne().PushPage(MixPageTag.SettingsPage);
	}
	
	/// <summary>
	/// A signed-in user must confirm first. When signed out, Logout runs at once and leads straight
	/// to the login page.
	/// </summary>
	public void OnLogoutClick()
	{
		if(CoreConfig.GetOne().V.UserId != string.Empty)
		{
			ConfirmDialog.Show(MultiLang.text("xxx/signout"), MultiLang.text("xxx/signout-detail"), Logout);
		}
		else
		{
			Logout();
		}
	}

	/// <summary>
	/// Passes an empty LoginData to clear the stored login, then resets the tab bar to tab 0 if
	/// this page sits under a TabPage. It then pops the current page and pushes the agent login
	/// page.
	/// </summary>
	private void Logout()
	{
		CoreConfig.GetOne().UpdateLoginInfo(new LoginData(), null);

		TabPage tab = GetComponentInParent<TabPage>();
		if(tab != null)
		{
			tab.OnTab(0);
		}
		
		MixUIManager.GetOne().PopPage();
		MixGoSDKMain.GetOne().PushPage(MixPageTag.AgentLoginPage);
	}
}
