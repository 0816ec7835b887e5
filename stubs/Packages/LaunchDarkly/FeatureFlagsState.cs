// Stands in for LaunchDarkly.ServerSdk: the "all flags state" object ({"flag-key": value, ..., "$flagsState": {...},
// "$valid": true}) read with System.Text.Json, and the flag values it holds.
using System.Text.Json;
using System.Text.Json.Serialization;
using LaunchDarkly.Sdk;

namespace LaunchDarkly.Sdk.Server
{
    [JsonConverter(typeof(FeatureFlagsStateJsonConverter))]
    public sealed class FeatureFlagsState
    {
        internal Dictionary<string, LdValue> Values { get; } = new();

        public LdValue GetFlagValueJson(string key) => Values.TryGetValue(key, out var value) ? value : LdValue.Null;
    }

    internal sealed class FeatureFlagsStateJsonConverter : JsonConverter<FeatureFlagsState>
    {
        public override FeatureFlagsState Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            var state = new FeatureFlagsState();
            using var document = JsonDocument.ParseValue(ref reader);
            foreach (var property in document.RootElement.EnumerateObject())
            {
                // "$flagsState", "$valid" and any other "$" entry is metadata, not a flag.
                if (!property.Name.StartsWith('$'))
                    state.Values[property.Name] = new LdValue(property.Value.Clone());
            }
            return state;
        }

        public override void Write(Utf8JsonWriter writer, FeatureFlagsState value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();
            foreach (var (key, flag) in value.Values)
            {
                writer.WritePropertyName(key);
                flag.Json.WriteTo(writer);
            }
            writer.WriteBoolean("$valid", true);
            writer.WriteEndObject();
        }
    }
}

namespace LaunchDarkly.Sdk
{
    public readonly struct LdValue
    {
        internal LdValue(JsonElement json) => Json = json;

        internal JsonElement Json { get; }

        public static LdValue Null => default;

        // Like LaunchDarkly's LdValue: true only for the JSON value true.
        public bool AsBool => Json.ValueKind == JsonValueKind.True;
    }
}
