/*
 * Turns JSON values read as object into plain .NET values instead of JsonElement: true and false
 * become bool, numbers become long or double, strings become DateTime when they parse as one and
 * string otherwise, and anything else stays a cloned JsonElement. Writing through this converter
 * throws InvalidOperationException.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SolsaTec.Client.Services
{
    public class ObjectToInferredTypesConverter : JsonConverter<object>
    {
        public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.True)
            {
                return true;
            }

            if (reader.TokenType == JsonTokenType.False)
            {
                return false;
            }

            if (reader.TokenType == JsonTokenType.Number)
            {
                // Integers that fit in 64 bits stay exact as long, so 42 returns 42L while 1.5
                // falls through to double.
                if (reader.TryGetInt64(out long l))
                {
                    return l;
                }

                return reader.GetDouble();
            }

            if (reader.TokenType == JsonTokenType.String)
            {
                var text = reader.GetString();
                // DateTime.TryParse uses the current culture, so any string it accepts comes back
                // as DateTime rather than text.
                if (DateTime.TryParse(text, out DateTime datetime))
                {
                    return datetime;
                }

                return text;
            }

            using (JsonDocument document = JsonDocument.ParseValue(ref reader))
            {
                // Clone is needed because the JsonDocument is disposed when the using block ends.
                return document.RootElement.Clone();
            }
        }

        public override void Write(
            Utf8JsonWriter writer, object objectToWrite, JsonSerializerOptions options) =>
            throw new InvalidOperationException("Should not get here.");
    }
}
