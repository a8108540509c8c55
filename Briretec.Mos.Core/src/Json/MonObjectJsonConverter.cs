/*
 * Writes a tracked object as a JSON object. It holds an optional $id, the $type name, any fields
 * subclasses add through WriteJsonCore, and then Gen, Stamp and ID. Reading hands off to the
 * serializer, and CanConvert always throws NotSupportedException.
 */
using System;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;




namespace Briretec.Mos.Core.Json
{
    public class MonObjectJsonConverter : JsonConverter
    {
        #region Variables

        /// <summary>
        /// Type and assembly names bound from the first object this instance writes. Once both are
        /// set, they are reused for every later object this instance writes, whatever that object's
        /// own type.
        /// </summary>
        private string _assembly;
        private string _type;

        #endregion
        #region Protected Methods

        protected virtual void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {

        }

        #endregion

        #region Overrides


        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var actual = ((IMonTrackingObjectInternal)value);

            writer.WriteStartObject();

            // Comparing with != false means $id is written both when IsReference is true and when
            // it is unset (null).
            if (serializer.ContractResolver.ResolveContract(value.GetType()).IsReference != false)
            {
                var refer = serializer.ReferenceResolver.GetReference(serializer, value);
                writer.WritePropertyName("$id"); writer.WriteValue(refer);
            }

            if (_assembly == null || _type == null)
            {
                serializer.SerializationBinder.BindToName(value.GetType(), out _assembly, out _type);
            }
            writer.WritePropertyName("$type"); writer.WriteValue($"{_type}, {_assembly}");

            WriteJsonCore(writer, value, serializer);

            writer.WritePropertyName("Gen"); writer.WriteValue(actual.Generation);

            // Stamp must not be null here, or reading Thumbprint throws.
            writer.WritePropertyName("Stamp"); writer.WriteValue(actual.Stamp.Thumbprint);

            writer.WritePropertyName("ID"); writer.WriteValue(MonIdJsonConverter.GetIdAsStringHelper(actual.GetId()));

            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
           return serializer.Deserialize(reader);
        }

        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
