// Catalogue (issue 6): categories, brands, search, country, albums, product detail, contact us, share.
using UnityEngine;
using UnityEngine.Host;
using Xunit;

public class CatalogueTests
{
    /// <summary>
    /// Cat opens the first category on the home list, and Item opens the first product of the list
    /// page that follows.
    /// </summary>
    const string Cat = "tap HomePage/TableViewLayout(Clone)/TableView/Content/SubsCell(Clone)/Left";
    const string Item = "tap TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Left";
    /// <summary>
    /// Found is the output prefix of the first search result's button; the tests append a quoted
    /// title to it.
    /// </summary>
    const string Found = "HomePage/SearchPanel/TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Left: button ";

    /// <summary>
    /// Each call gets its own server and data folder, so no state carries over between these tests.
    /// </summary>
    static string Run(params string[] cmds)
    {
        using var server = new TestServer();
        return AppRun.Run(server, Temp.Dir("cat"), cmds);
    }

    [Fact] // J15
    public void CategoryOpensItsProducts()
    {
        string o = Run(Cat);
        Assert.Contains("== page ProductsListPage", o);
        Assert.Contains("ObjectCell(Clone)/Left: button \"Harbor three-seat sofa\"", o);
        Assert.Contains("ObjectCell(Clone)/Variable/Right: button \"Velvet corner sofa\"", o);
        Assert.DoesNotContain("Oak coffee table", o);
    }

    [Fact] // J15: scrolling to the end of a list asks the server for its next page
    public void ScrollingToTheEndLoadsTheNextPage()
    {
        // This taps the right-hand category of the first row. The five identical drags keep
        // scrolling to the end, so numbers 18 and 20 can only appear after later pages arrive.
        string o = Run("tap HomePage/TableViewLayout(Clone)/TableView/Content/SubsCell(Clone)/Variable/Right",
            "drag 540 300 540 1500", "drag 540 300 540 1500", "drag 540 300 540 1500", "drag 540 300 540 1500", "drag 540 300 540 1500");
        Assert.Contains("button \"Stacking chair no. 18\"", o);
        Assert.Contains("button \"Stacking chair no. 20\"", o);
    }

    [Fact] // J16
    public void BrandOpensItsDetailWithProducts()
    {
        // The BRANDS segment switches the home list from categories to brands before the first
        // brand is opened.
        string o = Run("tap HomePage/Segment/BRANDS", "tap HomePage/TableViewLayout(Clone)/TableView/Content/BrandCell(Clone)/Left");
        Assert.Contains("== page BrandDetailPage", o);
        Assert.Contains("Panel/Scroll/Viewport/Content/Description: \"Soft shapes for the living room\"", o);
        Assert.Contains("Panel/Logo: texture brand-1.png", o);
        Assert.Contains("button \"Cove armchair\"", o);
    }

    [Fact] // J17
    public void SearchListsOnlyMatchesAndCancelClosesIt()
    {
        string o = Run("type HomePage/NavigationBar/SearchInput oak", "tap HomePage/NavigationBar/Cancel");
        Assert.Contains(Found + "\"Oak coffee table\"", o);
        Assert.DoesNotContain(Found + "\"Harbor", o);
        // After Cancel, the result cell is reported gone and the search input is empty.
        Assert.Contains("HomePage/SearchPanel/TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Left: (gone)", o);
        Assert.Contains("HomePage/NavigationBar/SearchInput: input \"\"", o);
    }

    [Fact] // J18: the chosen country goes on later requests and is kept for the next start
    public void CountryIsSentOnLaterRequests()
    {
        using var server = new TestServer();
        string data = Temp.Dir("cat");
        // China is chosen in the filter panel, then the first product is opened, so the detail URL
        // is built after the choice.
        string o = AppRun.Run(server, data, "tap HomePage/NavigationBar/Filter", "tap HomePage/FilterPanel/Filter/Target/China", Cat, Item);
        Assert.Contains("WebView: loaded " + server.Url + "/app/detail?id=1", o);
        Assert.Matches("detail\\?id=1.*&country=2&.*&site=china", o);
        // This second run uses the same data folder and skips the filter. The country must still
        // appear, so it was kept.
        o = AppRun.Run(server, data, Cat, Item);
        Assert.Matches("detail\\?id=1.*&country=2&.*&site=china", o);
    }

