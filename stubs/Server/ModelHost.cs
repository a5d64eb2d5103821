// Stand-in for the model host: /cmd built from each model's model.json, /glcmd listing the AR datasets, and the files.
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace StandInServer;

public sealed class ModelHost
{
    public readonly string Root;   // <data-dir>/models
    public ModelHost(string dataDir) => Root = Path.Combine(dataDir, "models");

    // A file under models/, or null. Bundles are stored once per model under unity_models/all/ and
    // answer for every platform folder the client asks for.
    public string File(string rel)
    {
        var full = Path.GetFullPath(Path.Combine(Root, rel));
        if (!full.StartsWith(Path.GetFullPath(Root) + Path.DirectorySeparatorChar)) return null;
        if (System.IO.File.Exists(full)) return full;
        var m = Regex.Match(rel, @"^(.*/unity_models)/[^/]+/([^/]+)$");
        if (!m.Success) return null;
        var any = Path.GetFullPath(Path.Combine(Root, m.Groups[1].Value, "all", m.Groups[2].Value));
        return any.StartsWith(Path.GetFullPath(Root)) && System.IO.File.Exists(any) ? any : null;
    }

    JsonObject Config(string dir) =>
        System.IO.File.Exists(Path.Combine(dir, "model.json")) ? JsonNode.Parse(System.IO.File.ReadAllText(Path.Combine(dir, "model.json"))).AsObject() : null;

    string ModelDir(string imageId) => string.IsNullOrEmpty(imageId) || imageId.Contains("..") || imageId.Contains('/') ? null :
        Directory.Exists(Root) ? Directory.GetDirectories(Root).SelectMany(Directory.GetDirectories)
            .Select(d => Path.Combine(d, imageId)).FirstOrDefault(d => System.IO.File.Exists(Path.Combine(d, "model.json"))) : null;

    // What the product cells show about a model: whether one exists, has material parts, has an animation.
    public (bool model, bool mat, bool anim) Info(string imageId)
    {
        var dir = ModelDir(imageId);
        if (dir == null) return (false, false, false);
        var cfg = Config(dir);
        bool anim = Directory.GetFiles(dir, "*.bundle", SearchOption.AllDirectories)
            .Any(f => Regex.IsMatch(System.IO.File.ReadAllText(f), @"^\s*[^\s#][^:]*:.*\b(Animation|Animator|PickAnim)\b", RegexOptions.Multiline));
        return (true, (cfg["parts"] as JsonArray)?.Count > 0, anim);
    }

