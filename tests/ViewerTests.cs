// 3D viewer (issue 8): a product's model from the model host, gestures, light, more, materials,
// variants, animation, the first-run guide, snapshot and share, a model the host lacks; then the
// pipeline rules these rest on (loader events, the /cmd config, FrontTask).
using System.Collections.Generic;
using LitJson;
using Xunit;

public class ViewerTests
{
    const string Sofas = "tap HomePage/TableViewLayout(Clone)/TableView/Content/SubsCell(Clone)/Left";
    const string Storage = "tap HomePage/TableViewLayout(Clone)/TableView/Content/SubsCell(Clone)#3/Left";
    const string First = "tap TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Left";
    const string Play = "tap CommonBottomBar/Play";
    const string Sofa = "MainObjRoot/ModelObj(Clone)/TargetParent/656c4a50929241bf91954deb12af5840/";
    const string Mask = "tap UIPanel/TeachPanel/Mask";
    const string Cell = "UIPanel/SelectPanel/Materials/TextureCell(Clone)";
    static readonly string[] OpenSofa = { Sofas, First, Play };
    static readonly string[] Guide = { Mask, Mask, Mask, Mask };

    static string Run(params string[][] steps)
    {
        using var server = new TestServer();
        return AppRun.Run(server, Temp.Dir("viewer"), steps.SelectMany(s => s).ToArray());
    }

    [Fact] // J28: play opens the viewer; the model comes from the model host with progress events
    public void PlayLoadsTheModelFromTheHost()
    {
        string o = Run(OpenSofa);
        Assert.Contains("== page ModelViewerPage", o);
        Assert.Contains("UIPanel/BackPanel/Title: \"Harbor three-seat sofa\"", o);
        Assert.Contains(Sofa + "Sofa_Grey/Seat: material fabric_grey", o);
        Assert.Contains("UIPanel/ToolPanel/Switch: button \"Switch\"", o);
        Assert.Contains("Begin Target:LOAD_FRONT", AppRun.LastErrors);
        Assert.Contains("After Target:LOAD_INIT", AppRun.LastErrors);
    }

    [Fact] // J28: drag rotates, pinch scales, revert restores; the slider sets the light; more fans out
    public void GesturesRevertLightAndMore()
    {
        string o = Run(OpenSofa, Guide, new[] { "drag 300 1400 700 1400", "pinch 540 1400 200 600", "tap UIPanel/ToolPanel/Revert", "wait 1",
            "type UIPanel/ToolPanel/Light 0.5", "tap UIPanel/ToolPanel/More" });
        Assert.Matches("drag[^>]*656c4a50929241bf91954deb12af5840: at \\(0, 0, 0\\) rotation \\(0, [1-9]", o);
        Assert.Matches("pinch[^>]*656c4a50929241bf91954deb12af5840: at .* scale 1\\.[1-9]", o);
        Assert.Matches("Revert[^>]*656c4a50929241bf91954deb12af5840: \\(gone\\)", o);
        Assert.Contains("GlobalSunlight: light 0.6", o);
        Assert.Contains("GlobalSunlight: light 1.5", o);
        Assert.Contains("UIPanel/ToolPanel/More/Snap: button \"Snapshot\"", o);
        Assert.Contains("UIPanel/ToolPanel/More/Favorite: button \"Favourite\"", o);
        Assert.DoesNotContain("More/Rec", o);
    }

    [Fact] // J28 under a comma-decimal locale: the camera takes the model's settings as written, so a two-finger drag moves the model as far
    public void CameraSettingsUnderACommaLocale()
    {
        AppRun.Locale = "de_DE.UTF-8";
        string o = Run(OpenSofa, Guide, new[] { "drag2 540 1400 700 1400" });
        Assert.Contains(Sofa.TrimEnd('/') + ": at (0.28, 0, 0)", o);
    }

    [Fact] // J28: a pinch whose second finger lands after the first scales the model and does not move it
    public void PinchWithALateSecondFingerOnlyScales()
    {
        string o = Run(OpenSofa, Guide, new[] { "drag2 540 1400 700 1400", "pinch 540 1400 200 600 late" });
        string at = System.Text.RegularExpressions.Regex.Match(o, "drag2[^>]*656c4a50929241bf91954deb12af5840: at (\\([^)]*\\))").Groups[1].Value;
        Assert.Matches("late[^>]*656c4a50929241bf91954deb12af5840: at " + System.Text.RegularExpressions.Regex.Escape(at) + " rotation .* scale 1\\.[1-9]", o);
    }

