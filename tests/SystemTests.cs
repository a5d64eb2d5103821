// Settings and system (issue 11): start-up advert and intro, language, clear cache, check for
// update, deep links, usage dots and hits; then the rules and error paths they rest on.
using System.Text.Json.Nodes;
using System.Xml.Linq;
using Xunit;

/// <summary>
/// End-to-end tests of the settings and start-up flow, and unit checks of the rules behind it; most
/// tests drive the app through a TestServer and match the text the app writes for each command.
/// </summary>
public class SystemTests
{
    /// <summary>
    /// Home and Product are tapped in that order: the first category cell on the home page, then
    /// the first product in the list it opens.
    /// </summary>
    const string Home = "HomePage/TableViewLayout(Clone)/TableView/Content/SubsCell(Clone)/Left";
    const string Product = "TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Left";
    /// <summary>
    /// Name of the model's folder under gxg/singar, used to check that the download was cached,
    /// removed and then cached again.
    /// </summary>
    const string Model = "656c4a50929241bf91954deb12af5840";
    /// <summary>
    /// Two taps that reach the settings page from the tab bar; tests add their own taps after
    /// these.
    /// </summary>
    static readonly string[] Settings = { "tap TabBar/Panel/Me", "tap MePage/Panel/SettingsButton" };
    /// <summary>
    /// Goes from home to the first product and presses play; the final two-second wait gives the
    /// model time to load before the next command.
    /// </summary>
    static readonly string[] OpenModel = { "tap TabBar/Panel/Home", "tap " + Home, "tap " + Product, "tap CommonBottomBar/Play", "wait 2" };

    /// <summary>
    /// Passes false as AppSession's third argument, unlike AppRun.Run; the tests that check the
    /// advert and intro pages start through this helper. The using disposes the session once End
    /// has returned its output.
    /// </summary>
    static string Raw(TestServer server, string dataDir, params string[] commands)
    {
        using AppSession app = new AppSession(server, dataDir, false);
        app.Send(commands);
        return app.End();
    }

