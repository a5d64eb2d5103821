// AR DIY (issues 10, 15): the DIY tab's viewer (the phone finds the floor and the models are placed
// on it), the DIY market (category, brand, search), the placed object's panel, copy/delete/height/light/reset on a model brought from the 3D viewer, the
// guide and its saved step, back to the previous tab; then the error paths these rest on.
using Xunit;

public class DiyTests
{
    const string Diy = "tap TabBar/Panel/DIY";
    const string AddModel = "tap Portrait/UIPanel/GuidePanel/AddModel";
    const string Home = "Portrait/UIPanel/FilterPanel/Container/HomePanel/";
    const string Cat = "Portrait/UIPanel/FilterPanel/Container/CategoryPanel/ContentsView/TableViewLayout(Clone)/TableView/Content/FavoriteCell(Clone)/";
    const string Sofas = "tap " + Home + "ContentsView/TableViewLayout(Clone)/TableView/Content/SubsCell(Clone)/Left";
    const string Chairs = "tap " + Home + "ContentsView/TableViewLayout(Clone)/TableView/Content/SubsCell(Clone)/Variable/Right";
    const string AddFirst = "tap " + Cat + "Left/Add";
    const string Btn = "tap Portrait/UIPanel/SelectPanel/FunPanel/BtnPanel/";
    const string Root = "MainObjRoot/DiyObj(Clone)/TargetParent/";
    const string Sofa = "656c4a50929241bf91954deb12af5840";
    const string Center = "touch 540 960";
    const string Found = "ground 540 960", OK = "tap Portrait/UIPanel/DetectPanel/ConfirmUI/OK";
    static readonly string[] PlaceSofa = { Diy, Found, OK, AddModel, Sofas, AddFirst, AddFirst };
    static readonly string[] FromViewer = { "tap HomePage/TableViewLayout(Clone)/TableView/Content/SubsCell(Clone)/Left",
        "tap TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Left", "tap CommonBottomBar/Play", "tap UIPanel/ToolPanel/Enter", Found, OK };

    static string Run(params string[][] steps)
    {
        using var server = new TestServer();
        return AppRun.Run(server, Temp.Dir("diy"), steps.SelectMany(s => s).ToArray());
    }

    [Fact] // J32: the DIY tab scans the floor: notices, a tap before the floor fails, Scan again scans again, OK shows the tools
            // and the model is placed on the found floor; the Floor button scans again
    public void DiyTabScansTheFloorAndPlacesOnIt()
    {
        string o = Run(new[] { Diy, "touch 540 1200", "tap Panel/Message/Button", Found, "tap Portrait/UIPanel/DetectPanel/ConfirmUI/Delete",
            "ground 540 1100", OK, AddModel, Sofas, AddFirst, AddFirst, "tap Portrait/UIPanel/MainPanel/Tools/Ground" });
        Assert.Matches("DetectUI/Notice/Text: \"[A-Z]", o);
        Assert.DoesNotContain("\"ground/", o);
        Assert.Contains("Panel/Content: \"Could not create the model\"", o);
        Assert.Contains("MainObjRoot/TargetGround(Clone)/GroundGrid: material grid", o);
        string rescan = o.Substring(o.IndexOf("ConfirmUI/Delete\n"));
        Assert.Contains("DetectUI/DetectText: \"Move the phone slowly to find the floor\"", rescan);
        Assert.Contains("Vuforia: ground plane found at (0, 0, 1.19)", rescan);
        Assert.Contains("Portrait/UIPanel/MainPanel/Tools/Market: button \"Add\"", rescan);
        Assert.Contains("MainObjRoot/DiyObj(Clone): at (0, 0, 1.19)", rescan);
        Assert.Contains(Root + Sofa + "/Sofa_Grey/Seat: material fabric_grey", rescan);
        Assert.Contains("DetectUI/DetectText: \"Move the phone slowly to find the floor\"", o.Substring(o.IndexOf("Tools/Ground\n")));
    }

    [Fact] // J33 + J32: download shows the downloaded icon, the next tap places it on the found floor; a tap opens its panel
    public void MarketDownloadsThenPlacesAndTapOpensThePanel()
    {
        string o = Run(PlaceSofa, new[] { Center });
        Assert.Contains("CategoryPanel/Head/Title: \"Sofas\"", o);
        Assert.Contains(Cat + "Left: button \"Harbor three-seat sofa\"", o);
        Assert.Contains(Cat + "Left/Add/DownloadedIcon: image downloaded", o);
        Assert.Contains("MainObjRoot/DiyObj(Clone): at (0, 0, 0.6)", o);
        Assert.Contains(Root + Sofa + "/Sofa_Grey/Seat: material fabric_grey", o);
        Assert.Contains("Portrait/UIPanel/SelectPanel/FunPanel/Name: \"Harbor three-seat sofa\"", o);
        Assert.Contains("Portrait/UIPanel/SelectPanel/FunPanel/Cate: \"Sofas,Lumo\"", o);
        Assert.Contains("Portrait/UIPanel/SelectPanel/FunPanel/BtnPanel/Favorite: button \"Favourite\"", o);
        Assert.Contains("ModelPanel/Parts/PartToggle(Clone): toggle on \"Seat\"", o);
        Assert.Contains("ModelPanel/Materials/TextureCell(Clone): texture mat-fabric_grey", o);
    }

