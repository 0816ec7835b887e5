// The data of the stand-in back ends: every Data/*.json file, read into memory at start and named by its file name
// ("Data/contacts.json" is store["contacts"]). Writes change the memory only. Query() filters, sorts and pages an array
// by the request's query string.
using System.Text.Json.Nodes;

namespace SolsaTec.StandIn;

public class Store
{
    private readonly Dictionary<string, JsonNode> _data = new(StringComparer.OrdinalIgnoreCase);

    public Store(string folder)
    {
        if (Directory.Exists(folder))
            foreach (var file in Directory.GetFiles(folder, "*.json"))
                _data[Path.GetFileNameWithoutExtension(file)] = JsonNode.Parse(File.ReadAllText(file));
    }

    /// <summary>Take it while changing the data.</summary>
    public object Lock { get; } = new();

    public JsonNode this[string name]
    {
        get { lock (Lock) return _data.GetValueOrDefault(name); }
        set { lock (Lock) _data[name] = value; }
    }

    /// <summary>The array of that name, made empty when there is none yet.</summary>
    public JsonArray Array(string name)
    {
        lock (Lock)
            return _data.TryGetValue(name, out var node) && node is JsonArray array ? array : (JsonArray)(_data[name] = new JsonArray());
    }

    public static string Text(JsonNode node, string property) =>
        node is JsonObject o && o.FirstOrDefault(p => p.Key.Equals(property, StringComparison.OrdinalIgnoreCase)).Value is { } v
            ? (v is JsonValue ? v.ToString() : v.ToJsonString()) : null;

    private static readonly string[] Paging = ["sort", "orderBy", "desc", "skip", "take", "offset", "limit", "page", "pageSize", "search"];

    /// <summary>
    /// Items whose properties equal the query's other parameters (case-insensitive; "search" looks in every property),
    /// sorted by sort/orderBy (a leading "-" or desc=true turns it round), then paged by skip/take, offset/limit or
    /// page/pageSize. Total is the count before paging.
    /// </summary>
    public static (List<JsonNode> Items, int Total) Query(IEnumerable<JsonNode> items, IQueryCollection query)
    {
        var list = items.Where(item => query.Where(q => !Paging.Contains(q.Key, StringComparer.OrdinalIgnoreCase))
                .All(q => Text(item, q.Key) is not { } value || string.Equals(value, q.Value, StringComparison.OrdinalIgnoreCase)))
            .Where(item => string.IsNullOrEmpty(query["search"])
                || item.ToJsonString().Contains(query["search"].ToString(), StringComparison.OrdinalIgnoreCase)).ToList();
        var sort = query["sort"].FirstOrDefault() ?? query["orderBy"].FirstOrDefault();
        if (!string.IsNullOrEmpty(sort))
        {
            var desc = sort.StartsWith('-') || query["desc"] == "true";
            var key = sort.TrimStart('-', '+');
            list.Sort((a, b) => Compare(a, b, key) * (desc ? -1 : 1));
        }
        var total = list.Count;
        int Int(string name, int fallback) => int.TryParse(query[name], out var n) ? n : fallback;
        var size = Int("take", Int("limit", Int("pageSize", total)));
        var skip = Int("skip", Int("offset", (Int("page", 1) - 1) * size));
        return (list.Skip(Math.Max(skip, 0)).Take(Math.Max(size, 0)).ToList(), total);
    }

    private static int Compare(JsonNode a, JsonNode b, string key)
    {
        string x = Text(a, key), y = Text(b, key);
        return decimal.TryParse(x, out var m) && decimal.TryParse(y, out var n) ? m.CompareTo(n)
            : DateTime.TryParse(x, out var d) && DateTime.TryParse(y, out var e) ? d.CompareTo(e)
            : string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
    }
}
