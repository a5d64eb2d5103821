// Stand-in for the backend's JSON API (/app/api/*): accounts, catalogue, favourites, counters, adverts, language packs, version.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using static StandInServer.Store;

namespace StandInServer;

public sealed class Api
{
    readonly Store st;
    readonly ModelHost mh;
    readonly string dataDir;
    Func<string, string> q;   // the request's query (first occurrence of a key; "" when absent)
    string b;                 // this server's base URL as the client reached it

    public Api(Store st, ModelHost mh, string dataDir) { this.st = st; this.mh = mh; this.dataDir = dataDir; }

    // Called under a lock on the store: one request at a time.
    public JsonObject Handle(string name, Func<string, string> query, string body, string baseUrl)
    {
        q = query; b = baseUrl;
        JsonObject j = null;
        try { j = body.Trim() == "" ? null : JsonNode.Parse(body) as JsonObject; } catch { }
        bool badToken = q("token") != "" && st.Auth(q("token"), q("userid")) == null;
        string[] open = { "category", "brandlist", "lists", "brand", "album", "albumlist", "spacelist", "stylelist", "vendorlist", "vendorinfo", "seller" };
        if (badToken && open.Contains(name)) return Err(2, "token is invalid or ended");
        var u = st.Auth(q("token"), q("id"));
        return name switch
        {
            "login" => Login(j),
            "register" => Register(j),
            "verify" => Verify(),
            "forget" => Forget(),
            "reset" => u == null ? Err(2, "token is invalid or ended") : Reset(u),
            "profile" => u == null ? Err(2, "token is invalid or ended") : Ok(Profile(u)),
            "check" => u == null ? Err(2, "token is invalid or ended") : Ok(),
            "loginout" => Logout(),
            "getfav" => u == null ? Err(2, "token is invalid or ended") : Lists(st.Favs(u.id).AsEnumerable().Reverse().Select(id => st.Get("products", id)).Where(p => p != null).Select(Item)),
            "addfav" or "removefav" => u == null ? Err(2, "token is invalid or ended") : Fav(u, name == "addfav"),
            "mylist" => u == null ? Err(2, "token is invalid or ended") : Lists(st.List("products").Where(p => S(p, "owner") == u.id).Select(Item)),
            "category" => Lists(st.List("categories").Where(c => (!Eq(q("category"), "products") || st.List("products").Any(p => Eq(S(p, "category"), S(c, "cate"))))
                && Has(q("key"), S(c, "name"), S(c, "cate"))).Select(c => Pick(c, "id", "pid", "cate", "name", "path", "pic", "pic1"))),
            "brandlist" => Lists(st.List("brands").Where(x => Sold(x) && (q("from") != "diy" || All(q("vendor")) || S(x, "vendor") == q("vendor"))
                && Has(q("key"), S(x, "name"), S(x, "title"), S(x, "desc"))).Select(Brand)),
            "lists" => Lists(Products().Select(Item)),
            "brand" => st.Get("brands", q("id")) is { } br ? Lists(st.List("products").Where(p => S(p, "brand") == S(br, "id") && Sold(p)).Select(Item)) : Err(1, "no such brand"),
            "albumlist" => Lists(st.List("albums").Where(a => Sold(a) && Has(q("key"), S(a, "title"), S(a, "subtitle"), S(a, "desc")))
                .Select(a => Pick(a, "id", "brand", "category", "album", "title", "subtitle", "image", "desc", "star"))),
            "album" => st.Get("albums", q("id")) is { } al ? Lists((al["items"] as JsonArray).Select(n => st.Get("products", n.ToString())).Where(p => p != null && Sold(p) && Sold(st.Get("brands", S(p, "brand")))).Select(Item)) : Err(1, "no such album"),
            "spacelist" or "stylelist" => Lists(st.List(name == "spacelist" ? "spaces" : "styles").Where(x => Has(q("key"), S(x, "name"), S(x, "cn_name"), S(x, "en_name")))
                .Select(x => Pick(x, "id", "pic", "name", "cn_name", "en_name"))),
            "vendorlist" => Lists(st.List("vendors").Where(v => (!Eq(q("category"), "products") || st.List("products").Any(p => S(st.Get("brands", S(p, "brand")), "vendor") == S(v, "id")))
                && Has(q("key"), S(v, "name"), S(v, "desc"))).Select(Vendor)),
            "vendorinfo" => st.Get("vendors", q("id")) is { } vi ? Ok(("data", Vendor(vi))) : Err(1, "no such vendor"),
            "seller" => st.Get("vendors", q("id")) is { } sv ? Lists(st.List("sellers").Where(s => S(s, "vendor") == S(sv, "id")).Select(s => Seller(s, sv))) : Err(1, "no such vendor"),
            "item" => st.List("products").FirstOrDefault(p => Eq(S(p, "image_id"), q("targetid"))) is { } it ? Ok(("lists", Item(it))) : Err(1, "no product for this target"),
            "startadv" => Advert(),
            "language" => Language(),
            "version" => st.Cat["version"] is JsonObject ver ? Ok(("version", S(ver, "version")), ("force", S(ver, "force")),
                ("android_url", Abs(S(ver, "android_url"))), ("ios_url", Abs(S(ver, "ios_url")))) : Err(1, "no version"),
            "funcdot" => Dot(),
            "addhit" => st.Get("products", q("hid")) is { } hp ? Count(st.D.views, S(hp, "id")) : Err(1, "no such product"),
            _ => null,
        };
    }