    [Fact] // J33: the brand view filters by brand; search finds by name and cancel clears it
    public void BrandViewAndSearch()
    {
        string o = Run(new[] { Diy, Found, OK, AddModel, "tap " + Home + "Head/Groups/Space",
            "tap " + Home + "ContentsView/TableViewLayout(Clone)/TableView/Content/BrandCell(Clone)/Variable/Right",
            "tap Portrait/UIPanel/FilterPanel/Container/BrandPanel/Head/Back",
            "type " + Home + "Head/SearchInput Cove", "tap " + Home + "Head/SearchInput/Close" });
        Assert.Contains("BrandCell(Clone)/Left: button \"Lumo\"", o);
        Assert.Contains("BrandPanel/Head/Title: \"Fjell\"", o);
        Assert.Contains("BrandPanel/ContentsView/TableViewLayout(Clone)/TableView/Content/FavoriteCell(Clone)/Left: button \"Birch dining chair\"", o);
        Assert.DoesNotContain("BrandPanel/ContentsView/TableViewLayout(Clone)/TableView/Content/FavoriteCell(Clone)/Left: button \"Harbor", o);
        Assert.Contains(Home + "SearchView/TableViewLayout(Clone)/TableView/Content/FavoriteCell(Clone)/Variable/Right: button \"Cove armchair\"", o);
        Assert.Contains(Home + "SearchView/TableViewLayout(Clone)/TableView/Content/FavoriteCell(Clone)/Variable/Right: (gone)", o);
        Assert.Contains(Home + "Head/SearchInput: input \"\" (Search furniture)", o);
    }

    [Fact] // J32 from the 3D viewer: copy, delete the copy (not the original), height in CM, light, reset, back hands the model back
    public void CopyDeleteHeightLightResetOnTheOriginal()
    {
        string o = Run(FromViewer, new[] { "tap Portrait/UIPanel/MaskPanel", Center, Btn + "Delete", "tap Panel/Message/Button",
            Btn + "Copy", "drag 540 960 1000 960", Center, Btn + "Delete", "tap Panel/Confirm/YesButton", "touch 1000 960",
            "type Portrait/UIPanel/MainPanel/HeightPanel 0.5", "type Portrait/UIPanel/MainPanel/LightPanel 0.5",
            Btn + "Copy", "tap Portrait/UIPanel/MainPanel/Tools/Reset", "show", "back" });
        Assert.Contains("Panel/Content: \"This model cannot be changed\"", o);
        Assert.Contains(Root + Sofa + "_0/Sofa_Grey/Seat: material fabric_grey", o);
        Assert.Contains("Panel/Message: \"Delete this model?\"", o);
        Assert.Contains(Root + Sofa + "_0/Sofa_Grey/Seat: (gone)", o);
        Assert.Contains("HeightPanel/Handle Slide Area/Handle/HValue: \"250CM\"", o);
        Assert.Contains(Root + Sofa + ": at (0.66, 2.5, 0)", o);
        Assert.Contains("GlobalSunlight: light 1.5", o);
        string shown = o.Substring(o.LastIndexOf("> show"));
        Assert.Contains(Root + Sofa + "/Sofa_Grey/Seat: material fabric_grey", shown);
        Assert.DoesNotContain(Sofa + "_", shown.Substring(0, shown.IndexOf("> back")));
        Assert.Contains("== page ModelViewerPage", shown);
        Assert.Contains("MainObjRoot/ModelObj(Clone)/TargetParent/" + Sofa + "/Sofa_Grey/Seat: material fabric_grey", shown);
    }

    [Fact] // J32 copy: a copy keeps its scenes' resources; an underscored id with no such copy is one entry, found again
    public void CopyKeepsResourcesAndAnUnknownCopyIdIsFoundAgain()
    {
        var table = new MemCache.TaskTable();
        table.getSceneOrNew(Sofa, "Sofa_Grey").frontLists.Add(new ResouseDesc { Url = "sofa" });
        Assert.Equal("sofa", table.cloneCache(Sofa).getScenes()[0].frontLists[0].Url);
        Assert.Same(table.getCacheOrNew(Sofa + "_5"), table.getCacheOrNew(Sofa + "_5"));
    }

