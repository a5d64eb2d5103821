// Stand-in for the app's backend and model host: JSON API (/app/api/*), web pages (/, /app/*), images, language packs, and the model host (/cmd, /glcmd, /models/...) at / and /model.
using System.Net;
using System.Text.Json.Nodes;
using static StandInServer.Store;

namespace StandInServer;

public static class ServerMain
{
    // args: --urls http://127.0.0.1:5080 --data-dir <dir> (seeded from the data/ folder beside the binary; missing files only).
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning).AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);
        var dataDir = Path.GetFullPath(builder.Configuration["data-dir"] ?? Path.Combine(AppContext.BaseDirectory, "run-data"));
        var seed = Path.Combine(AppContext.BaseDirectory, "data");
        foreach (var f in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(dataDir, Path.GetRelativePath(seed, f));
            if (File.Exists(to)) continue;
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
        var app = builder.Build();
        var st = new Store(dataDir);
        var mh = new ModelHost(dataDir);
        var api = new Api(st, mh, dataDir);

        // The registration page posts to a fixed host with a /brivebex prefix: the same routes answer there.
        app.Use((c, next) => { if (c.Request.Path.StartsWithSegments("/brivebex", out var rest)) c.Request.Path = rest; return next(); });
        app.UseRouting();
        app.MapMethods("/app/api/{name}", new[] { "GET", "POST" }, async (HttpContext c, string name) =>
        {
            var body = c.Request.Method == "POST" ? await new StreamReader(c.Request.Body).ReadToEndAsync() : "";
            JsonObject r;
            lock (st) r = api.Handle(name, Query(c), body, Base(c));
            return r == null ? Results.NotFound() : Results.Content(r.ToJsonString(), "application/json; charset=utf-8");
        });
        foreach (var pre in new[] { "", "/model" })
        {
            app.MapGet(pre + "/cmd", (HttpContext c) => Results.Content(mh.Cmd(Query(c), Base(c)), "application/json; charset=utf-8"));
            app.MapGet(pre + "/glcmd", (HttpContext c) => Results.Content(mh.GlCmd(Query(c)), "application/json; charset=utf-8"));
            app.MapGet(pre + "/models/{**path}", (string path) => mh.File(path) is { } f ? Results.File(f, Mime(f)) : Results.NotFound());
        }
        // Placeholder art: a named image if the data folder has it, else the blank one.
        app.MapGet("/img/{name}", (string name) => Results.File(Path.Combine(dataDir, "img", File.Exists(Path.Combine(dataDir, "img", Path.GetFileName(name))) ? Path.GetFileName(name) : "blank.png"), "image/png"));
        app.MapGet("/lang/{lang}/{file}", (string lang, string file) =>
            Path.Combine(dataDir, "lang", Path.GetFileName(lang), Path.GetFileName(file)) is var f && File.Exists(f) ? Results.File(f, "text/xml; charset=utf-8") : Results.NotFound());
        app.MapGet("/", (HttpContext c) => Page(c, st, () => Home(st, mh)));
        app.MapGet("/app/{page}", (HttpContext c, string page) => Page(c, st, () => page switch
        {
            "detail" => Detail(st, Query(c)),
            "profile" => Profile(st, Query(c)),
            "contact" => Contact(st, Query(c)),
            "notification" => st.Get("notifications", Query(c)("id")) is { } n
                ? (S(n, "title"), $"<p><i>{H(S(n, "time"))}</i></p><p>{H(S(n, "content"))}</p>") : (null, null),
            "share" => Share(st, Query(c), Base(c)),
            _ => (null, null),
        }));
        return app;
    }

    public static void Main(string[] args) => Build(args).Run();

    // The raw query: keys and values unescaped without turning '+' into a space; the first occurrence of a key wins.
    static Func<string, string> Query(HttpContext c)
    {
        var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var part in (c.Request.QueryString.Value ?? "").TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = part.IndexOf('=');
            d.TryAdd(Un(i < 0 ? part : part[..i]), i < 0 ? "" : Un(part[(i + 1)..]));
        }
        return k => d.TryGetValue(k, out var v) ? v : "";
    }
    static string Un(string s) { try { return Uri.UnescapeDataString(s); } catch { return s; } }
    static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}";
    static string Mime(string f) => Path.GetExtension(f) switch { ".xml" => "text/xml", ".png" => "image/png", ".json" => "application/json", _ => "application/octet-stream" };
    static string H(string s) => WebUtility.HtmlEncode(s);

    // ---- web pages (plain HTML from the data; a missing item answers 404)
    static IResult Page(HttpContext c, Store st, Func<(string title, string body)> make)
    {
        (string title, string body) p;
        lock (st) p = make();
        var html = p.title == null ? "<!DOCTYPE html><html><head><title>Not found</title></head><body><h1>Not found</h1></body></html>"
            : $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{H(p.title)}</title></head><body><h1>{H(p.title)}</h1>{p.body}</body></html>";
        return Results.Content(html, "text/html; charset=utf-8", null, p.title == null ? 404 : 200);
    }

    static (string, string) Home(Store st, ModelHost mh)
    {
        var cats = string.Concat(st.List("categories").Select(c => $"<li>{H(S(c, "name"))}: {st.List("products").Count(p => Eq(S(p, "category"), S(c, "cate")))} products</li>"));
        var targets = string.Concat(mh.Targets().Select(t => st.List("products").FirstOrDefault(p => Eq(S(p, "image_id"), t)))
            .Where(p => p != null).Select(p => $"<li>{H(S(p, "title"))}</li>"));
        return (S(st.Cat["contact"] as JsonObject, "company"), $"<h2>Catalogue</h2><ul>{cats}</ul><h2>AR help</h2>" +
            $"<p>Open Scan and point the camera at the catalogue picture of one of these products; its 3D model appears on the picture.</p><ul>{targets}</ul>");
    }

    static (string, string) Detail(Store st, Func<string, string> q)
    {
        var p = st.Get("products", q("id"));
        if (p == null) return (null, null);
        var br = st.Get("brands", S(p, "brand"));
        var cat = st.List("categories").FirstOrDefault(c => Eq(S(c, "cate"), S(p, "category")));
        var albums = string.Join(", ", st.List("albums").Where(a => (a["items"] as JsonArray).Any(n => n.ToString() == S(p, "id"))).Select(a => H(S(a, "title"))));
        var fav = q("uid") != "" && st.D.favs.TryGetValue(q("uid"), out var l) && l.Contains(S(p, "id"));
        return (S(p, "title"), $"<p>{H(S(br, "name"))} · {H(S(cat, "name"))} · {H(S(p, "space"))} · {H(S(p, "style"))}</p><p>{H(S(p, "desc"))}</p>" +
            $"<p>Viewed {(int)p["views"] + st.D.views.GetValueOrDefault(S(p, "id"))} times · {(int)p["fav"] + st.FavCount(S(p, "id"))} favourites</p>" +
            (albums == "" ? "" : $"<p>In albums: {albums}</p>") + (fav ? "<p>In your favourites.</p>" : ""));
    }

    static (string, string) Profile(Store st, Func<string, string> q)
    {
        var u = st.Auth(q("token"), q("id"));
        if (u == null) return ("Profile", "<p>Your session has ended. Please sign in again.</p>");
        var inviter = st.ById(u.belong);
        return (u.name, $"<p>{H(u.email)}</p><p>{H(u.company)} {H(u.position)}</p><p>{H(u.address)}</p><p>{H(u.description)}</p>" +
            $"<p>Invite code: {H(u.invite)}{(inviter == null ? "" : $" (invited by {H(inviter.name)})")}</p><p>Favourites: {st.Favs(u.id).Count}</p>");
    }

    static (string, string) Contact(Store st, Func<string, string> q)
    {
        if (st.Get("sellers", q("seller")) is { } s)
            return (S(s, "name"), $"<p>{H(S(s, "location"))}</p><p>Phone: {H(S(s, "phone"))}</p><p>{H(S(s, "desc"))}</p>");
        if (st.Get("vendors", q("vendor")) is { } v)
            return (S(v, "name"), $"<p>{H(S(v, "desc"))}</p><p>Brands: {string.Join(", ", st.List("brands").Where(x => S(x, "vendor") == S(v, "id")).Select(x => H(S(x, "name"))))}</p>" +
                $"<ul>{string.Concat(st.List("sellers").Where(x => S(x, "vendor") == S(v, "id")).Select(x => $"<li>{H(S(x, "name"))}, {H(S(x, "location"))}, {H(S(x, "phone"))}</li>"))}</ul>");
        var c = st.Cat["contact"] as JsonObject;
        return ("Contact us", $"<p>{H(S(c, "company"))}</p><p>{H(S(c, "address"))}</p><p>Phone: {H(S(c, "phone"))}</p><p>E-mail: {H(S(c, "email"))}</p>" +
            $"<p>Our vendors: {string.Join(", ", st.List("vendors").Select(x => H(S(x, "name"))))}</p>");
    }

    static (string, string) Share(Store st, Func<string, string> q, string b)
    {
        if (q("sharetype") == "1") return ("Shared picture", q("path") == "" ? "<p>No picture.</p>" : $"<p><img src=\"{H(q("path"))}\"></p>");
        var p = st.Get("products", q("id"));
        return p == null ? (null, null) : (S(p, "title"), $"<p><img src=\"{b}/img/product-{S(p, "id")}.png\"></p><p>{H(S(p, "desc"))}</p><p><a href=\"{b}/app/detail?id={S(p, "id")}\">Details</a></p>");
    }
}
