using System;
using Briretec.Mos.Core.DataTypes;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    /// <summary>
    /// Writes a data type as its name, for example "DINT" or "FLOAT[]", and reads it back through
    /// MonDataType.DataTypes, which ignores case; null stays null.
    /// </summary>
    public sealed class MonDataTypeJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteValue(((MonDataType)value).Name);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var name = (string)serializer.Deserialize(reader, typeof(string));

            if (name == null || !MonDataType.DataTypes.TryGetValue(name, out var dataType))
            {
                throw new JsonSerializationException($"Unknown data type '{name}' at {reader.Path}");
            }

            return dataType;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(MonDataType).IsAssignableFrom(objectType);
        }
    }
}
