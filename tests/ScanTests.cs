// AR scan jobs (J30, J31, J34, J35) through the player on the Vuforia stand-in: the datasets from /glcmd,
// scanning an image target, the scanner's tools, the scan settings; then the rules and error paths they rest on.
using UnityEngine;
using Xunit;

public class ScanTests
{
    const string Sofa = "656c4a50929241bf91954deb12af5840", Cabinet = "bb570e6e7131d4ae9ca7abbbb10aeb70";
    static readonly string[] OpenScanner = { "tap TabBar/Panel/Scan", "tap ScanPage/Button" };
    static string[] Scan(params string[] more) => OpenScanner.Concat(more).ToArray();
    static string After(string output, string command) => output.Substring(output.IndexOf("> " + command));

    [Fact] // J30: after launch the datasets /glcmd lists are in the data folder and activated, once
    public void DatasetsDownloadedAndActivatedAtLaunch()
    {
        using var server = new TestServer();
        string data = Temp.Dir("scan");
        string o = AppRun.Run(server, data, Scan("back").Concat(new[] { "tap ScanPage/Button" }).ToArray());
        Assert.Contains("/glcmd?company=mixgo&user=private&dbname=all&split_type=1&platform=", AppRun.LastErrors);
        Assert.True(File.Exists(Path.Combine(data, "gxg", "singar", "Furniture.xml")) && File.Exists(Path.Combine(data, "gxg", "singar", "Furniture.dat")));
        Assert.Contains($"Vuforia: dataset Furniture activated: targets {Sofa}, {Cabinet}", o);
        Assert.Single(o.Split('\n'), l => l.Contains("dataset Furniture activated"));   // opening the scanner twice does not load it again
    }

    [Fact] // J31: the scanner asks to aim; a target shows its product and model; losing it resets the model; an unknown name changes nothing
    public void ScanTargetShowsProductAndModel()
    {
        using var server = new TestServer();
        string o = AppRun.Run(server, Temp.Dir("scan"), Scan("target " + Sofa, "lose " + Sofa, "target nosuchtarget", "show"));
        Assert.Contains("UIPanel/AimPanel/Text: \"Aim the camera at a picture in the catalogue\"", After(o, "tap ScanPage/Button"));
        string found = After(o, "target " + Sofa);
        Assert.Contains("UIPanel/Title: \"Harbor three-seat sofa\"", found);
        Assert.Contains($"DatabaseConfig/Furniture(Clone)/{Sofa}/{Sofa}/Sofa_Grey/Seat: material fabric_grey", found);
        Assert.Contains($"ScanObj(Clone)/TargetParent/{Sofa}/Sofa_Grey/Seat: material fabric_grey", After(o, "lose " + Sofa));
        string unknown = After(o, "target nosuchtarget");
        Assert.StartsWith("> target nosuchtarget\nVuforia: no active dataset has a target nosuchtarget\n> show", unknown.Replace("\r", ""));
        Assert.Contains("UIPanel/Title: \"Harbor three-seat sofa\"", unknown);
    }

    [Fact] // J31 tools: favourite (signed in), share and snapshot as in the viewer; enter opens the 3D viewer and back returns to scanning
    public void ScannerToolsAndEnterTheViewer()
    {
        using var server = new TestServer();
        string data = Temp.Dir("scan");
        string[] signIn = { "tap TabBar/Panel/Me", "tap MePage/Logout", "type AgentContent/InputField_Id 13800138000", "type AgentContent/InputField_paw abc123", "tap AgentContent/btn_login" };
        string o = AppRun.Run(server, data, signIn.Concat(Scan("target " + Sofa, "tap UIPanel/ToolPanel/More", "tap UIPanel/ToolPanel/More/Favorite",
            "tap UIPanel/ToolPanel/More/Share", "tap UIPanel/ToolPanel/More/Snap", "back", "tap UIPanel/ToolPanel/Enter", "back", "lose " + Sofa, "target " + Sofa)).ToArray());
        Assert.Contains("UIPanel/ToolPanel/More/Favorite/ImageChecked: image favorited", After(o, "tap UIPanel/ToolPanel/More/Favorite"));
        Assert.Contains("ShareSDK: platforms", After(o, "tap UIPanel/ToolPanel/More/Share"));
        Assert.Contains("title \"Harbor three-seat sofa\"", After(o, "tap UIPanel/ToolPanel/More/Share"));
        Assert.Contains("== dialog SnapDialog", After(o, "tap UIPanel/ToolPanel/More/Snap"));
        Assert.Single(Directory.GetFiles(data, "ScreenShots*.png"));
        string viewer = After(o, "tap UIPanel/ToolPanel/Enter");
        Assert.Contains("== page ModelViewerPage(Clone)\n  UIPanel/BackPanel/Back", viewer.Replace("\r", ""));
        Assert.Contains("UIPanel/BackPanel/Title: \"Harbor three-seat sofa\"", viewer);
        Assert.Contains($"ModelObj(Clone)/TargetParent/{Sofa}/Sofa_Grey/Seat: material fabric_grey", viewer);
        Assert.Contains("== page ScanViewerPage(Clone)", After(viewer, "back"));
        Assert.Contains($"DatabaseConfig/Furniture(Clone)/{Sofa}/{Sofa}/Sofa_Grey/Seat: material fabric_grey", After(viewer, "target " + Sofa));

        // The favourite is on the server: a new start shows it checked.
        o = AppRun.Run(server, data, Scan("target " + Sofa, "tap UIPanel/ToolPanel/More"));
        Assert.Contains("UIPanel/ToolPanel/More/Favorite/ImageChecked: image favorited", o);
    }

