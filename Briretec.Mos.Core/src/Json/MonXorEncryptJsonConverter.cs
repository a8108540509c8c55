/*
 * Json.NET converter that runs a value's string form through CryptoUtils.XorEncryptDecrypt with
 * XOR_KEY when writing. When reading, it runs the read string through the same call, so reading
 * relies on that call undoing the write.
 */
using Briretec.Common.Utils;
using Newtonsoft.Json;
using System;

namespace Briretec.Mos.Core.Json
{
	public class MonXorEncryptJsonConverter : JsonConverter
	{
		public const string XOR_KEY = "XOR_KEY_PLACEHOLDER";

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			string result = null;

			// A null value is written as JSON null, and a null read comes back as null without the
			// XOR call.
			if (value != null)
				result = CryptoUtils.XorEncryptDecrypt(value.ToString(), XOR_KEY);

			serializer.Serialize(writer, result);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var readValue = serializer.Deserialize(reader, objectType);
			if (readValue == null)
				return null;

			return CryptoUtils.XorEncryptDecrypt(readValue.ToString(), XOR_KEY);
		}

		/// <summary>
		/// Throws, so Json.NET can use this converter only where CanConvert is not called, such as
		/// through a JsonConverter attribute on a member.
		/// </summary>
		public override bool CanConvert(Type objectType) { throw new NotSupportedException(); }
	}
}
