/*
 * Writes a MonTag's fields as JSON properties in the fixed order VC, DA, Dev, UR, AR and Comment,
 * and writes an explicit null for a missing value converter, data address, device or comment. The
 * value converter and data address are serialized only after their resolved contracts are marked
 * as non-reference. The device is serialized with whatever contract it already has.
 */
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    public class MonTagJsonSerializationConverter : MonObjectJsonConverter
    {
        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var typedValue = (MonTag)value;

            writer.WritePropertyName("VC");
            if (typedValue.ValueConverter == null)
            {
                writer.WriteNull();
            }
            else
            {
                var valueConverterContract = serializer.ContractResolver.ResolveContract(typedValue.ValueConverter.GetType());
                // With IsReference cleared, the converter is written in full rather than as an
                // id/ref reference. The flag stays set on that contract object, so later
                // serializations that use the same contract see it too.
                valueConverterContract.IsReference = false;
                serializer.Serialize(writer, typedValue.ValueConverter);
            }

            writer.WritePropertyName("DA");
            if (typedValue.DataAddress == null)
            {
                writer.WriteNull();
            }
            else
            {
                var dataAddressContract = serializer.ContractResolver.ResolveContract(typedValue.DataAddress.GetType());
                dataAddressContract.IsReference = false;
                serializer.Serialize(writer, typedValue.DataAddress);
            }

            writer.WritePropertyName("Dev");
            if (typedValue.Device == null)
            {
                writer.WriteNull();
            }
            else
            {
                serializer.Serialize(writer, typedValue.Device);
            }

            writer.WritePropertyName("UR");
            writer.WriteValue(typedValue.UpdateRate);

            writer.WritePropertyName("AR");
            // The cast to object picks the WriteValue(object) overload instead of any typed
            // overload for AccessRights' declared type.
            writer.WriteValue((object)typedValue.AccessRights);

            writer.WritePropertyName("Comment");
            if (typedValue.Comment == null)
            {
                writer.WriteNull();
            }
            else
            {
                writer.WriteValue(typedValue.Comment);
            }
        }

    }
}