    // ---- envelope and helpers
    static JsonObject Ok(params (string k, JsonNode v)[] f)
    {
        var r = new JsonObject { ["status"] = 0, ["errcode"] = 0, ["errmsg"] = "" };
        foreach (var (k, v) in f) r[k] = v;
        return r;
    }
    static JsonObject Ok(JsonObject o) => Ok(o.Select(kv => (kv.Key, kv.Value.DeepClone())).ToArray());
    static JsonObject Err(int code, string msg) => new() { ["status"] = 1, ["errcode"] = code, ["errmsg"] = msg };

    // A page when the request names one (page is 1-based, count defaults to 10), else everything.
    JsonObject Lists(IEnumerable<JsonObject> items)
    {
        if (int.TryParse(q("page"), out var page))
        {
            int count = int.TryParse(q("count"), out var c) && c > 0 ? c : 10;
            items = items.Skip(Math.Max(page - 1, 0) * count).Take(count);
        }
        return Ok(("lists", new JsonArray(items.ToArray())));
    }

    string Abs(string s) => s.StartsWith('/') ? b + s : s;
    JsonObject Pick(JsonObject o, params string[] keys)
    {
        var r = new JsonObject();
        foreach (var k in keys) r[k] = k is "pic" or "pic1" or "image" or "thumb" or "photo" ? Abs(S(o, k)) : S(o, k);
        return r;
    }
    static bool All(string v) => v == "" || Eq(v, "all") || Eq(v, "products");
    static bool Has(string key, params string[] f) => key.Trim() == "" || f.Any(x => x.Contains(key.Trim(), StringComparison.OrdinalIgnoreCase));
    static string Or(string s, string d) => s == "" ? d : s;
    // Sold in the market the app sends as site (its Region choice): "default" is every market, as is an item with no markets.
    bool Sold(JsonObject x) => q("site") is "" or "default" || x?["markets"] is not JsonArray m || m.Any(n => Eq(n.ToString(), q("site")));

    JsonObject Cat(string code) => st.List("categories").FirstOrDefault(c => Eq(S(c, "cate"), code));

    // ---- catalogue
    IEnumerable<JsonObject> Products()
    {
        string cat = q("category"), brand = q("brand"), vendor = q("vendor"), space = q("space"), style = q("style");
        return st.List("products").Where(p =>
        {
            var br = st.Get("brands", S(p, "brand"));
            var c = Cat(S(p, "category"));
            return Sold(p) && Sold(br) && (All(cat) || Eq(S(p, "category"), cat) || Eq(S(c, "name"), cat))
                && (All(brand) || Eq(S(br, "name"), brand) || S(br, "id") == brand)
                && (All(vendor) || S(br, "vendor") == vendor)
                && (All(space) || Eq(S(p, "space"), space)) && (All(style) || Eq(S(p, "style"), style))
                && Has(q("key"), S(p, "title"), S(br, "name"), S(c, "name"), S(p, "desc"));
        });
    }