    [Fact] // J36 + J32: the guide advances (mask, then move) and its step is kept after a restart; back returns to the previous tab
    public void GuideStepIsKeptAndBackReturnsToThePreviousTab()
    {
        using var server = new TestServer();
        string data = Temp.Dir("diy");
        string first = AppRun.Run(server, data, new[] { "tap TabBar/Panel/Discover" }.Concat(PlaceSofa).Concat(new[] { "drag 540 960 700 960", "back" }).ToArray());
        Assert.Contains("Portrait/UIPanel/GuidePanel/MoveBackground/Text: \"Drag with one finger to move\"", first);
        Assert.Contains("Portrait/UIPanel/GuidePanel/RotateBackground/Text: \"Rotate with two fingers\"", first);
        Assert.Contains("TabBar/Panel/Discover: button \"Discover\"", first.Substring(first.LastIndexOf("> back")));
        Assert.Contains("DiscoverPage/NavigationBar/Title: \"Discover\"", first.Substring(first.LastIndexOf("> back")));
        string again = AppRun.Run(server, data, Diy, Found, OK, "tap Portrait/UIPanel/MainPanel/Tools/Market", Sofas, AddFirst);
        Assert.DoesNotContain("GuidePanel/AddModel: button", again);
        Assert.DoesNotContain("MoveBackground/Text", again);
        Assert.Contains("Portrait/UIPanel/GuidePanel/RotateBackground/Text: \"Rotate with two fingers\"", again);
        Assert.Contains(Cat + "Left/Add/DownloadedIcon: image downloaded", again);
    }

    [Fact] // J36: the guide goes add, move (one finger), rotate (two fingers), tap a model, copy, enter, change model, then done for good
    public void GuideRunsToItsEndAndStaysDone()
    {
        using var server = new TestServer();
        string data = Temp.Dir("diy");
        const string Guide = "Portrait/UIPanel/GuidePanel/", Mask = "tap Portrait/UIPanel/MaskPanel", Market = "tap Portrait/UIPanel/MainPanel/Tools/Market";
        string o = AppRun.Run(server, data, PlaceSofa.Concat(new[] { "drag 540 960 700 960", "drag2 540 960 800 960", Center, Mask, Mask, Mask }).ToArray());
        Assert.Contains(Guide + "MoveBackground/Text: \"Drag with one finger to move\"", o);
        Assert.Matches("> drag 540[^>]*RotateBackground/Text: \"Rotate with two fingers\"[^>]*" + Sofa + ": at \\(0.23, 0, 0\\)", o);
        Assert.Matches("> drag2[^>]*ClickBackground/Text: \"Tap a model to select it\"[^>]*" + Sofa + ": at \\(0.23, 0, 0\\) rotation \\(0, [1-9]", o);
        Assert.Contains(Guide + "Copy/Text: \"Copy\"", o);
        Assert.Contains(Guide + "Enter/Text: \"Enter\"", o);
        Assert.Contains(Guide + "ChangeModel/Text: \"Change model\"", o);
        Assert.Contains(Guide + "ChangeModel/Text: (gone)", o);
        Assert.Equal(7, SharpConfig.Configuration.LoadFromBinaryFile(System.IO.Path.Combine(data, "gxg", "ui", "user.cfg"))["Teach"]["Teacher_2"].IntValue);
        string after = AppRun.Run(server, data, Diy, Found, OK, Market, Sofas, AddFirst, Center);
        Assert.DoesNotContain(Guide, after);
        Assert.Contains("Portrait/UIPanel/SelectPanel/FunPanel/Name: \"Harbor three-seat sofa\"", after);
    }

    [Fact] // J32: deleting the original while a copy is placed removes both; adding the item again places it again
    public void OriginalIsPlacedAgainAfterDeletingItWithACopy()
    {
        string o = Run(PlaceSofa, new[] { Center, Btn + "Copy", "drag 540 960 1000 960", "touch 1000 960", Btn + "Delete", "tap Panel/Confirm/YesButton",
            "tap Portrait/UIPanel/MainPanel/Tools/Market", Sofas, AddFirst });
        Assert.Contains(Root + Sofa + "_0/Sofa_Grey/Seat: (gone)", o);
        Assert.Contains(Root + Sofa + "/Sofa_Grey/Seat: material fabric_grey", o.Substring(o.LastIndexOf("> " + AddFirst)));
    }

    // ---- rules and error paths

