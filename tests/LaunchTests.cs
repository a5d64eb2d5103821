// Launch (issue 4): home tab with the server's categories and brands, every tab, the quit dialog,
// and a second start with a saved login that checks the token and still shows home.
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchShowsHomeTabsQuitAndSavedLogin()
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

        // A saved login: signed in through the sign-in page, then a second start.
        AppRun.Run(server, data, "tap TabBar/Panel/Me", "tap MePage/Logout", "type AgentContent/InputField_Id 13800138000",
            "type AgentContent/InputField_paw abc123", "tap AgentContent/btn_login");
        o = AppRun.Run(server, data, "show");
        Assert.Contains("/app/api/check?id=1001", AppRun.LastErrors);
        Assert.Contains("== page TabMainPage", o);
        Assert.Contains("Sofas\"", o);

        // And with the server gone: home with the lists' error panel; the failed favourites request is passed over.
        server.Dispose();
        o = AppRun.Run(server, data, "show");
        Assert.Contains("ErrorPanel/Title: \"Connection problem\"", o);
        Assert.DoesNotContain("NullReferenceException", AppRun.LastErrors);
    }
}
