// The replacement server (issue 3) asked in this process with the URLs the client's own calls build,
// its replies read by the client's own parsers: HttpProxy and the ModelBase subclasses, CoreConfig's
// requests, MultiLang's language request and DBConfigTask for /glcmd.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine.Host;
using Xunit;

[Collection("in-process")]
public class ServerTests : IDisposable
{
    readonly TestServer server = new TestServer();
    readonly string oldData = Engine.PersistentDataPath, oldHome = CoreConfig.HomeUrl, oldModel = CoreConfig.ModelUrl;
    readonly CoreConfig cfg;
    string Api => CoreConfig.HomeUrl + "/app/api/";
    string C => cfg.ApiCommonParams();
    string Auth => "token=" + cfg.V.Token + "&id=" + cfg.V.UserId;
    static string Page(int page, int count) => "&page=" + page + "&count=" + count;   // as UITableView.LoadMore adds them
    static string H(string p) => MixGoUtils.GetMD5(MixGoUtils.GetMD5("BriveBex").Substring(10, 20) + p);

    class Singleton : CoreConfig { public static void Clear() => mInstance = null; }

    public ServerTests()
    {
        Engine.PersistentDataPath = Temp.Dir("server-client");
        Singleton.Clear();
        cfg = CoreConfig.GetOne();   // as MixGoSDKMain.InitConfig fills it
        cfg.InitConfig(new ConfigInfo { HomeUrl = server.Url, ModelUrl = server.Url + "/model", Project = "mixgo", CompanyDir = "mixgo", Version = "60", ModelVersion = 2 });
    }

    public void Dispose()
    {
        Singleton.Clear();
        Engine.PersistentDataPath = oldData;
        CoreConfig.HomeUrl = oldHome;
        CoreConfig.ModelUrl = oldModel;
        server.Dispose();
    }

    // Frames until the client's callback has run (the requests finish on the main thread). Not
    // Engine.RunUntilIdle: in this process the test runner's own pool threads count as pending work.
    static void Pump(Func<bool> done)
    {
        for (var watch = System.Diagnostics.Stopwatch.StartNew(); !done() && watch.Elapsed.TotalSeconds < 10; Thread.Sleep(1))
            Engine.Frame();
    }

    // HttpProxy's callback gets errcode first; a reply its parser cannot read never reaches the callback.
    static T Get<T>(string url, int want = 0) where T : ModelBase, new()
    {
        int code = int.MinValue; T got = null;
        HttpProxy.SendRequest<T>(url, (c, m, d) => { code = c; got = d; });
        Pump(() => code != int.MinValue);
        Assert.True(code == want, url + ": callback " + code + ", wanted " + want);
        return got;
    }

    static T Post<T>(string url, JsonData body, int want = 0) where T : ModelBase, new()
    {
        int code = int.MinValue; T got = null;
        HttpProxy.SendPost<T>(url, Encoding.Default.GetBytes(body.ToJson().ToCharArray()), (c, m, d) => { code = c; got = d; });
        Pump(() => code != int.MinValue);
        Assert.True(code == want, url + ": callback " + code + ", wanted " + want);
        return got;
    }

    static T Call<T>(Action<Action<T>> request) where T : class
    {
        T got = null;
        request(d => got = d);
        Pump(() => got != null);
        Assert.NotNull(got);
        return got;
    }

    // AgentLoginPage (p=-1) / LoginPage (p=1): the body as the page builds it; success is stored as the page does.
    LoginData Login(string name, string pass, string p = "-1", int want = 0)
    {
        JsonData body = new JsonData();
        body["user_name"] = name;
        body["user_pass"] = H(pass);
        LoginData d = Post<LoginData>(Api + "login?p=" + p + C, body, want);
        if (want == 0) cfg.UpdateLoginInfo(d);
        return d;
    }

    JsonData Register(string phone, string invite, string pass)
    {
        JsonData d = new JsonData();
        d["user_name"] = phone; d["invite"] = invite; d["user_pass"] = H(pass);
        return d;
    }

    // The verify code goes to the user's mailbox: the server's console.
    static string Mail(Action send)
    {
        TextWriter console = Console.Out;
        StringWriter mail = new StringWriter();
        Console.SetOut(mail);
        try { send(); } finally { Console.SetOut(console); }
        return Regex.Match(mail.ToString(), @"verify code: (\d+)").Groups[1].Value;
    }

