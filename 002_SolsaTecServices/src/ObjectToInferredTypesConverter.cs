/*
 * Lets System.Text.Json fill object-typed values with plain .NET values instead of JsonElement, by
 * checking each token's type as it reads. Writing is not supported.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SolsaTec.Services
{
    // C# object doesn't deserialize well from a generic json object
    // https://docs.microsoft.com/en-us/dotnet/standard/serialization/system-text-json-deserialization#deserialize-inferred-types-to-object-properties
    // https://github.com/dotnet/runtime/issues/45575
    // https://docs.microsoft.com/en-us/dotnet/standard/serialization/system-text-json-converters-how-to?pivots=dotnet-5-0
    public class ObjectToInferredTypesConverter : JsonConverter<object>
    {
        /// <summary>
        /// The arms are tried in order. A whole number that fits in a long becomes a long (42
        /// becomes 42L), while 4.5 or 1e30 fails TryGetInt64 and becomes a double. A string that
        /// DateTime.TryParse accepts under the current culture becomes a DateTime, and any other
        /// string stays a string. Objects and arrays are parsed into a JsonElement and cloned, so
        /// the value stays valid after the reader's buffer is gone.
        /// </summary>
        public override object Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options) => reader.TokenType switch
            {
                JsonTokenType.True => true,
                JsonTokenType.False => false,
                JsonTokenType.Number when reader.TryGetInt64(out long l) => l,
                JsonTokenType.Number => reader.GetDouble(),
                JsonTokenType.String when DateTime.TryParse(reader.GetString(), out DateTime datetime) => datetime,
                JsonTokenType.String => reader.GetString(),
                _ => JsonDocument.ParseValue(ref reader).RootElement.Clone()
            };

        /// <summary>
        /// Write always throws, so these options work only for deserializing. Serializing an
        /// object-typed value with them fails.
        /// </summary>
        public override void Write(
            Utf8JsonWriter writer,
            object objectToWrite,
            JsonSerializerOptions options) =>
            throw new InvalidOperationException("Should not get here.");
    }

}
