// The data of the stand-in back ends: every Data/*.json file, read into memory at start and named by its file name
// ("Data/contacts.json" is store["contacts"]). Writes change the memory only.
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
}