    [Fact] // register (p=3), login, check, profile, reset, verify + forget, login (p=1), loginout
    public void AccountEndpointsAnswerTheirPages()
    {
        RegisterData reg = Post<RegisterData>(Api + "register?p=3" + C, Register("13900139000", "AGT1001", "pass12"));
        Assert.Equal("1001", reg.belong);
        LoginData login = Login("13900139000", "pass12");
        Assert.Equal((reg.id, 1, 32), (cfg.V.UserId, login.type, cfg.V.Token.Length));
        Get<CheckData>(Api + "check?id=" + cfg.V.UserId + "&token=" + cfg.V.Token + C);
        ProfileData me = Get<ProfileData>(Api + "profile?id=" + cfg.V.UserId + "&token=" + cfg.V.Token + C);
        Assert.Equal(("13900139000", "AGT1001", "Example Furniture Co."), (me.name, me.invite, me.company));
        Get<ResetData>(Api + "reset?" + Auth + "&pass_new=" + H("pass34") + "&pass_old=" + H("pass12") + C);

        string code = Mail(() => Get<VerifyData>(Api + "verify?email=demo@example.com" + C));
        Get<ForgetData>(Api + "forget?verify=" + code + "&email=demo@example.com&password=" + H("newpass") + C);
        Assert.Equal("1002", Login("demo@example.com", "newpass", "1").id);

        string token = cfg.V.Token;
        Assert.Equal(0, Call<LoginoutData>(done => cfg.UpdateLoginInfo(new LoginData(), done)).status);
        Assert.Equal("", cfg.V.Token);
        Get<CheckData>(Api + "check?id=1002&token=" + token + C, 2);   // the ended token
    }

    [Fact] // the account rules: errcodes the pages show, and a bad token answering 2 to what needs a login
    public void AccountRulesAnswerTheirErrcodes()
    {
        Assert.Equal("", Login("13800138000", "wrong1", want: 7).token);   // the payload is read only on success
        Login("nobody@furniture.example", "abc123", "1", 5);
        Post<RegisterData>(Api + "register?p=3" + C, Register("13800138000", "AGT1001", "abc123"), 11);
        Get<VerifyData>(Api + "verify?email=nobody@furniture.example" + C, 4);
        Get<ForgetData>(Api + "forget?verify=000000&email=demo@example.com&password=" + H("newpass") + C, 1);
        Login("13800138000", "abc123");
        Assert.Equal(7, Get<ResetData>(Api + "reset?" + Auth + "&pass_new=" + H("pass34") + "&pass_old=" + H("wrong1") + C, 7).errcode);
        cfg.V.Token = "0123456789abcdef0123456789abcdef";   // a token the server never gave
        Get<ProfileData>(Api + "profile?id=" + cfg.V.UserId + "&token=" + cfg.V.Token + C, 2);
        Get<GetFavData>(Api + "getfav?" + Auth + C, 2);
        Get<CategoryData>(Api + "category?category=all" + C + Page(1, 20), 2);
    }

    [Fact] // each catalogue list as its page asks it, read by its list class; vendorinfo, startadv, version, language, item
    public void CatalogueAnswersTheirReaders()
    {
        Assert.Equal("sofa", Get<CategoryData>(Api + "category?category=all" + C + Page(1, 20)).lists[0].cate);
        List<BrandItem> brands = Get<BrandListData>(Api + "brandlist?vendor=1" + C + Page(1, 20)).lists;
        Assert.All(Get<BrandData>(Api + "brand?id=" + brands[0].id + C + Page(1, 20)).lists, i => Assert.Equal(brands[0].id, i.brand_id));
        List<AlbumItem> albums = Get<AlbumListData>(Api + "albumlist?" + C + Page(1, 10)).lists;
        Assert.Equal("1", Get<AlbumData>(Api + "album?id=" + albums[0].id + C + Page(1, 20)).lists[0].id);
        Assert.Contains(Get<SpaceData>(Api + "spacelist?from=diy" + C + Page(1, 30)).lists, s => s.name == "living");
        Assert.Contains(Get<StyleData>(Api + "stylelist?from=diy" + C + Page(1, 30)).lists, s => s.name == "nordic");
        VendorItem vendor = Get<VendorListData>(Api + "vendorlist?category=products&from=diy" + C + Page(1, 20)).lists[0];
        Assert.Equal(2, vendor.brand_count);
        Assert.Equal(vendor.name, Get<VendorInfoData>(Api + "vendorinfo?id=" + vendor.id + C).data.name);
        Assert.NotEmpty(Get<SellerData>(Api + "seller?id=" + vendor.id + C + Page(1, 20)).lists);
        StartAdvData adv = Get<StartAdvData>(Api + "startadv?p=1" + C);
        Assert.True(adv.duration > 0 && adv.images.Count > 0 && adv.urls.Count > 0);
        Assert.Equal("60", Call<VersionData>(done => cfg.RequestVersion(done)).version);
        Assert.Equal("Harbor three-seat sofa", Get<ItemData>(Api + "item?targetid=656c4a50929241bf91954deb12af5840" + C).lists.title);

        string pack = null;   // MultiLang's own request; the pack it names is served and holds a Default section
        MultiLang.requestWebLangInfo("mixgo", (load, path, version) => pack = path);
        Pump(() => pack != null);
        Assert.Contains("<Default>", HttpHelper.HttpGet(pack));
    }

