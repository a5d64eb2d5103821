// The app's own core through the stand-ins, in this process: settings in user.cfg, app:// links.
using UnityEngine.Host;
using Xunit;

[Collection("in-process")]
public class CoreTests
{
    static CoreConfig Load(string dataDir)
    {
        Engine.PersistentDataPath = dataDir;
        CoreConfig config = new CoreConfig();
        config.InitConfig(new ConfigInfo());
        return config;
    }

    [Fact]
    public void UserSettingsAreSavedInUserCfgAndReadBack()
    {
        string dir = Temp.Dir("core");
        CoreConfig first = Load(dir);
        first.SetCountry(3, "France");
        first.SetScanMode(2);
        first.SetScanSubscribe(new[] { "sofa", "chair" });
        first.SetTeacherFlag(1, 1);

        CoreConfig second = Load(dir);
        Assert.True(File.Exists(Path.Combine(dir, "gxg/ui/user.cfg")));
        Assert.Equal(3, second.GetCountry());
        Assert.Equal("France", second.GetCountryName());
        Assert.Equal(2, second.GetScanMode());
        Assert.Equal(new[] { "sofa", "chair" }, second.GetScanSubscribe());
        Assert.Equal(1, second.GetTeacherFlag(1));
    }

    [Fact]
    public void A_UserCfgWithAnotherMagicIsReset()
    {
        string dir = Temp.Dir("core");
        Load(dir).SetScanMode(2);
        Engine.PersistentDataPath = dir;
        CoreConfig other = new CoreConfig();
        other.InitConfig(new ConfigInfo { ConfigMagic = "another" });
        Assert.Equal(1, other.GetScanMode());
        Assert.True(other.CheckFirstLaunch());
        Assert.False(other.CheckFirstLaunch());
    }

    [Fact] // LeanJSON: an escaped quote stays inside its string; numbers read with a point under a comma-decimal locale
    public void LeanJsonKeepsEscapedQuotesAndPointDecimals()
    {
        LeanJSON json = new LeanJSON("{\"title\":\"a \\\"b\\\", c\",\"price\":2.5}");
        Assert.Equal("2.5", json["price"]);
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { Assert.Equal(2.5, json.Double("price")); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void AnAppLinkNamesItsPagesMethodAndParameters()
    {
        UrlProtocal url = new PagesManager().ParaseUrl("app://mixgo/TabMainPage/ProductsListPage?category=sofa&title=Sofas");
        Assert.Equal(3, url.type);
        Assert.Equal("mixgo", url.site);
        Assert.Equal("ProductsListPage", url.method);
        Assert.Equal(new[] { "TabMainPage" }, url.parts);
        Assert.Equal(new[] { new KeyValuePair<string, string>("category", "sofa"), new KeyValuePair<string, string>("title", "Sofas") }, url.param);
    }
}