    // GET /cmd?company&user&platform&id&version: the model's config, or "" when the host has no such model.
    public string Cmd(Func<string, string> q, string imgBase)
    {
        string company = q("company"), user = q("user"), platform = q("platform"), id = q("id");
        if (new[] { company, user, platform, id }.Any(s => s == "" || s.Contains("..") || s.Contains('/'))) return "";
        var dir = Path.Combine(Root, company, user, id);
        var cfg = Config(dir);
        if (cfg == null) return "";
        int v = (int)cfg["version"];
        JsonObject V(JsonObject o) { o["version"] = v; return o; }
        var scenes = (cfg["scenes"] as JsonArray).Select(n => n.AsObject()).ToList();
        var groups = scenes.Select(s => Store.S(s, "group")).Distinct().ToList();
        var sceneJson = new JsonArray();
        for (int i = 0; i < scenes.Count; i++)
        {
            string group = Store.S(scenes[i], "group"), name = Store.S(scenes[i], "name");
            var front = new JsonArray();
            if (scenes.FindIndex(s => Store.S(s, "group") == group) == i)   // only a group's first scene carries its bundle
            {
                var bundle = scenes.Where(s => Store.S(s, "group") == group).Select(s => Store.S(s, "bundle")).FirstOrDefault(b => b != "");
                var f = bundle == null ? null : File($"{company}/{user}/{id}/unity_models/{platform}/{bundle}");
                if (f == null) return "";
                front.Add(new JsonObject { ["version"] = v, ["isShow"] = 1, ["isDownload"] = 0, ["Type"] = 0, ["Size"] = (int)new FileInfo(f).Length,
                    ["MODELID"] = groups.IndexOf(group) + 1, ["Group"] = 0, ["Reserve1"] = id, ["Reserve2"] = group, ["Reserve3"] = name, ["Reserve4"] = "", ["Url"] = bundle });
            }
            sceneJson.Add(new JsonObject { ["parentSceneName"] = group, ["sceneName"] = name, ["frontLists"] = front, ["backLists"] = new JsonArray() });
        }
        var parts = new JsonArray();
        foreach (var p in (cfg["parts"] as JsonArray ?? new JsonArray()).Select(n => n.AsObject()))
        {
            int type = (int)p["type"];
            var mats = new JsonArray();
            if (type == 602)   // one entry per scene of the part's group: switches to that variant
                foreach (var s in scenes.Where(s => Store.S(s, "group") == Store.S(p, "group")))
                    mats.Add(new JsonObject { ["name"] = Store.S(s, "name") + ".mat", ["img"] = $"{imgBase}/img/scene-{Store.S(s, "name").ToLower()}.png", ["mat"] = Store.S(s, "name") });
            else
            {
                var names = (p["mats"] as JsonArray).Select(n => n.ToString()).ToList();
                for (int j = 0; j < names.Count; j++)
                    mats.Add(new JsonObject { ["name"] = j + ".mat", ["img"] = $"{imgBase}/img/mat-{names[j]}.png", ["mat"] = names[j] });
            }
            parts.Add(new JsonObject { ["type"] = type, ["name"] = (type == 603 ? "anim_" : "part_") + (parts.Count + 1), ["title"] = Store.S(p, "title"), ["mats"] = mats });
        }
        var env = cfg["env"] as JsonObject;
        var res = V(new JsonObject { ["subtype"] = parts.Count > 0 ? 64 : 0 });
        if (parts.Count > 0) res["materials"] = V(new JsonObject { ["mattype"] = 601, ["parts"] = parts });
        if (cfg["website"] is JsonObject web)   // a web page the model opens (content type bit 8)
        {
            res["subtype"] = (int)res["subtype"] | 8;
            res["websites"] = V(new JsonObject { ["webtype"] = 1, ["title"] = Store.S(web, "title"), ["url"] = imgBase + Store.S(web, "url") });
        }
        var meta = new JsonArray();
        foreach (var kv in cfg["meta"] as JsonObject ?? new JsonObject()) meta.Add(new JsonObject { ["key"] = kv.Key, ["value"] = kv.Value.ToString() });
        return new JsonObject
        {
            ["global"] = V(new JsonObject { ["meta"] = meta }),
            ["content"] = V(new JsonObject { ["type"] = (int)cfg["type"] }),
            ["env"] = V(new JsonObject { ["reslist"] = Store.S(env, "reslist"), ["skybox"] = "" }),
            ["xml"] = V(new JsonObject { ["scenename"] = "", ["objectname"] = "", ["position"] = "0,0,0", ["rotation"] = "0,0,0", ["scale"] = "1,1,1" }),
            ["camera"] = V(cfg["camera"].DeepClone().AsObject()),
            ["platform"] = V(new JsonObject { ["type"] = (int?)cfg["sceneType"] ?? 0, ["count"] = groups.Count, ["scenes"] = sceneJson }),
            ["resourse"] = res,
        }.ToJsonString();
    }

    // GET /glcmd?company&user&dbname&split_type&platform&dbmode&version: the datasets (<name>.xml + .dat + .bundle template) held for company/user.
    public string GlCmd(Func<string, string> q)
    {
        string company = q("company"), user = q("user"), db = q("dbname");
        var list = new JsonArray();
        var dir = Path.Combine(Root, company, user);
        if (company == "" || user == "" || (company + user).Contains("..") || !Directory.Exists(dir)) return new JsonObject { ["list"] = list }.ToJsonString();
        var want = db == "" || Store.Eq(db, "all") ? null : db.Split(',').ToHashSet(StringComparer.OrdinalIgnoreCase);
        int i = 0;
        foreach (var xml in Directory.GetFiles(dir, "*.xml").OrderBy(f => f))
        {
            var name = Path.GetFileNameWithoutExtension(xml);
            if (want != null && !want.Contains(name)) continue;
            var doc = System.Xml.Linq.XDocument.Load(xml);
            int v = int.TryParse(doc.Root?.Attribute("version")?.Value, out var x) ? x : 1;
            string Line(string ext, int type) => System.IO.File.Exists(Path.Combine(dir, name + ext))
                ? $"{v},1,1,{type},{new FileInfo(Path.Combine(dir, name + ext)).Length},{++i},0,{name},,,,{name}{ext}" : null;
            string lx = Line(".xml", 2), ld = Line(".dat", 3), lt = Line(".bundle", 4);
            if (ld != null && lt != null) list.Add(new JsonObject { ["xml"] = lx, ["dat"] = ld, ["template"] = lt });
        }
        return new JsonObject { ["list"] = list }.ToJsonString();
    }

    // Image-target names in every dataset (the AR help page lists them).
    public IEnumerable<string> Targets() => !Directory.Exists(Root) ? Enumerable.Empty<string>() :
        Directory.GetFiles(Root, "*.xml", SearchOption.AllDirectories).SelectMany(f => System.Xml.Linq.XDocument.Load(f).Descendants("ImageTarget"))
            .Select(e => (string)e.Attribute("name"));
}