    [Fact] // a product the model host has no model for: the download bar turns to its error icon, nothing is placed
    public void DownloadWithoutAModelShowsTheError()
    {
        string o = Run(new[] { Diy, Found, OK, AddModel, Chairs, AddFirst });
        Assert.Contains(Cat + "Left/Add/DownloadBar: fill 0", o);
        Assert.Contains(Cat + "Left/Add/DownloadBar/Error: image download-error", o);
        Assert.DoesNotContain("MainObjRoot/DiyObj(Clone)/TargetParent/", o);
    }

    [Fact] // placing and deleting from the DIY tab alone: with no original (none came from the 3D viewer) delete asks and removes it
    public void WithoutAnOriginalDeleteRemovesThePlacedModel()
    {
        string o = Run(PlaceSofa, new[] { Center, Btn + "Delete", "tap Panel/Confirm/YesButton" });
        Assert.Contains("Panel/Message: \"Delete this model?\"", o);
        Assert.Contains(Root + Sofa + "/Sofa_Grey/Seat: (gone)", o);
    }

    [Fact] // the market's cell statics are cleared when the viewer closes (UnInit), and a second open lists again
    public void MarketReopensAfterBack()
    {
        const string Market = "tap Portrait/UIPanel/MainPanel/Tools/Market";
        string o = Run(new[] { Diy, Found, OK, Market, "back", Diy, Found, OK, Market });
        int second = o.LastIndexOf("> " + Market);
        Assert.Contains("SubsCell(Clone)/Left: button \"Sofas\"", o.Substring(second));
    }

    [Fact] // a download marker left empty (written with no version) counts as out of date: the model downloads again
    public void EmptyDownloadMarkerDownloadsAgain()
    {
        using var server = new TestServer();
        string data = Temp.Dir("diy"), model = Path.Combine(data, "gxg", "singar", Sofa);
        Directory.CreateDirectory(model);
        File.WriteAllText(Path.Combine(model, "sofa.bundle.cache"), "");
        string o = AppRun.Run(server, data, Diy, Found, OK, AddModel, Sofas, AddFirst);
        Assert.Contains(Cat + "Left/Add/DownloadedIcon: image downloaded", o);
    }

    [Fact] // a bundle whose model asset is empty: placing it reports the failure to the page
    public void EmptyModelAssetReportsTheFailure()
    {
        using var server = new TestServer();
        string bundle = Path.Combine(server.DataDir, "models", "mixgo", "private", Sofa, "unity_models", "all", "sofa.bundle");
        string text = File.ReadAllText(bundle);
        File.WriteAllText(bundle, "=== sofa_grey\n" + text.Substring(text.IndexOf("=== sofa_blue")));
        string o = AppRun.Run(server, Temp.Dir("diy"), PlaceSofa);
        Assert.DoesNotContain(Root + Sofa, o);
        Assert.Contains("Fail for:" + Sofa, AppRun.LastErrors);
    }

    [Fact] // a model whose scenes have nothing to download: the background task still ends and hands over
    public void BackgroundTaskWithNothingToDownloadEnds()
    {
        var table = new MemCache.TaskTable();
        table.getSceneOrNew("m", "Scene");
        bool ended = false;
        var task = new TaskQueue.PureBackgroundTask();
        task.InitTask(new TaskQueue.TaskDesc("m") { taskSwitch_event = next => ended = true }, table);
        task.StartTask();
        Assert.True(ended);
    }

    [Fact] // past four downloads at once the others wait on a worker, not in the caller
    public void FifthDownloadDoesNotHoldUpTheCaller()
    {
        var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0); // takes connections, never answers
        silent.Start();
        string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port + "/m.bundle", dir = Temp.Dir("diy");
        bool started = Task.Run(() => { for (int i = 0; i < 5; i++) HttpHelper.HttpGetFileAsync(url, Path.Combine(dir, i + ".bundle"), 1); }).Wait(5000);
        silent.Stop();
        Assert.True(started);
    }
}

// The DIY loader in this process.
[Collection("in-process")]
public class DiyLoaderTests
{
    [Fact] // J32 reset: the cache is cleared by the flag given, here all but the selected model
    public void ClearCacheFollowsTheFlagGiven()
    {
        string kept = Guid.NewGuid().ToString("N"), other = Guid.NewGuid().ToString("N");
        Loader.DownloadUser loader = new UnityEngine.GameObject("diy").AddComponent<Loader.DownloadUser>();
        foreach (string id in new[] { kept, other })
            Loader.DownloadBase.mTaskTable.getCacheOrNew(id).rootContainer = new UnityEngine.GameObject(id);
        loader.setTarget(loader.getTarget(kept));
        loader.ClearCache(0xf0);
        Assert.NotNull(loader.getTarget(kept));
        Assert.Null(loader.getTarget(other));
    }
}
