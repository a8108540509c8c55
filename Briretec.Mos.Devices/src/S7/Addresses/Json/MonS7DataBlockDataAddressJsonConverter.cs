/*
 * Writes an S7 data-block address as DbNumber, then BitIndex, then the byte-block base converter's
 * properties on the same writer.
 */
using Briretec.Mos.Core.Json;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.S7.Addresses.Json
{
    public class MonS7DataBlockDataAddressJsonConverter : MonByteBlockDataAddressJsonConverter
    {
        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
            MonS7DataBlockAddress address = (MonS7DataBlockAddress)value;

            writer.WritePropertyName("DbNumber");
            writer.WriteValue(address.DbNumber);

            writer.WritePropertyName("BitIndex");
            writer.WriteValue(address.BitIndex);

            // Called last, so both S7-specific properties come before the base ones in the output.
            base.WriteJsonCore(writer, value, serializer);
        }
    }
}
