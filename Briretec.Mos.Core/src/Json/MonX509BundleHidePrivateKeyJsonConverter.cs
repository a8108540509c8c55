/*
 * Json.NET converter that writes a bundle as the one MonX509Bundle.CreatePublic builds from the
 * bundle's Certificate alone; any other value is serialized unchanged. ReadJson and CanConvert
 * throw NotSupportedException, so the converter works only where Json.NET applies it without
 * calling CanConvert, and it never reads.
 */
using Briretec.Mos.Core.Security;
using Newtonsoft.Json;
using System;

namespace Briretec.Mos.Core.Json
{
	public sealed class MonX509BundleHidePrivateKeyJsonConverter : JsonConverter
	{
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			object obj = value;

			if (value is MonX509Bundle bundle)
				obj = MonX509Bundle.CreatePublic(bundle.Certificate);

			serializer.Serialize(writer, obj);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) { throw new NotSupportedException(); }

		public override bool CanConvert(Type objectType) { throw new NotSupportedException(); }
	}
}