    [Fact] // J29: the part toggles and material cells change a part's material and switch the variant
    public void MaterialsAndVariants()
    {
        string o = Run(OpenSofa, new[] { "tap UIPanel/ToolPanel/Switch", "tap " + Cell + "#2", "tap UIPanel/SelectPanel/Parts/PartToggle(Clone)#2",
            "tap " + Cell + "#2", "tap UIPanel/SelectPanel/Parts/PartToggle(Clone)#3", "tap " + Cell + "#2", "tap UIPanel/SelectPanel/Close" });
        Assert.Contains("UIPanel/SelectPanel/Parts/PartToggle(Clone): toggle on \"Seat\"", o);
        Assert.Contains(Cell + ": texture mat-leather_tan, button", o);
        Assert.Contains(Sofa + "Sofa_Grey/Seat: material fabric_blue", o);
        Assert.Contains(Sofa + "Sofa_Grey/Cushions: material cushion_mustard", o);
        Assert.Contains(Sofa + "Sofa_Blue/Frame: material frame_blue", o);
        Assert.Contains(Sofa + "Sofa_Grey/Frame: (gone)", o);
        Assert.Contains("UIPanel/SelectPanel/Close: (gone)", o);
    }

    [Fact] // J29: a model without materials toggles its animation (the cabinet also opens its web page, J35)
    public void AnimationPlaysAndStops()
    {
        string o = Run(new[] { Storage, First, Play, "back" }, Guide, new[] { "tap UIPanel/ToolPanel/Switch", "tap UIPanel/ToolPanel/Switch", "tap UIPanel/ToolPanel/Switch" });
        Assert.Contains("NavigationBar/Title: \"Cabinet details\"", o);
        Assert.Contains("Cabinet/Door: material alder, animation door_open playing", o);
        Assert.Contains("Cabinet/Door: material alder, animation door_open paused", o);
    }

    [Fact] // J36: the mask steps on each tap, then the hints in turn: rotate (one finger), move (two fingers), scale (pinch); each step is kept
    public void GuideStepsAndDoesNotComeBack()
    {
        using var server = new TestServer();
        string data = Temp.Dir("viewer");
        string o = AppRun.Run(server, data, OpenSofa.Concat(Guide).Append("drag 300 1400 700 1400").ToArray());
        foreach (string step in new[] { "Image_1/Text: \"Swipe to switch models\"", "Image_2/Text: \"Tap to enter the room\"", "Image_3/Text", "Image_4/Text" })
            Assert.Contains("UIPanel/TeachPanel/" + step, o);
        Assert.Contains("UIPanel/TeachPanel/RotateBackground/Text: \"Drag with one finger to rotate\"", o);
        Assert.Contains("UIPanel/TeachPanel/Mask: (gone)", o);
        Assert.Contains("UIPanel/TeachPanel/MoveBackground/Text: \"Drag with two fingers to move the model\"", o.Substring(o.IndexOf("> drag")));
        o = AppRun.Run(server, data, OpenSofa.Concat(new[] { "drag2 540 1400 700 1400", "pinch 540 1400 200 600" }).ToArray());
        Assert.DoesNotContain("TeachPanel/Mask", o);
        Assert.DoesNotContain("RotateBackground", o);
        Assert.Contains("UIPanel/TeachPanel/MoveBackground/Text", o.Substring(0, o.IndexOf("> drag2")));
        Assert.Contains("UIPanel/TeachPanel/ScaleBackground/Text: \"Pinch to resize\"", o.Substring(o.IndexOf("> drag2")));
        Assert.Contains("UIPanel/TeachPanel/ScaleBackground/Text: (gone)", o.Substring(o.IndexOf("> pinch")));
        Assert.Equal(4, SharpConfig.Configuration.LoadFromBinaryFile(Path.Combine(data, "gxg", "ui", "user.cfg"))["Teach"]["Teacher_0"].IntValue);
    }