    [Fact] // J18: each market lists only what is sold there
    public void TwoMarketsListDifferentProducts()
    {
        // "#2" addresses the second SubsCell row, whose left category holds the tables.
        const string Tables = "tap HomePage/TableViewLayout(Clone)/TableView/Content/SubsCell(Clone)#2/Left";
        string o = Run("tap HomePage/NavigationBar/Filter", "tap HomePage/FilterPanel/Filter/Target/China", Tables, "back",
            "tap HomePage/NavigationBar/Filter", "tap HomePage/FilterPanel/Filter/Target/Singapore", Tables);
        // The output is split at the Singapore tap. Before it is the China list, after it the
        // Singapore one.
        int at = o.IndexOf("> tap HomePage/FilterPanel/Filter/Target/Singapore");
        Assert.Contains("button \"Oak coffee table\"", o.Substring(0, at));
        Assert.DoesNotContain("button \"Slate dining table\"", o.Substring(0, at));
        Assert.Contains("button \"Slate dining table\"", o.Substring(at));
        Assert.DoesNotContain("button \"Oak coffee table\"", o.Substring(at));
    }

    [Fact] // J19
    public void DiscoverListsAlbumsAndAnAlbumItsProducts()
    {
        string o = Run("tap TabBar/Panel/Discover", "tap DiscoverPage/TableViewLayout(Clone)/TableView/Content/DiscoverCell(Clone)/Content");
        Assert.Contains("DiscoverCell(Clone)/Content: button \"Nordic living\"", o);
        Assert.Contains("== page AlbumDetailPage", o);
        Assert.Contains("NavigationBar/Title: \"Nordic living\"", o);
        Assert.Contains("button \"Alder cabinet\"", o);
    }

    [Fact] // J19: each album card sits in its own row, so a touch on the first and on the second card opens that card's album
    public void DiscoverCardsOpenTheirOwnAlbums()
    {
        string o = Run("tap TabBar/Panel/Discover", "touch 540 1372", "back", "touch 540 752");
        // Each title is searched from its own touch onward.
        Assert.Contains("NavigationBar/Title: \"Nordic living\"", o.Substring(o.IndexOf("> touch 540 1372")));
        Assert.Contains("NavigationBar/Title: \"Dining together\"", o.Substring(o.IndexOf("> touch 540 752")));
    }

    [Fact] // J20: the web view reports the page, leaving sends the dwell time
    public void ProductDetailLoadsItsPageAndSendsDwellTime()
    {
        using var server = new TestServer();
        // The three-second wait before back sets a lower bound on the dwell time sent when the
        // page is left.
        string o = AppRun.Run(server, Temp.Dir("cat"), Cat, Item, "wait 3", "back");
        // uid is empty because no one is signed in.
        Assert.Contains("WebView: loaded " + server.Url + "/app/detail?id=1&uid=&", o);
        Assert.Contains("\"Harbor three-seat sofa\": Harbor three-seat sofa", o);
        Assert.Contains("CommonBottomBar/Panel/Favorite: button \"Favourite\"", o);
        Assert.Contains("WebView: hidden", o);
        // The counters are checked in the store file the server writes under its data folder.
        string store = File.ReadAllText(Path.Combine(server.DataDir, "store.json"));
        Assert.Contains("\"3/product\": 1", store);
        // The pattern checks the first digit of product 1's seconds against 3 to 9. For example,
        // 3.4 after the three-second wait matches.
        Assert.Matches("\"seconds\": \\{\\s*\"1\": [3-9]", store);
    }

    [Fact] // J24
    public void ContactUsLoadsItsPageAndCalls()
    {
        // Panel/Button on the contact page dials the contact number, which is reported as an
        // OpenURL with the tel: scheme.
        string o = Run("tap TabBar/Panel/Me", "tap MePage/Panel/ContactButton", "tap Panel/Button");
        Assert.Contains("== page ContactPage", o);
        Assert.Contains("/app/contact?v=1", o);
        Assert.Contains("OpenURL tel://+000-55501234", o);
    }

    [Fact] // J25
    public void ShareReportsWhatWouldBeShared()
    {
        string o = Run(Cat, Item, "tap NavigationBar/Share");
        // The share report must carry the product title and a link to the share page for id 1.
        Assert.Matches("ShareSDK: .*title \"Harbor three-seat sofa\".*url \"http://[^\"]*/app/share\\?id=1&", o);
    }

