// Launch (issue 4): home tab with the server's categories and brands, every tab, the quit dialog,
// and a second start with a saved login that checks the token and still shows home.
using System.Net.Http;
using System.Text;
using Xunit;

public class LaunchTests
{
    [Fact]
    public async Task LaunchShowsHomeTabsQuitAndSavedLogin()
    {
        using var server = new TestServer();
        string data = Temp.Dir("launch");

        string o = AppRun.Run(server, data, "tap HomePage/Segment/BRANDS", "tap TabBar/Panel/Discover", "tap TabBar/Panel/Scan",
            "tap TabBar/Panel/Me", "tap TabBar/Panel/Home", "back", "tap Panel/Confirm/YesButton", "show");
        Assert.Contains("== page TabMainPage", o);
        Assert.Contains("HomePage/Segment/CATEGORIES: button \"Categories\"", o);
        Assert.Contains("Sofas\"", o);
        Assert.Contains("lumo\"", o.ToLowerInvariant());
        Assert.Contains("DiscoverPage/NavigationBar/Title: \"Discover\"", o);
        Assert.Contains("ScanPage/Button: button \"Start scanning\"", o);
        Assert.Contains("MePage/Logout: button \"Sign in\"", o);
        Assert.Contains("== dialog ConfirmDialog", o);
        Assert.Contains("Panel/Message: \"Do you want to quit the app?\"", o);
        Assert.DoesNotContain("> show", o);

        // A saved login: the server's token for the dealer account written into the app's user.cfg.
        string pass = MixGoUtils.GetMD5(MixGoUtils.GetMD5("BriveBex").Substring(10, 20) + "abc123");
        using var http = new HttpClient();
        HttpResponseMessage resp = await http.PostAsync(server.Url + "/app/api/login?p=-1", new StringContent("{\"user_name\":\"13800138000\",\"user_pass\":\"" + pass + "\"}", Encoding.UTF8));
        LitJson.JsonData login = LitJson.JsonMapper.ToObject(await resp.Content.ReadAsStringAsync());
        string cfgPath = Path.Combine(data, "gxg", "ui", "user.cfg");
        SharpConfig.Configuration cfg = SharpConfig.Configuration.LoadFromBinaryFile(cfgPath);
        cfg["Login"]["Time"].StringValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        cfg["Login"]["Token"].StringValue = (string)login["token"];
        cfg["Login"]["UserId"].StringValue = (string)login["id"];
        cfg.SaveToBinaryFile(cfgPath);

        o = AppRun.Run(server, data, "show");
        Assert.Contains("/app/api/check?id=" + (string)login["id"], AppRun.LastErrors);
        Assert.Contains("== page TabMainPage", o);
        Assert.Contains("Sofas\"", o);
    }
}
