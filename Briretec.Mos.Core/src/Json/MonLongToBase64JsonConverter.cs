using System;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    /// <summary>
    /// Encodes a ulong as Base64 of its 8 bytes in machine byte order. Eight bytes always give 12
    /// characters ending in a single '=', and that padding is dropped. For example, 0 becomes
    /// "AAAAAAAAAAA".
    /// </summary>
    public sealed class MonLongToBase64JsonConverter : JsonConverter
    {
        #region Вспомогательные переменные

        private const string TAIL = "=";
        #endregion

        #region Implementation of JsonConverter

        /// <summary>
        /// Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="T:Newtonsoft.Json.JsonWriter" /> to write to.</param><param name="value">The value.</param><param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The value must be a boxed ulong, because a boxed long fails the unbox cast.
            var base64String = Convert
                .ToBase64String(BitConverter.GetBytes((ulong)value));
            // Removes the padding character, which is restored on read.
            base64String = base64String.Remove(base64String.Length - TAIL.Length);
            serializer.Serialize(writer, base64String);
        }

        /// <summary>
        /// Reads the JSON representation of the object.
        /// </summary>
        /// <param name="reader">The <see cref="T:Newtonsoft.Json.JsonReader" /> to read from.</param>
        /// <param name="objectType">Type of the object.</param>
        /// <param name="existingValue">The existing value of object being read.</param>
        /// <param name="serializer">The calling serializer.</param>
        /// <returns>
        /// The object value.
        /// </returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Adds back the removed '=' to rebuild the 12-character string. The bytes are read in
            // machine byte order, and the result is a ulong.
            var base64String = (string)serializer.Deserialize(reader, typeof(string)) + TAIL;
            return BitConverter.ToUInt64(Convert.FromBase64String(base64String), 0);
        }

        /// <summary>
        /// Determines whether this instance can convert the specified object type.
        /// </summary>
        /// <param name="objectType">Type of the object.</param>
        /// <returns>
        /// <c>true</c> if this instance can convert the specified object type; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