    JsonObject Item(JsonObject p)
    {
        string id = S(p, "id"), img = S(p, "image_id");
        var br = st.Get("brands", S(p, "brand"));
        var (model, mat, anim) = mh.Info(img);
        return new JsonObject
        {
            ["id"] = id, ["image_name"] = img + ".jpg", ["image_id"] = img, ["crc"] = "", ["linktype"] = model ? "1" : "0",
            ["category"] = S(p, "category"), ["category_full"] = S(Cat(S(p, "category")), "name"),
            ["fav_count"] = ((int)p["fav"] + st.FavCount(id)).ToString(), ["view_count"] = ((int)p["views"] + st.D.views.GetValueOrDefault(id)).ToString(),
            ["has_anim"] = anim, ["has_mat"] = mat, ["is_Top"] = (bool)p["top"], ["is_3D"] = model, ["is_New"] = (bool)p["new"],
            ["title"] = S(p, "title"), ["weburl"] = $"{b}/app/detail?id={id}", ["desc"] = S(p, "desc"),
            ["brand_id"] = S(br, "id"), ["vendor_id"] = S(br, "vendor"), ["brand_name"] = S(br, "name"),
            ["meta_type"] = Or(S(p, "meta_type"), "0"), ["meta"] = S(p, "meta"),
            ["image_urls"] = new JsonArray((JsonNode)$"{b}/img/product-{id}.png"), ["bigimage_urls"] = new JsonArray((JsonNode)$"{b}/img/product-{id}-big.png"),
        };
    }

    JsonObject Brand(JsonObject x)
    {
        var r = Pick(x, "id", "name", "desc", "image", "title");
        r["albums"] = st.List("albums").Count(a => S(a, "brand") == S(x, "id")).ToString();
        return r;
    }

    JsonObject Vendor(JsonObject v)
    {
        var r = Pick(v, "id", "name", "desc", "image");
        r["url"] = $"{b}/app/contact?vendor={S(v, "id")}";
        r["brand_count"] = st.List("brands").Count(x => S(x, "vendor") == S(v, "id"));
        return r;
    }

    JsonObject Seller(JsonObject s, JsonObject v)
    {
        var r = Pick(s, "id", "name", "thumb", "desc", "phone", "location");
        r["mapurl"] = $"{b}/app/contact?seller={S(s, "id")}";
        r["weburl"] = $"{b}/app/contact?vendor={S(v, "id")}";
        return r;
    }

    JsonObject Advert()
    {
        var ads = st.List("adverts").Where(a => S(a, "p") == q("p")).ToList();
        if (ads.Count == 0) return Err(1, "no advert for this position");
        int n = st.D.adverts.GetValueOrDefault(q("p"));
        st.D.adverts[q("p")] = n + 1;
        st.Save();
        var a = ads[n % ads.Count];
        JsonArray Urls(string k) => new((a[k] as JsonArray).Select(x => (JsonNode)Abs(x.ToString())).ToArray());
        return Ok(("id", (int)a["id"]), ("duration", (int)a["duration"]), ("play", (int)a["play"]), ("title", S(a, "title")),
            ("provide", S(a, "provide")), ("images", Urls("images")), ("urls", Urls("urls")));
    }

    JsonObject Language()
    {
        string item = q("item"), lang = Or(q("lang"), "us-en");
        if (!Regex.IsMatch(item + lang, @"^[a-z\-]+$")) return Err(1, "bad language or package");
        var f = Path.Combine(dataDir, "lang", lang, item + ".xml");
        if (!File.Exists(f)) return Err(1, "no such language package");
        int v = int.TryParse(System.Xml.Linq.XDocument.Load(f).Root?.Attribute("version")?.Value, out var x) ? x : 1;
        return Ok(("version", v), ("path", $"{b}/lang/{lang}/{item}.xml"));
    }

    JsonObject Dot()
    {
        st.D.dots[$"{q("type")}/{q("path")}"] = st.D.dots.GetValueOrDefault($"{q("type")}/{q("path")}") + 1;
        if (st.Get("products", q("lid")) != null && double.TryParse(q("time").Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture, out var t))
            st.D.seconds[q("lid")] = st.D.seconds.GetValueOrDefault(q("lid")) + t;
        st.Save();
        return Ok();
    }

    JsonObject Count(Dictionary<string, int> d, string key)
    {
        d[key] = d.GetValueOrDefault(key) + 1;
        st.Save();
        return Ok();
    }

