namespace Briretec.Mos.Core.Json
{
    using Briretec.Mos.Core.ObjectModel;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// A custom converter for converting the stamp to string.
    /// </summary>
    public sealed class MonStampJsonConverter : JsonConverter
    {
        /// <summary>
        /// Writes the JSON.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The Json serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The stamp is written as a single JSON string holding its base64 form, not as an
            // object with properties. ReadJson expects exactly that shape.
            var stamp = (MonObjectStamp)value;
            serializer.Serialize(writer, stamp.ToBase64());
        }

        /// <summary>
        /// Reads the JSON.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="objectType">The object type.</param>
        /// <param name="existingValue">The existing value.</param>
        /// <param name="serializer">The Json serializer.</param>
        /// <returns>
        /// The reading value.
        /// </returns>
        public override object ReadJson(
            JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Reading must mirror WriteJson. The token is read as a string and passed to
            // FromBase64, so any other JSON shape fails here.
            var stamp = serializer.Deserialize<string>(reader);

            return MonObjectStamp.FromBase64(stamp);
        }

        /// <summary>
        /// Can converter converts the particular type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can convert] the specified object type; otherwise, <c>false</c>.
        /// </returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public override bool CanConvert(Type objectType) { throw new NotSupportedException(); }
    }
}
