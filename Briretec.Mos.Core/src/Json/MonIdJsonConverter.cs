/*
 * Serializes the MonIdBase id kinds as a bare JSON string and reads them back. Writing dispatches
 * on the runtime type of the id through GetIdAsStringHelper. Reading can't tell the kinds apart
 * from the text alone, so it relies on the declared target type passed in as objectType and builds
 * that kind from the string.
 */
using System;
using System.Globalization;
using System.Numerics;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    public sealed class MonIdJsonConverter : JsonConverter
    {
        /// <summary>
        /// Maps each id kind to its text form. An id subclass with no case here throws
        /// ArgumentOutOfRangeException, both when called directly and from WriteJson.
        /// </summary>
        public static string GetIdAsStringHelper(MonIdBase id)
        {
            switch (id)
            {
                case MonTextId mtid:
                    return mtid.Text;
                case MonThumbprintId mhid:
                    return mhid.Thumbprint;
                case MonUidId muid:
                    return muid.ToBase64();
                // The single and stamp kinds write a fixed "1" and an empty string. ReadJson
                // ignores that text and returns the shared MonSingleId.Id and MonStampId.Fiction
                // instances.
                case MonSingleId _:
                    return "1";
                case MonNumericId mnid:
                    // Written with the invariant culture, so 1234 becomes "1234" with no group
                    // separators.
                    return mnid.Number.ToString(CultureInfo.InvariantCulture);
                case MonStampId _:
                    return string.Empty;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var idStr = GetIdAsStringHelper((MonIdBase)value);
            serializer.Serialize(writer, idStr);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var s = (string)serializer.Deserialize(reader, typeof(string));

            if (objectType == typeof(MonTextId))
            {
                return new MonTextId(s);
            }

            if (objectType == typeof(MonThumbprintId))
            {
                return new MonThumbprintId(s);
            }

            if (objectType == typeof(MonUidId))
            {
                return new MonUidId(s);
            }

            if (objectType == typeof(MonSingleId))
            {
                return MonSingleId.Id;
            }

            if (objectType == typeof(MonNumericId))
            {
                // Convert.ToUInt32 throws on non-numeric text or on values above uint.MaxValue,
                // such as "4294967296".
                return new MonNumericId(Convert.ToUInt32(s));
            }

            if (objectType == typeof(MonStampId))
            {
                return MonStampId.Fiction;
            }

            // Reached when objectType is none of the six id types listed above. Each check
            // compares types exactly, so a base or derived type also lands here.
            throw new NotSupportedException(Resources.Error_MonIdJsonConverter_BadPrefix);
        }

        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }
    }
}