    // ---- rules and error paths
    [Fact] // an empty search result and an empty list show their no-data panels; a search after returning from a list still opens items
    public void NoDataPanelsAndSearchAfterAList()
    {
        // "zzzz" matches nothing, which gives the no-data panel. The first category is opened and
        // left, then an Alder search result is opened, and finally the history page is shown.
        string o = Run("type HomePage/NavigationBar/SearchInput zzzz", "tap HomePage/NavigationBar/Cancel", Cat, "back",
            "type HomePage/NavigationBar/SearchInput Alder", "tap HomePage/SearchPanel/TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Left",
            "back", "tap HomePage/NavigationBar/Cancel", "tap TabBar/Panel/Me", "tap MePage/Panel/HistoryButton");
        Assert.Contains("HomePage/SearchPanel/TableViewLayout(Clone)/NoDataPanel/Title: \"No data found\"", o);
        // Only output from the Alder search on counts, so the loaded page belongs to that search.
        Assert.Contains("WebView: loaded", o.Substring(o.IndexOf("> type HomePage/NavigationBar/SearchInput Alder")));
        Assert.Contains("NavigationBar/Title: \"Alder cabinet\"", o);
        Assert.Contains("NoDataPanel/Text: \"You have not viewed anything yet\"", o);
    }

    [Fact] // no server: the lists show their error panel with a retry
    public void ListsShowTheErrorPanelWithoutAServer()
    {
        var server = new TestServer();
        // The server is stopped before the app starts, so every list request fails.
        server.Dispose();
        string o = AppRun.Run(server, Temp.Dir("cat"), "show");
        Assert.Contains("ErrorPanel/Title: \"Connection problem\"", o);
        Assert.Contains("ErrorPanel/Retry: button \"Retry\"", o);
    }
}

// J15's paged list (UITableView) in this process, where a page can still be on its way when the list refreshes.
[Collection("in-process")]
public class CatalogueListTests
{
    /// <summary>
    /// The class derives from CoreConfig only to reach its static mInstance. Clearing it makes
    /// GetOne start from a cleared instance.
    /// </summary>
    class Singleton : CoreConfig { public static void Clear() => mInstance = null; }

    [Fact] // a next page still on its way when the list refreshes is not added to the refreshed list
    public void RefreshDropsAPageStillOnItsWay()
    {
        using var server = new TestServer();
        // Both statics are saved here and restored in finally, so later tests in this process see
        // the old values.
        string oldData = Engine.PersistentDataPath, oldHome = CoreConfig.HomeUrl;
        Engine.PersistentDataPath = Temp.Dir("cat");
        Singleton.Clear();
        // The config is pointed at this test's server before any list asks for its URLs.
        CoreConfig.GetOne().InitConfig(new ConfigInfo { HomeUrl = server.Url });
        GameObject layout = UnityEngine.Object.Instantiate(Resources.Load("layouts/TableViewLayout")) as GameObject;
        try
        {
            UITableView view = layout.GetComponent<UITableView>();
            view.m_CellPrefab = (Resources.Load("cells/ObjectCell") as GameObject).GetComponent<ObjectCell>();
            // The request URL gets the app's common parameters, so the server answers as it would
            // for the app.
            view.m_ReqUrl = server.Url + "/app/api/lists?category=chair&from=list" + CoreConfig.GetOne().ApiCommonParams();
            view.Refresh();
            // Frames are pumped until the first page fills the list, for at most ten seconds.
            Pump(() => view.m_ItemList.Count > 0, 10);
            view.TableViewScrollToEnd();   // page 2, then page 1 again before page 2 comes
            view.Refresh();
            // Frames run for a full two seconds, because the condition is never true. A late page
            // 2 would have time to arrive and be added.
            Pump(() => false, 2);
            // Ten items is one page. Any count above that means the page still on its way was
            // added to the refreshed list.
            Assert.Equal(10, view.m_ItemList.Count);
        }
        finally
        {
            // The layout is destroyed and the statics restored even when an assert fails.
            UnityEngine.Object.DestroyImmediate(layout);
            Singleton.Clear();
            Engine.PersistentDataPath = oldData;
            CoreConfig.HomeUrl = oldHome;
        }
    }

    static void Pump(Func<bool> done, double seconds)
    {
        // Pump steps the engine one frame about every millisecond until done is true or the time
        // runs out. A timeout does not fail by itself; the asserts after it catch a wrong result.
        for (var watch = System.Diagnostics.Stopwatch.StartNew(); !done() && watch.Elapsed.TotalSeconds < seconds; Thread.Sleep(1))
            Engine.Frame();
    }
}