    // A server whose catalogue is the seed's changed by edit.
    static TestServer ServerWith(Action<JsonObject> edit)
    {
        // Each call gets a fresh directory, so edits never change the seed catalogue that other
        // tests read.
        string dir = Temp.Dir("server");
        JsonObject cat = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "catalogue.json"))).AsObject();
        // The edit changes the parsed object in place, and the result is written before the server
        // is built on that directory.
        edit(cat);
        File.WriteAllText(Path.Combine(dir, "catalogue.json"), cat.ToJsonString());
        return new TestServer(dir);
    }

    /// <summary>
    /// Returns the output from the first occurrence of marker, so a repeated command such as "&gt;
    /// tap Next" is matched at its first use; a missing marker makes IndexOf return -1 and
    /// Substring throw.
    /// </summary>
    static string After(string output, string marker) => output.Substring(output.IndexOf(marker));

    [Fact]
    public void FirstStartShowsAdvertThenIntroThenHomeAndLaterStartsSkipTheIntro()
    {
        using var server = new TestServer();
        string data = Temp.Dir("system");
        // The last two Next taps step through the remaining intro slides and so reach the home
        // page.
        string o = Raw(server, data, "wait 1", "tap Skip", "tap Next", "show", "tap Prev", "show", "tap Next", "tap Next");
        Assert.StartsWith("== page StartAdvPage", After(o, "== page"));
        // Checks that the Skip label counts down across the one-second wait.
        Assert.Matches("Skip: button \"[46]秒\"[^>]*> wait 1\\s+== page StartAdvPage\\(Clone\\)\\s+Skip: button \"[35]秒\"", o);
        string intro = After(o, "> tap Skip");
        Assert.Contains("== page IntroducePage", intro);
        Assert.Contains("Pages/Page1/Title: \"Virtual reality\"", intro);
        Assert.Contains("Next: button \"Next\"", intro);
        // The slide on top is the last child of Pages: Next brings Page1 up, Prev puts Page2 back.
        string afterNext = After(o, "> tap Next"), afterPrev = After(o, "> tap Prev");
        // Listed earlier means lower in the stack, so after Next, Page1 is printed last and is on
        // top.
        Assert.True(afterNext.IndexOf("Pages/Page2/Title") < afterNext.IndexOf("Pages/Page1/Title"));
        Assert.True(afterPrev.IndexOf("Pages/Page1/Title") < afterPrev.IndexOf("Pages/Page2/Title"));
        // Removing carriage returns lets this two-line expectation match whatever line endings the
        // app writes.
        Assert.Contains("== closed page IntroducePage(Clone)\n== page TabMainPage", o.Replace("\r", ""));

        // The same data directory means the intro is remembered as seen; seven seconds lets the
        // advert run out without a tap.
        o = Raw(server, data, "wait 7");
        Assert.Contains("== page StartAdvPage", o);
        Assert.Contains("== closed page StartAdvPage(Clone)\n== page TabMainPage", After(o, "> wait 7").Replace("\r", ""));
        Assert.DoesNotContain("IntroducePage", o);

        o = Raw(server, data, "tap Advert");
        Assert.Matches("OpenURL " + server.Url + "/app/detail\\?id=\\d+", o);
        Assert.Contains("== page TabMainPage", After(o, "> tap Advert"));
    }

    [Fact]
    public void LanguageSwitchesToChineseSurvivesARestartAndSwitchesBack()
    {
        using var server = new TestServer();
        string data = Temp.Dir("system");
        // The first back returns to settings in Chinese, and the second returns to the tab page,
        // whose Home label is also in Chinese.
        string o = AppRun.Run(server, data, Settings.Concat(new[] { "tap Panel/LanguageButton", "tap Lang/Chinese", "back", "back", "tap TabBar/Panel/Home" }).ToArray());
        Assert.Contains("NavigationBar/Title: \"语言\"", After(o, "> tap Lang/Chinese"));
        Assert.Contains("Panel/ClearButton: button \"清除缓存\"", After(o, "> back"));
        Assert.Contains("TabBar/Panel/Home: button \"展示\"", After(o, "> back"));

        // The language is only switched at the end of this second run, so the Chinese labels seen
        // before that show the choice outlived the restart.
        o = AppRun.Run(server, data, Settings.Concat(new[] { "tap Panel/LanguageButton", "tap Lang/English", "back" }).ToArray());
        Assert.Contains("HomePage/Segment/CATEGORIES: button \"分类\"", o);
        Assert.Contains("button \"沙发\"", o);   // from the server's zh-cn pack
        Assert.Contains("Panel/ClearButton: button \"Clear cache\"", After(o, "> tap Lang/English"));
    }

    [Fact]
    public void ClearCacheConfirmsThenTheModelCacheAndMarksAreGoneAndTheModelDownloadsAgain()
    {
        using var server = new TestServer();
        string data = Temp.Dir("system");
        using AppSession app = new AppSession(server, data);
        app.Send(OpenModel);
        app.WaitFor("Sofa_Grey/Seat: material");
        Assert.True(Directory.Exists(Path.Combine(data, "gxg", "singar", Model)));
        Assert.True(File.Exists(Path.Combine(data, "gxg", "uidata", "diystat.dt")));
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(data, "UnityCache")));

        // Three backs leave the viewer and product pages before settings is opened.
        app.Send(new[] { "back", "back", "back" }.Concat(Settings).Append("tap Panel/ClearButton").ToArray());
        // WaitFor takes a regular expression, which is why the question mark is escaped.
        app.WaitFor("Panel/Message: \"Delete the downloaded models and pictures\\?\"");
        app.Send("tap Panel/Confirm/YesButton");
        app.WaitFor("closed dialog ConfirmDialog");
        Assert.False(Directory.Exists(Path.Combine(data, "gxg", "singar")));
        Assert.False(Directory.Exists(Path.Combine(data, "gxg", "uidata")));
        Assert.False(Directory.Exists(Path.Combine(data, "UnityCache")));

        // One back leaves settings, then the same model is opened again and must be downloaded
        // anew.
        app.Send(new[] { "back" }.Concat(OpenModel).ToArray());
        app.WaitFor("Sofa_Grey/Seat: material");
        app.End();
        Assert.True(Directory.Exists(Path.Combine(data, "gxg", "singar", Model)));
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(data, "UnityCache")));
    }

    [Fact]
    public void CheckForUpdateOffersANewerVersionAndSaysAnEqualOneIsCurrent()
    {
        // Setting the catalogue's version higher than the seed's makes the app offer an update,
        // and Yes opens a link on the test server.
        using (var newer = ServerWith(cat => cat["version"]["version"] = "61"))
        {
            string o = AppRun.Run(newer, Temp.Dir("system"), Settings.Concat(new[] { "tap Panel/VersionButton", "tap Panel/Confirm/YesButton" }).ToArray());
            Assert.Contains("Panel/Message: \"A new version is available. Update now?\"", o);
            Assert.Contains("OpenURL " + newer.Url, After(o, "> tap Panel/Confirm/YesButton"));   // the store for this platform
        }
        using var same = new TestServer();
        string s = AppRun.Run(same, Temp.Dir("system"), Settings.Append("tap Panel/VersionButton").ToArray());
        Assert.Contains("Panel/Content: \"You have the latest version: v6.0\"", s);
        Assert.DoesNotContain("OpenURL", s);
    }

    [Fact]
    public void AnAppLinkSentToTheAppOpensItsPage()
    {
        using var server = new TestServer();
        string o = AppRun.Run(server, Temp.Dir("system"), "send MixUIManager JumpToUrl app://mixgo/ProductsListPage/ProductsListPage", "back");
        string link = After(o, "> send");
        Assert.Contains("== page ProductsListPage", link);
        Assert.Contains("button \"Harbor three-seat sofa\"", link);
        Assert.Contains("== page TabMainPage", After(link, "> back"));
    }

    [Fact]
    public void TheServerCountsHomeAndProductDotsAndModelHits()
    {
        using var server = new TestServer();
        AppRun.Run(server, Temp.Dir("system"), OpenModel.Concat(new[] { "back", "wait 3", "back" }).ToArray());
        // The server writes its counters to store.json in its data directory, and the test reads
        // them after the app run ends.
        JsonNode store = JsonNode.Parse(File.ReadAllText(Path.Combine(server.DataDir, "store.json")));
        Assert.True((int)store["dots"]["1/home"] >= 1);
        Assert.Equal(1, (int)store["dots"]["3/product"]);
        // The wait of three seconds inside the viewer must show up as at least three seconds for
        // that model.
        Assert.True((double)store["seconds"]["1"] >= 3);
        Assert.Equal(1, (int)store["views"]["1"]);
    }

    // ---- rules and error paths

    [Fact]
    public void WithoutAnAdvertOrAVersionTheStartGoesOnAndTheCheckShowsTheCurrentVersion()
    {
        // With both sections gone, the start goes straight to the intro and the version check
        // falls back to the app's own version.
        using var server = ServerWith(cat => { cat.Remove("adverts"); cat.Remove("version"); });
        string o = Raw(server, Temp.Dir("system"), "back", "tap TabBar/Panel/Me", "tap MePage/Panel/SettingsButton", "tap Panel/VersionButton");
        Assert.StartsWith("== page IntroducePage", After(o, "== page"));
        Assert.Contains("== page TabMainPage", After(o, "> back"));   // Back on the intro goes home, not to an empty screen
        Assert.Contains("Panel/Content: \"v6.0\"", o);
    }

    [Fact]
    public void VersionDataReadsItsFieldsOnlyOnSuccess()
    {
        // A status of 0 makes the fields be read; a nonzero status leaves version null.
        VersionData ok = new VersionData(LitJson.JsonMapper.ToObject("{\"status\":0,\"errcode\":0,\"errmsg\":\"\",\"version\":\"61\",\"force\":\"0\",\"android_url\":\"a\",\"ios_url\":\"i\"}"));
        Assert.Equal("61", ok.version);
        VersionData failed = new VersionData(LitJson.JsonMapper.ToObject("{\"status\":1,\"errcode\":1,\"errmsg\":\"no version\"}"));
        Assert.Null(failed.version);
    }

    [Fact]
    public void BothLanguagePacksHoldTheSameKeysAndTheSdkPackIsMarked()
    {
        string lang = Path.Combine(AppContext.BaseDirectory, "Resources", "lang");
        // Collects the name attribute of every child of Default across all XML files in one
        // language folder.
        HashSet<string> Keys(string code) => Directory.GetFiles(Path.Combine(lang, code), "*.xml")
            .SelectMany(f => XDocument.Load(f).Root.Element("Default").Elements()).Select(e => (string)e.Attribute("name")).ToHashSet();
        HashSet<string> en = Keys("us-en"), zh = Keys("zh-cn");
        Assert.True(en.SetEquals(zh));
        // Every key must already be in lower case.
        Assert.All(en, k => Assert.Equal(k.ToLowerInvariant(), k));
        // Both packs' sdk.xml must carry this marker.
        Assert.Contains("RalraToSDK", File.ReadAllText(Path.Combine(lang, "us-en", "sdk.xml")));
        Assert.Contains("RalraToSDK", File.ReadAllText(Path.Combine(lang, "zh-cn", "sdk.xml")));
    }
}