    // ---- favourites
    JsonObject Fav(User u, bool add)
    {
        var favs = st.Favs(u.id);
        string fid = q("fid");
        if (!add && fid == "-1") favs.Clear();
        else if (st.Get("products", fid) == null) return Err(1, "no such product");
        else if (add == favs.Contains(fid)) return add ? Err(11, "already a favourite") : Err(12, "not a favourite");
        else if (add) favs.Add(fid);
        else favs.Remove(fid);
        st.Save();
        return Ok();
    }

    // ---- accounts
    (string, JsonNode)[] UserFields(User u, string token) => new (string, JsonNode)[]
        { ("id", u.id), ("photo", Abs(u.photo)), ("name", u.name), ("invite", u.invite), ("email", u.email), ("belong", u.belong), ("token", token), ("type", u.type) };

    JsonObject Profile(User u) => new()
    {
        ["photo"] = Abs(u.photo), ["name"] = u.name, ["invite"] = u.invite, ["company"] = u.company, ["position"] = u.position, ["mobile"] = u.mobile,
        ["telephone"] = u.telephone, ["email"] = u.email, ["belong"] = u.belong, ["address"] = u.address, ["description"] = u.description,
    };

    JsonObject Login(JsonObject j)
    {
        if (j == null || S(j, "user_name").Trim() == "" || S(j, "user_pass") == "") return Err(1, "user_name and user_pass are required");
        var u = st.FindUser(S(j, "user_name").Trim());
        if (u == null) return Err(5, "no such user");
        if (u.pass != S(j, "user_pass")) return Err(7, "wrong password");
        var token = st.NewToken(u);
        st.Save();
        return Ok(UserFields(u, token));
    }

    JsonObject Register(JsonObject j)
    {
        string name = S(j, "user_name").Trim(), pass = S(j, "user_pass"), email = S(j, "user_email").Trim(), invite = S(j, "invite").Trim();
        if (j == null || name == "" || pass == "" || (q("p") == "1" && !email.Contains('@')) || (q("p") == "3" && invite == ""))
            return Err(1, "missing or bad fields");
        if (st.FindUser(name) != null || st.FindUser(email) != null) return Err(11, "this account already exists");
        var inviter = st.D.users.FirstOrDefault(x => x.type == "2" && Eq(x.invite, invite));
        string id = (st.D.users.Select(x => int.TryParse(x.id, out var n) ? n : 0).DefaultIfEmpty(1000).Max() + 1).ToString();
        var u = new User
        {
            id = id, name = name, email = email, pass = pass, phone = Regex.IsMatch(name, @"^\+?\d{6,}$") ? name : "", mobile = Regex.IsMatch(name, @"^\+?\d{6,}$") ? name : "",
            invite = invite, belong = inviter?.id ?? "", company = inviter?.company ?? "", photo = $"/img/avatar-{id}.png",
        };
        st.D.users.Add(u);
        st.Save();
        return Ok(UserFields(u, "").Append(("phone", u.phone)).ToArray());
    }

    JsonObject Verify()
    {
        var u = q("email").Contains('@') ? st.FindUser(q("email")) : null;
        if (u == null || !Eq(u.email, q("email"))) return Err(4, "no account with this e-mail");
        Console.WriteLine($"[mail to {u.email}] verify code: {st.NewCode(u.email)}");
        return Ok();
    }

    JsonObject Forget()
    {
        var u = st.FindUser(q("email"));
        if (u == null || !Eq(u.email, q("email"))) return Err(4, "no account with this e-mail");
        if (q("password") == "") return Err(1, "password is required");
        if (!st.UseCode(u.email, q("verify"))) return Err(1, "wrong or expired verify code");
        u.pass = q("password");
        st.EndTokens(u.id);
        st.Save();
        return Ok();
    }

    JsonObject Reset(User u)
    {
        if (q("pass_new") == "") return Err(1, "the new password is required");
        if (u.pass != q("pass_old")) return Err(7, "the old password is wrong");
        u.pass = q("pass_new");
        st.Save();
        return Ok(("msg", "password changed"));
    }

    JsonObject Logout()
    {
        var u = st.ById(q("id"));
        if (u == null) return Err(5, "no such user");
        st.EndTokens(u.id, q("token"));
        st.Save();
        return Ok();
    }
}