    [Fact] // J35: a target whose model has a web resource opens the web page; back returns to the scanner
    public void TargetWithWebResourceOpensWebPage()
    {
        using var server = new TestServer();
        string o = AppRun.Run(server, Temp.Dir("scan"), Scan("target " + Cabinet, "back"));
        string found = After(o, "target " + Cabinet);
        Assert.Contains("UIPanel/Title: \"Alder cabinet\"", found);
        Assert.Contains("WebView: loaded " + server.Url + "/app/detail?id=5 \"Alder cabinet\"", found);
        Assert.Contains("== page WebPage(Clone)", found);
        Assert.Contains("NavigationBar/Title: \"Cabinet details\"", found);
        Assert.Contains("== page ScanViewerPage(Clone)", After(o, "back"));
    }

    [Fact] // J34: the scan mode changes what /glcmd is asked, survives a restart, and can be set back
    public void ScanSettingsChangeGlcmdAndSurviveRestart()
    {
        using var server = new TestServer();
        string data = Temp.Dir("scan");
        string[] mode(string m) => new[] { "tap TabBar/Panel/Scan", "tap ScanPage/NavigationBar/Mode", "tap ScanPage/FilterPanel/Filter/Target/" + m };
        AppRun.Run(server, data, mode("Dynamic"));
        Assert.Contains("&dbmode=1&", AppRun.LastErrors);

        string o = AppRun.Run(server, data, Scan("target " + Sofa, "back").Concat(mode("Static")).ToArray());
        Assert.Contains("dbname=all&split_type=1&platform=", AppRun.LastErrors);
        Assert.Contains("&dbmode=2&", AppRun.LastErrors);
        Assert.Contains($"dbname={Sofa}&split_type=1", AppRun.LastErrors);   // dynamic mode asks again for the target found
        Assert.Contains("Vuforia: dataset Furniture activated", o);
        Assert.Contains("UIPanel/Title: \"Harbor three-seat sofa\"", o);

        AppRun.Run(server, data, "show");
        Assert.Contains("&dbmode=1&", AppRun.LastErrors);
        Assert.DoesNotContain("&dbmode=2&", AppRun.LastErrors);
    }

    [Fact] // Rules: no dataset on the host still ends the preparation (the scanner asks to aim, not "Initializing..." for ever);
           // a guest's favourite asks to sign in
    public void NoDatasetsStillAimsAndGuestFavouriteAsksToSignIn()
    {
        using var server = new TestServer();
        foreach (string f in Directory.GetFiles(Path.Combine(server.DataDir, "models", "mixgo", "private"), "Furniture.*"))
            File.Delete(f);
        string o = AppRun.Run(server, Temp.Dir("scan"), Scan("target " + Sofa));
        Assert.DoesNotContain("Vuforia: dataset", o);
        Assert.Contains("UIPanel/AimPanel/Text: \"Aim the camera at a picture in the catalogue\"", After(o, "tap ScanPage/Button"));
        Assert.DoesNotContain("Initializing", o);
        Assert.Contains("Vuforia: no active dataset has a target " + Sofa, o);

        using var server2 = new TestServer();
        o = AppRun.Run(server2, Temp.Dir("scan"), Scan("target " + Sofa, "tap UIPanel/ToolPanel/More", "tap UIPanel/ToolPanel/More/Favorite"));
        Assert.Contains("== page AgentLoginPage(Clone)", After(o, "tap UIPanel/ToolPanel/More/Favorite"));
    }

    [Fact] // Rules: a model the host lacks fails to load; losing the target then asks to aim again
    public void FailedModelThenLostTargetAimsAgain()
    {
        using var server = new TestServer();
        Directory.Delete(Path.Combine(server.DataDir, "models", "mixgo", "private", Cabinet), true);
        string o = AppRun.Run(server, Temp.Dir("scan"), Scan("target " + Cabinet, "lose " + Cabinet));
        Assert.Contains("UIPanel/AimPanel/Text: \"Aim the camera at a picture in the catalogue\"", After(o, "lose " + Cabinet));
    }

    [Fact] // Rules: under a comma-decimal locale a lost model still goes where the camera settings put it
    public void LostModelUnderACommaLocale()
    {
        using var server = new TestServer();
        AppRun.Locale = "de_DE.UTF-8";
        string o = AppRun.Run(server, Temp.Dir("scan"), Scan("target " + Sofa, "lose " + Sofa));
        Assert.Contains("ScanObj(Clone)/TargetParent: at (0, 0.75, -0.7)", After(o, "lose " + Sofa));
    }
}

// The scanner's loader in this process, its model download stood in for.
[Collection("in-process")]
public class ScanLoaderTests
{
    class Device : Loader.DownloadDevice
    {
        public Action<string, int> Loaded;
        public void Found(GameObject target, Camera camera) { ARCamera = camera; mIsLost = false; LoadTarget(target, target.name); }
        public override void RunTasks(string id, Action<string, int> onSuccess, Action<string, long, long> onUpdate, Action<string, int, string> onFail) => Loaded = onSuccess;
    }

    [Fact] // J31: a target lost while its model loads: once loaded, the model goes in front of the camera as after any loss
    public void TargetLostWhileLoading()
    {
        string id = Guid.NewGuid().ToString("N");
        new GameObject("gestures").AddComponent<ZentaTo.Mutual.RalraToStateMachine>();
        Device device = new GameObject("device").AddComponent<Device>();
        device.mTargetContainer = new GameObject("TargetParent");
        GameObject target = new GameObject(id), model = new GameObject(id);
        Loader.DownloadBase.mTaskTable.getCacheOrNew(id).rootContainer = model;
        UnityEngine.Host.Engine.Frame();
        device.Found(target, new GameObject("camera").AddComponent<Camera>());
        device.OnTargetLost(target, id);
        device.Loaded(id, 1);
        Assert.Same(device.mTargetContainer.transform, model.transform.parent);
    }
}