    [Fact] // J37: the snapshot writes a screen-sized PNG, the dialog shows it and shares it
    public void SnapshotWritesAPngAndShares()
    {
        using var server = new TestServer();
        string data = Temp.Dir("viewer");
        string o = AppRun.Run(server, data, OpenSofa.Concat(Guide).Concat(new[] { "tap UIPanel/ToolPanel/More", "tap UIPanel/ToolPanel/More/Snap", "tap Panel/Share", "tap NavigationBar/Close" }).ToArray());
        string png = Directory.GetFiles(data, "ScreenShots*.png").Single();
        byte[] b = File.ReadAllBytes(png);
        Assert.Equal(1080, b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19]);
        Assert.Equal(1920, b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
        Assert.Contains("== dialog SnapDialog", o);
        Assert.Contains("NavigationBar/Title: \"Saved, share it\"", o);
        Assert.Contains("Panel/Snapshot: texture " + Path.GetFileNameWithoutExtension(png), o);
        Assert.Contains("imagePath \"" + png + "\"", o);
        Assert.Contains("/app/share?sharetype=1&path=", o);
        Assert.Contains("== closed dialog SnapDialog", o);
    }

    [Fact] // J25: share from the viewer reports the product, its picture and link
    public void ShareReportsTheProduct()
    {
        string o = Run(OpenSofa, Guide, new[] { "tap UIPanel/ToolPanel/More", "tap UIPanel/ToolPanel/More/Share" });
        Assert.Contains("title \"Harbor three-seat sofa\"", o);
        Assert.Contains("/app/share?id=1&", o);
        Assert.Contains("/img/product-1.png", o);
    }

    [Fact] // a model the host does not hold: the page stays in its error state (no tools), back works, and it loads once the host has it
    public void MissingModelEndsInTheErrorState()
    {
        using var server = new TestServer();
        string model = Path.Combine(server.DataDir, "models", "mixgo", "private", "656c4a50929241bf91954deb12af5840"), away = model + ".away";
        using var app = new AppSession(server, Temp.Dir("viewer"));
        app.Send(Sofas, First);
        app.WaitFor("CommonBottomBar/Play: button\r?\n");
        Directory.Move(model, away);
        app.Send(Play, "wait 2", "show");
        app.WaitFor("> show");
        app.WaitFor("GlobalSunlight");
        Directory.Move(away, model);
        app.Send("tap UIPanel/BackPanel/Back", Play);
        string o = app.End();
        string failed = o.Substring(0, o.IndexOf("> tap UIPanel/BackPanel/Back"));
        Assert.Contains("== page ModelViewerPage", failed);
        Assert.DoesNotContain("UIPanel/ToolPanel", failed);
        Assert.DoesNotContain(Sofa, failed);
        Assert.Contains("Empty List!", AppRun.LastErrors);
        Assert.DoesNotContain("[Exception]", AppRun.LastErrors);
        Assert.Contains(Sofa + "Sofa_Grey/Seat: material fabric_grey", o.Substring(failed.Length));
    }

    [Fact] // J29 when the host gives no config for a model seen before: the saved config still brings its material parts
    public void SavedConfigKeepsTheMaterials()
    {
        using var server = new TestServer();
        string data = Temp.Dir("viewer"), bundle = Path.Combine(server.DataDir, "models", "mixgo", "private", "656c4a50929241bf91954deb12af5840", "unity_models", "all", "sofa.bundle");
        AppRun.Run(server, data, OpenSofa);
        File.Move(bundle, bundle + ".away");   // /cmd answers "" without it; the bundle itself is in the app's cache
        string o = AppRun.Run(server, data, OpenSofa.Append("tap UIPanel/ToolPanel/Switch").ToArray());
        Assert.Contains(Cell + ": texture mat-leather_tan, button", o);
        Assert.Contains(Sofa + "Sofa_Grey/Seat: material fabric_grey", o);
        Assert.Contains("UIPanel/SelectPanel/Parts/PartToggle(Clone): toggle on \"Seat\"", o);
    }

    // ---- rules

    class ConfigProbe : TaskQueue.ConfigTask
    {
        public ConfigData Parse(string json) => paraseJsonData(JsonMapper.ToObject(json));
        public void Env(string reslist) { mTaskDesc = new TaskQueue.TaskDesc(); updateEnvironment(reslist); }
    }