    [Fact] // lists: paging by page/count (a short page ends it), key search, the DIY filters, a category by code or by name
    public void ProductListsPageSearchAndFilter()
    {
        string chairs = Api + "lists?category=chair&from=list" + C;   // ProductsListPage
        List<ItemInfo> first = Get<ListsData>(chairs + Page(1, 20)).lists, second = Get<ListsData>(chairs + Page(2, 20)).lists;
        Assert.Equal((20, 2), (first.Count, second.Count));
        Assert.Empty(first.Select(i => i.id).Intersect(second.Select(i => i.id)));
        Assert.All(first.Concat(second), i => Assert.Equal("chair", i.category));

        List<ItemInfo> found = Get<ListsData>(Api + "lists?category=all&from=home" + C + "&key=corner sofa" + Page(1, 20)).lists;   // HomePage search
        Assert.Equal("Velvet corner sofa", Assert.Single(found).title);

        List<ItemInfo> diy = Get<ListsData>(Api + "lists?category=table&space=living&style=nordic&vendor=1&brand=Lumo&from=diy" + C + Page(1, 20)).lists;
        Assert.Equal("Oak coffee table", Assert.Single(diy).title);
        List<ItemInfo> byName = Get<ListsData>(Api + "lists?category=tables&brand=lumo&from=diy" + C + Page(1, 20)).lists;   // MyDIYViewerPage: lower-cased names
        Assert.Equal(diy.Select(i => i.id), byName.Select(i => i.id));
    }

    [Fact] // getfav unpaged (start-up) and paged (DIY), addfav, removefav and fid=-1, mylist; funcdot and addhit counted
    public void FavouritesAndCountersFollowTheUser()
    {
        Login("13800138000", "abc123");
        string sofas = Api + "lists?category=sofa&from=list" + C + Page(1, 20);
        List<ItemInfo> items = Get<ListsData>(sofas).lists;
        foreach (ItemInfo item in items)
            Assert.Equal(0, Call<ModelBase>(done => cfg.RequsetFavoriteOp(item, true, done)).status);
        cfg.V.m_Favorites.Clear();
        cfg.InitFavedList();
        Pump(() => cfg.V.m_Favorites.Count == 2);
        Assert.Equal(new[] { "12", "1" }, cfg.V.m_Favorites.Select(i => i.id));
        Assert.Equal(items.Select(i => i.fav_count), Get<ListsData>(sofas).lists.Select(i => i.fav_count));   // the counts the client raised are the server's
        Assert.Equal("1", Assert.Single(Get<GetFavData>(Api + "getfav?" + Auth + C + Page(2, 1)).lists).id);
        Assert.Equal(0, Call<ModelBase>(done => cfg.RequsetFavoriteOp(items[0], false, done)).status);
        Assert.Equal("12", Assert.Single(Get<GetFavData>(Api + "getfav?" + Auth + C).lists).id);   // FavoritesPage
        Assert.Equal(0, Call<ModelBase>(done => cfg.RequsetFavoriteOp(new ItemInfo { id = "-1" }, false, done)).status);
        Assert.Empty(Get<GetFavData>(Api + "getfav?" + Auth + C).lists);
        Assert.Equal(new[] { "1", "2", "5" }, Get<MyListData>(Api + "mylist?" + Auth + C).lists.Select(i => i.id));   // MyARPage

        Assert.Equal(0, Call<FuncDotData>(done => cfg.RequestDot(1, -1, "home", 0, done)).status);
        Assert.Equal(0, Call<FuncDotData>(done => cfg.RequestDot(3, 12, "product", 2.5f, done)).status);
        Assert.Equal(0, Call<AddHitData>(done => cfg.RequsetHit(items[1], done)).status);
        Assert.Equal(int.Parse(items[1].view_count) + 1, int.Parse(Get<ListsData>(sofas).lists[1].view_count));
        JsonNode store = JsonNode.Parse(File.ReadAllText(Path.Combine(server.DataDir, "store.json")));
        Assert.Equal((1, 2.5), ((int)store["dots"]["1/home"], (double)store["seconds"]["12"]));
    }

