// Components that views, seed models and the start carry (issue 12): dimension lines, the walking character, colour changers and
// fake shadows on the model host's seed models; page transitions and UI helpers on the views; the start's objects; the browser viewer.
using System.IO;
using Xunit;

public class ComponentTests
{
    const string Mask = "tap UIPanel/TeachPanel/Mask";
    const string Scene = "MainObjRoot/ModelObj(Clone)/TargetParent/";

    // Search a product by name from the home page and open it in the 3D viewer, past the first-run guide.
    static string[] Open(string name) => new[] { "type HomePage/NavigationBar/SearchInput " + name,
        "tap HomePage/SearchPanel/TableViewLayout(Clone)/TableView/Content/ObjectCell(Clone)/Left", "tap CommonBottomBar/Play", Mask, Mask, Mask, Mask };

    static string Run(params string[] commands)
    {
        using var server = new TestServer();
        return AppRun.Run(server, Temp.Dir("components"), commands);
    }

    // The app with extra start options (AppSession takes none yet: the lead may fold `args` into it), fed the commands; what it printed.
    static string RunWith(TestServer server, string[] args, params string[] commands)
    {
        using AppSession app = new AppSession(server, Temp.Dir("components"), false, args);
        app.Send(commands);
        return app.End();
    }

    [Fact] // AutoLine + ModelLineType: the box model's lines and labels show its width, height and depth; FakeShadow/FakeCamera follow a pinch
    public void DimensionLinesAndLiveShadow()
    {
        string o = Run(Open("Block").Append("pinch 540 1400 200 600").ToArray());
        string dims = Scene + "644d9ef9bbca973db00067006421405a/Ottoman/Dimensions";
        Assert.Contains(dims + ": at (0.4, -0.23, -0.25)", o);
        Assert.Contains(dims + "/Width: line (0, 0, 0) to (-0.8, 0, 0)", o);
        Assert.Contains(dims + "/Height: line (0, 0, 0) to (0, 0.45, 0)", o);
        Assert.Contains(dims + "/WidthText: text \"80cm\"", o);
        Assert.Contains(dims + "/HeightText: text \"45cm\"", o);
        Assert.Contains(dims + "/DepthText: text \"50cm\"", o);
        Assert.Contains("Ottoman/Shadow: material shadow (texture ottoman_shadow)", o);
        Assert.Contains("Ottoman/ShadowCamera: camera to ottoman_shadow size 0.6", o);
        Assert.Contains("Ottoman/ShadowCamera: camera to ottoman_shadow size 0.79", o.Substring(o.IndexOf("> pinch")));
    }

    [Fact] // HeroControl: the character walks to a tapped floor point running, then idles; PickAnim takes the Pose part (603) and its options
    public void CharacterWalksToATappedPoint()
    {
        string o = Run(Open("Mascot").Concat(new[] { "touch 900 1000", "wait 3", "tap UIPanel/ToolPanel/Switch", "tap UIPanel/SelectPanel/Materials/TextureCell(Clone)",
            "tap UIPanel/SelectPanel/Materials/TextureCell(Clone)#2" }).ToArray());
        string walk = o.Substring(o.IndexOf("> touch"));
        Assert.Contains("Mascot/Body: material mascot_skin, animation Run playing", walk);
        Assert.Contains("Mascot/Rig: animator state=1", walk);
        Assert.Matches("> wait 3[^>]*Mascot: at \\(1\\.[0-9]+, 0, 2\\.[0-9]+\\) rotation \\(0, 3[0-9.]+, 0\\)", walk);
        Assert.Matches("> wait 3[^>]*animation Idle playing", walk);
        Assert.Contains("UIPanel/SelectPanel/Parts/PartToggle(Clone): toggle on \"Pose\"", o);
        Assert.Contains("Mascot/Rig: animator state=2 wave=True pose!", o);
        Assert.Contains("Mascot/Rig: animator state=2 wave=True bow=True pose!", o.Substring(o.IndexOf("TextureCell(Clone)#2")));
    }

    [Fact] // Animation plays automatically: the mascot's looping Idle plays as soon as the model loads
    public void ModelAnimationPlaysAtLoad()
    {
        Assert.Contains("Mascot/Body: material mascot_skin, animation Idle playing", Run(Open("Mascot")));
    }

    [Fact] // ColorChanger / ColorChangerVertex: the mesh colours change frame by frame; a static FakeShadow switches its camera off
    public void ColourChangersAndStaticShadow()
    {
        string o = Run(Open("Glow").Concat(new[] { "wait 1", "wait 1" }).ToArray());
        var shade = System.Text.RegularExpressions.Regex.Matches(o, "MoodLamp/Shade: colours (#[0-9A-F]{6}),").Select(m => m.Groups[1].Value).ToList();
        Assert.True(shade.Count >= 3 && shade.Distinct().Count() == shade.Count, string.Join(" ", shade));
        Assert.Matches("MoodLamp/Glow: colours #[0-9A-F]{6} #[0-9A-F]{6} #[0-9A-F]{6} \\.\\.\\. \\([0-9]+ distinct\\)", o);
        Assert.Contains("MoodLamp/Shadow: material shadow (texture lamp_shadow)", o);
        Assert.DoesNotContain("MoodLamp/ShadowCamera: camera", o);
    }

    [Fact] // DownloadWebGl: the browser viewer loads a model by id, switches its animation and reports when it stops
    public void BrowserViewerLoadsSwitchesAndReports()
    {
        using var server = new TestServer();
        string o = RunWith(server, new[] { "--webgl", "WebGlObj" }, "send WebGlObj LoadTarget bb570e6e7131d4ae9ca7abbbb10aeb70",
            "send WebGlObj SwitchAnimation", "wait 2", "send WebGlObj SwitchAnimation", "send WebGlObj SwitchAnimation");
        string door = "MainObjRoot/WebGlObj/TargetParent/bb570e6e7131d4ae9ca7abbbb10aeb70/Cabinet/Door: material alder, animation door_open ";
        Assert.Contains(door + "stopped", o);
        Assert.Matches("> send WebGlObj SwitchAnimation\\s+== scene\\s+" + System.Text.RegularExpressions.Regex.Escape(door) + "playing", o);
        Assert.Matches("> wait 2\\s+ExternalCall PlayPauseCallBack\\(pause\\)", o);
        Assert.Contains(door + "paused", o);
    }

    [Fact] // Between*: a page slides in (BetweenPosition from UIAutoPosition's edge) and puts the page below away when it ends; a dialog pops in
    // (BetweenScale); UIProgressText shows the loading bar's percent
    public void TransitionsAndProgressText()
    {
        string o = Run(new[] { "tap TabBar/Panel/Me", "tap MePage/Panel/FavoritesButton", "back", "tap MePage/Panel/HistoryButton", "back", "tap TabBar/Panel/Home" }.Concat(Open("Glow")).ToArray());
        Assert.Contains("== dialog MessageDialog(Clone)", o);
        Assert.Contains("== page HistoryPage(Clone)", o);
        Assert.Contains("PushDialogPage BP!", AppRun.LastErrors);
        Assert.Contains("PushPage BP!", AppRun.LastErrors);
        Assert.Contains("PushPage BP Remove Top!", AppRun.LastErrors);
        Assert.Contains("UIPanel/Progress/Percent: \"100%\"", o);
    }
}
