// Stand-in for the backend's database: users, tokens, favourites and counters (JSON under --data-dir), and the catalogue file.
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandInServer;

public sealed class User
{
    public string id = "", name = "", email = "", phone = "", pass = "", type = "1", invite = "", belong = "", photo = "",
        company = "", position = "", mobile = "", telephone = "", address = "", description = "";
}

public sealed class StoreData
{
    public List<User> users = new();
    public Dictionary<string, string> tokens = new();        // token -> user id
    public Dictionary<string, List<string>> favs = new();    // user id -> product ids, oldest first
    public Dictionary<string, int> views = new();            // product id -> hits
    public Dictionary<string, int> dots = new();             // "type/path" -> dots
    public Dictionary<string, double> seconds = new();       // product id -> seconds spent on its detail page
    public Dictionary<string, int> adverts = new();          // advert position -> times served
}

public sealed class Store
{
    static readonly JsonSerializerOptions Opts = new() { IncludeFields = true, WriteIndented = true };
    readonly string file;
    readonly Dictionary<string, (string code, DateTime until)> codes = new(StringComparer.OrdinalIgnoreCase);
    public StoreData D;
    public JsonObject Cat;   // catalogue.json

    public Store(string dataDir)
    {
        file = Path.Combine(dataDir, "store.json");
        D = File.Exists(file) ? JsonSerializer.Deserialize<StoreData>(File.ReadAllText(file), Opts) : new StoreData();
        Cat = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "catalogue.json"))).AsObject();
    }

    public void Save()
    {
        File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(D, Opts));
        File.Move(file + ".tmp", file, true);
    }

    // ---- accounts
    public User FindUser(string login) => string.IsNullOrEmpty(login) ? null : D.users.FirstOrDefault(u =>
        Eq(u.name, login) || Eq(u.email, login) || Eq(u.phone, login));
    public User ById(string id) => D.users.FirstOrDefault(u => u.id == id);

    public string NewToken(User u)
    {
        var t = RandomNumberGenerator.GetHexString(32, true);
        D.tokens[t] = u.id;
        return t;
    }

    // The user a token belongs to, or null when it is unknown, ended, or belongs to another id.
    public User Auth(string token, string id)
    {
        if (string.IsNullOrEmpty(token) || !D.tokens.TryGetValue(token, out var uid)) return null;
        return string.IsNullOrEmpty(id) || id == uid ? ById(uid) : null;
    }

    public void EndTokens(string uid, string token = null)
    {
        foreach (var t in D.tokens.Where(kv => kv.Value == uid && (string.IsNullOrEmpty(token) || kv.Key == token)).Select(kv => kv.Key).ToList())
            D.tokens.Remove(t);
    }

    public string NewCode(string email)
    {
        var c = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
        codes[email] = (c, DateTime.UtcNow.AddMinutes(30));
        return c;
    }

    public bool UseCode(string email, string code)
    {
        if (!codes.TryGetValue(email, out var c) || c.code != code || c.until < DateTime.UtcNow) return false;
        codes.Remove(email);
        return true;
    }

    // ---- catalogue
    public IEnumerable<JsonObject> List(string name) => (Cat[name] as JsonArray ?? new JsonArray()).Select(n => n.AsObject());
    public JsonObject Get(string list, string id) => List(list).FirstOrDefault(o => S(o, "id") == id);
    public List<string> Favs(string uid) => D.favs.TryGetValue(uid, out var l) ? l : D.favs[uid] = new List<string>();
    public int FavCount(string pid) => D.favs.Values.Count(l => l.Contains(pid));

    public static string S(JsonObject o, string k) => o?[k] is JsonValue v ? v.ToString() : "";
    public static bool Eq(string a, string b) => !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
}
