// The app's own core through the stand-ins, in this process: settings in user.cfg, app:// links, a tween's start.
using UnityEngine.Host;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, and these share static state: Load sets
/// Engine.PersistentDataPath and a test reads CoreConfig.GetOne().
/// </summary>
[Collection("in-process")]
public class CoreTests
{
    /// <summary>
    /// The data path is set before InitConfig, so the config reads and writes its user.cfg under
    /// dataDir; two calls with the same directory share the saved settings.
    /// </summary>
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

        // A second instance over the same directory sees only what the first wrote to disk, so
        // each assertion below checks a round trip through the file.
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
        CoreConfig saved = Load(dir);
        saved.SetScanMode(2);
        saved.SetLang(MultiLang.LangType.CHINESE);
        // The path is set again by hand because Load would pass a default ConfigInfo, and this
        // case needs a different magic.
        Engine.PersistentDataPath = dir;
        CoreConfig other = new CoreConfig();
        other.InitConfig(new ConfigInfo { ConfigMagic = "another" });
        // Scan mode reads 1 although 2 was saved, and the language reads us-en/ although CHINESE
        // was set, so the other magic discards the saved values; the first CheckFirstLaunch
        // reports true, the next false.
        Assert.Equal(1, other.GetScanMode());
        Assert.Equal("us-en/", CoreConfig.GetOne().V.Language);
        Assert.True(other.CheckFirstLaunch());
        Assert.False(other.CheckFirstLaunch());
    }

    [Fact] // BetweenPosition on the local position starts each play at its own end, where the anchors set the two positions apart
    public void A_LocalPositionTweenStartsAtItsEnd()
    {
        UnityEngine.GameObject panel = new UnityEngine.GameObject("Panel", typeof(UnityEngine.RectTransform));
        UnityEngine.RectTransform rect = (UnityEngine.RectTransform)panel.transform;
        rect.anchorMin = rect.anchorMax = UnityEngine.Vector2.zero;
        BetweenPosition tween = panel.AddComponent<BetweenPosition>();
        tween.isMoveUI = false;
        tween.From = new UnityEngine.Vector3(10, 20, 0);
        tween.To = new UnityEngine.Vector3(30, 40, 0);
        // With anchors at zero and isMoveUI off, playing forward puts localPosition at From at
        // once, and reversing puts it at To.
        tween.PlayForward();
        Assert.Equal(tween.From, rect.localPosition);
        tween.PlayReverse();
        Assert.Equal(tween.To, rect.localPosition);
        UnityEngine.Object.Destroy(panel);
    }

    [Fact] // LeanJSON: an escaped quote stays inside its string; numbers read with a point under a comma-decimal locale
    public void LeanJsonKeepsEscapedQuotesAndPointDecimals()
    {
        // The title holds an escaped quote followed by a comma, so a reader that ended the string
        // at that quote would split the title and misread price.
        LeanJSON json = new LeanJSON("{\"title\":\"a \\\"b\\\", c\",\"price\":2.5}");
        Assert.Equal("2.5", json["price"]);
        System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE uses a comma as its decimal separator, yet Double must still read 2.5; finally
        // restores the culture for later tests in the process.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { Assert.Equal(2.5, json.Double("price")); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void AnAppLinkNamesItsPagesMethodAndParameters()
    {
        // The site is the first segment after the scheme, the method is the last path segment,
        // parts are the segments between them, and param keeps the query pairs in order.
        UrlProtocal url = new PagesManager().ParaseUrl("app://mixgo/TabMainPage/ProductsListPage?category=sofa&title=Sofas");
        Assert.Equal(3, url.type);
        Assert.Equal("mixgo", url.site);
        Assert.Equal("ProductsListPage", url.method);
        Assert.Equal(new[] { "TabMainPage" }, url.parts);
        Assert.Equal(new[] { new KeyValuePair<string, string>("category", "sofa"), new KeyValuePair<string, string>("title", "Sofas") }, url.param);
    }

    [Fact] // page tags: an int cast finds the member of that value, also one made with its own value, which hashes; null compares
    public void PageTagsAreFoundByValueAndCompareWithNull()
    {
        HeritableEnum.HEnum made = (HeritableEnum.HEnum)1005, named = (HeritableEnum.HEnum)"NoSuchPage";
        // The same int cast twice gives one instance, and a tag made from an unknown name gets an
        // int value that casts back to that same instance.
        Assert.Same(made, (HeritableEnum.HEnum)1005);
        Assert.Same(named, (HeritableEnum.HEnum)(int)named);
        Assert.Same(MixPageTag.SettingsPage, (HeritableEnum.HEnum)(int)MixPageTag.SettingsPage);
        Assert.Equal(2, new Dictionary<HeritableEnum.HEnum, int> { [made] = 1, [named] = 2 }[named]);
        Assert.True(made != null && !(made == null) && !made.Equals((HeritableEnum.HEnum)null));
    }
}