    class GlProbe : TaskQueue.DBConfigTask
    {
        public readonly MemCache.TaskTable Table = new MemCache.TaskTable();
        public List<ResouseDesc> Fetch()   // DBConfigTask's own config step, then the lines as DatabaseTask reads them
        {
            InitTask(null, Table);
            configTask.task(configTask.data);
            string[] lines = Config_Data_Cache.Split('\n');
            Config_Data_Cache = "";
            return lines.Skip(1).Take(3 * int.Parse(lines[0])).Select(getOneLineResouseDesc).ToList();
        }
        public string Xml(ResouseDesc d) => File.ReadAllText(DownloadDatabaseXML(d.Url, d.version));
        public bool DynamicEnds(string db)   // Scan_Mode 2's config step as RunTask runs it: delay, task, after
        {
            Scan_Mode = 2;
            Scan_Subscribes = new[] { db };
            try
            {
                bool done = false;
                InitTask(null, Table);
                configTask.delay((status, msg) => done = true);
                configTask.task(configTask.data);
                configTask.after(configTask.data);
                return done;
            }
            finally { Scan_Mode = 1; Scan_Subscribes = null; }
        }
        public string Files(string name, int version)   // the xml path, then the dat's recorded version, as DatabaseTask downloads them
        {
            InitTask(null, Table);
            InitTaskTable("dbconfig");
            mAllToDoTasksCount = 3;
            DownloadDatabaseDat(name + ".dat", version);
            return DownloadDatabaseXML(name + ".xml", version) + ";" + File.ReadAllText(MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + name + ".dat.version");
        }
        public string ModelPath(string dir)   // a /cmd config whose meta names the models' folder
        {
            InitTask(null, Table);
            InitTaskTable("m1");
            setGlobal(new GlobalData { meta = { new ConfigMeta { key = "CMD_MODEL_DIR", value = dir } } }, 1, "m1");
            return Table.globalConfig["CMD_MODEL_PATH"];
        }
    }

    [Fact] // /glcmd through DBConfigTask: xml, dat and template of the dataset, whose targets are products' image ids
    public void GlcmdAnswersTheDatabaseTasks()
    {
        GlProbe probe = new GlProbe();
        List<ResouseDesc> res = probe.Fetch();
        Assert.Equal(new[] { "Furniture.xml", "Furniture.dat", "Furniture.bundle" }, res.Select(r => r.Url));
        Assert.Equal(server.Url + "/model/models/mixgo/private", probe.Table.globalConfig["CMD_ROOT_PATH"]);
        foreach (Match target in Regex.Matches(probe.Xml(res[0]), "ImageTarget name=\"(\\w+)\""))
            Assert.Equal(target.Groups[1].Value, Get<ItemData>(Api + "item?targetid=" + target.Groups[1].Value + C).lists.image_id);
    }

    [Fact] // dynamic scan mode: a /glcmd answer with no dataset still ends the config task
    public void DynamicScanWithoutDatasetEndsTheTask() => Assert.True(new GlProbe().DynamicEnds("nosuchdb"));

    [Fact] // a dataset whose files the host does not give: no xml path is handed on, and the old dat keeps its version
    public void FailedDatasetDownloadsAreNotCurrent()
    {
        string dir = Path.Combine(Engine.PersistentDataPath, "gxg", "singar");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "Gone.dat"), "old");
        File.WriteAllText(Path.Combine(dir, "Gone.dat.version"), "1");
        Assert.Equal(";1", new GlProbe().Files("Gone", 2));
    }

    [Fact] // the /cmd config's meta overrides the models' folder
    public void ConfigMetaSetsTheModelFolder()
    {
        Assert.EndsWith("/m1/models2", new GlProbe().ModelPath("models2"));
        Assert.EndsWith("/m1/unity_models", new GlProbe().ModelPath("unity_models"));
    }
}
