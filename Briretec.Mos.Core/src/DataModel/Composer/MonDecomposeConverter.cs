/*
 * Writes a tracking object as a one-property JSON object holding its Base64 stamp. The property
 * name is chosen by the mode fixed at construction: for example, Location mode gives
 * {"$loc":"<stamp>"}. Reading and CanConvert throw NotSupportedException, so this converter is
 * only for writing.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.DataModel.Composer
{
    public class MonDecomposeConverter : JsonConverter
    {
        private readonly MonDecomposeSerializationConverterMode _mode;

        public MonDecomposeConverter(MonDecomposeSerializationConverterMode mode)
        {
            _mode = mode;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The cast throws if the value is not an IMonTrackingObject.
            var trackingObject = (IMonTrackingObject)value;
            writer.WriteStartObject();

            switch (_mode)
            {
                case MonDecomposeSerializationConverterMode.Reference:
                    writer.WritePropertyName("$ref");
                    break;
                case MonDecomposeSerializationConverterMode.Location:
                    writer.WritePropertyName("$loc");
                    break;
                default:
                    // A mode value that is neither Reference nor Location throws after the object
                    // has been opened, leaving the writer partly written.
                    throw new ArgumentOutOfRangeException();
            }

            writer.WriteValue(trackingObject.Stamp.ToBase64());
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }
    }
}