    const string Config = "{\"global\":{\"meta\":[],\"version\":1},\"content\":{\"type\":9,\"version\":1},\"env\":{\"reslist\":\"\",\"skybox\":\"\",\"version\":1}," +
        "\"xml\":{\"scenename\":\"\",\"objectname\":\"\",\"position\":\"0,0,0\",\"rotation\":\"0,0,0\",\"scale\":\"1,1,1\",\"version\":1}," +
        "\"camera\":{\"ar_posz\":\"1\",\"m3d_field\":\"60\",\"m3d_position\":\"0,1,-4\",\"m3d_rotation\":\"0,0,0\",\"m3d_scale\":\"1,1,1\",\"version\":1}," +
        "\"platform\":{\"type\":0,\"count\":1,\"version\":1,\"scenes\":[{\"parentSceneName\":\"sofa\",\"sceneName\":\"Sofa_Grey\",\"backLists\":[],\"frontLists\":[{\"version\":1," +
        "\"isShow\":1,\"isDownload\":0,\"Type\":0,\"Size\":9,\"MODELID\":1,\"Group\":3,\"Reserve1\":\"\",\"Reserve2\":\"\",\"Reserve3\":\"\",\"Reserve4\":\"\",\"Url\":\"sofa\"}]}]}," +
        "\"resourse\":{\"subtype\":76,\"version\":1,\"materials\":{\"mattype\":601,\"version\":1,\"parts\":[{\"type\":601,\"name\":\"part_1\",\"title\":\"\",\"mats\":[{\"name\":\"\",\"img\":\"\",\"mat\":\"\"}," +
        "{\"name\":\"b\",\"img\":\"b.png\",\"mat\":\"b\"}]},{\"type\":601,\"name\":\"part_2\",\"title\":\"Cushions\",\"mats\":[{\"name\":\"c\",\"img\":\"c.png\",\"mat\":\"c\"}]}]}," +
        "\"images\":{\"imagetype\":1,\"names\":[\"a\"],\"urls\":[\"http://h/a.png\"],\"version\":1},\"websites\":{\"webtype\":1,\"title\":\"Details\",\"url\":\"http://h/d\",\"version\":1}}}";

    [Fact] // the /cmd config: each resource section goes to its own field; a website no longer throws
    public void ConfigSectionsGoToTheirOwnFields()
    {
        ConfigData c = new ConfigProbe().Parse(Config);
        Assert.Equal("http://h/d", c.resourse.webistes.url);
        Assert.Equal("Details", c.resourse.webistes.title);
        Assert.Equal(new List<string> { "http://h/a.png" }, c.resourse.images.urls);
        Assert.Empty(c.resourse.videos.urls ?? new List<string>());
    }

    [Fact] // the platform and material lines the config writes keep each resource's group and every empty slot, so they split back by position
    public void ConfigLinesKeepGroupsAndEmptySlots()
    {
        ConfigData c = new ConfigProbe().Parse(Config);
        Assert.Contains("\n1,1,0,0,9,1,3,,,,,sofa\n", c.platform.toString());
        Assert.Equal("1;601,601;,b,c;,b.png,c.png;,b,c;,Cushions;2,1", c.resourse.materials.toString());
    }

    [Fact] // a model's lighting list is written with points; a comma-decimal phone reads it as written
    public void LightingListReadsPointsUnderACommaLocale()
    {
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { new ConfigProbe().Env("1,1,1,1;1,1,1,1;0.5;1,1,1,1;0;1,1,1,1;0;128;3;1;0;1,1,1,1;0.01;300;3;0;1;1;1;1;0;0.1;2;2;512;512;0;0;0.5;0;0"); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        Assert.Equal(0.5f, UnityEngine.RenderSettings.ambientIntensity);
    }

    [Fact] // the loader packs url and title into one StringArrParam; the handler gets both, and single strings still collect
    public void StringArrEventHandsOnEveryString()
    {
        List<string> got = null;
        var ev = new StringArrEvent("OnOpenWebPage", p => got = p.stringArrParam);
        ev.mFunc(new List<UICoreEventParam> { new StringArrParam(new List<string> { "http://h/d", "Details" }) });
        Assert.Equal(new[] { "http://h/d", "Details" }, got);
        ev.mFunc(new List<UICoreEventParam> { new StringParam("a"), new StringParam("b") });
        Assert.Equal(new[] { "a", "b" }, got);
    }

    [Fact] // the pages' handler names are the loaders' event tags
    public void PageEventNamesAreTheLoaderTags()
    {
        Assert.Equal(EventTag.EVENT_MODEL, EventTag.OnModelLoaded);
        Assert.Equal(EventTag.EVENT_WEB, EventTag.OnOpenWebPage);
    }

    class FrontProbe : TaskQueue.FrontTask
    {
        public bool With(UnityEngine.WWW w) { mWWWDownloader = w; return IsTaskFinished(); }
    }

    [Fact] // FrontTask is finished only when nothing is loading, not whenever one of its three operations is unset
    public void FrontTaskIsNotFinishedWhileDownloading()
    {
        Assert.True(new FrontProbe().With(null));
        Assert.False(new FrontProbe().With(new UnityEngine.WWW("http://127.0.0.1:9/never")));
    }
}
