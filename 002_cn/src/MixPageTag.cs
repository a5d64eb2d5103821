/*
 * Declares the app's page identifiers as static PageTag instances, each pairing a page name with a
 * group string. Other code passes these to PushPage, NewPage and the manager's view-page settings
 * to choose which page to show.
 */
using HeritableEnum;
using UnityEngine;

public class MixPageTag : PageTag
{
    /// <summary>
    /// Only forwards name and type to PageTag, and this class adds no state of its own.
    /// </summary>
    public MixPageTag(string name, string type) : base(name, type){}

    //主界面
    public static PageTag IntroducePage = new MixPageTag("IntroducePage", "pages");
    /// <summary>
    /// StartUI and ShowMainPage push this tag in every case.
    /// </summary>
    public static PageTag TabMainPage = new MixPageTag("TabMainPage", "pages");
    public static PageTag LanguagePage = new MixPageTag("LanguagePage", "pages");
    public static PageTag FavoritesPage = new MixPageTag("FavoritesPage", "pages");
    public static PageTag HistoryPage = new MixPageTag("HistoryPage", "pages");
    public static PageTag ContactPage = new MixPageTag("ContactPage", "pages");
    public static PageTag SettingsPage = new MixPageTag("SettingsPage", "pages");
	public static PageTag MyARPage = new MixPageTag("MyARPage", "pages");
	public static PageTag PasswordPage = new MixPageTag("PasswordPage", "pages");
	public static PageTag ARHelpPage = new MixPageTag("ARHelpPage", "pages");
	public static PageTag AlbumDetailPage = new MixPageTag("AlbumDetailPage", "pages");
	public static PageTag ProductDetailPage = new MixPageTag("ProductDetailPage", "pages");
	public static PageTag DealersPage = new MixPageTag("DealersPage", "pages");
	public static PageTag BrandDetailPage = new MixPageTag("BrandDetailPage", "pages");
	public static PageTag ProductsListPage = new MixPageTag("ProductsListPage", "pages");
	
	//Sentosa
	public static PageTag SentosaVideoPage = new MixPageTag("SentosaVideoPage", "projects/sentosa");
	public static PageTag SentosaOperaPage = new MixPageTag("SentosaOperaPage", "projects/sentosa");
	public static PageTag SentosaPhotoPage = new MixPageTag("SentosaPhotoPage", "projects/sentosa");
	public static PageTag SentosaScrawlPage = new MixPageTag("SentosaScrawlPage", "projects/sentosa");
	public static PageTag SentosaGamePage = new MixPageTag("SentosaGamePage", "projects/sentosa");
	
	/// <summary>
	/// InitConfig assigns these three as the manager's login, register and recover pages, and
	/// MePage pushes AgentLoginPage on logout.
	/// </summary>
	public static PageTag AgentLoginPage = new MixPageTag("AgentLoginPage", "pages");
	public static PageTag VisitRegisterPage = new MixPageTag("VisitRegisterPage", "pages");
    public static PageTag BackPawPage = new MixPageTag("BackPawPage", "pages");
	
	/// <summary>
	/// MyDiyViewerPage becomes the manager's DIY view page. MePage's ShowInvite and ShowMyList push
	/// MyInviteCodePage and CustomerManager.
	/// </summary>
	public static PageTag MyDiyViewerPage = new MixPageTag("MyDiyViewerPage", "pages");
    public static PageTag MyInviteCodePage = new MixPageTag("MyInviteCodePage", "pages");
	public static PageTag CustomerManager = new MixPageTag("CustomerManager", "pages");
    public static PageTag MyFavoritesListPage = new MixPageTag("MyFavoritesListPage", "pages");
}
