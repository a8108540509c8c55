/*
 * Converts a Guid to and from a shortened Base64 JSON string. The 16 GUID bytes always encode to
 * 24 Base64 characters ending in "==", which WriteJson strips and ReadJson appends back.
 */
using System;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    public sealed class MonGuidToBase64JsonConverter : JsonConverter
    {
        private const string TAIL = "==";

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var guid = (Guid)value;

            var base64 = Convert.ToBase64String(guid.ToByteArray());

            base64 = base64.Remove(base64.Length - TAIL.Length);

            serializer.Serialize(writer, base64);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var base64 = (string)serializer.Deserialize(reader, typeof(string)) + TAIL;
            // Only a 22-character string restores valid input here. Other lengths give either
            // invalid Base64 or a byte count other than 16, and both throw.
            return new Guid(Convert.FromBase64String(base64));
        }

        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }
    }
}
