/*
 * Writes an S7 data address as BitIndex, followed by whatever properties the byte-block base
 * converter writes.
 */
using Briretec.Mos.Core.Json;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.S7.Addresses.Json
{
    public class MonS7DataAddressJsonConverter : MonByteBlockDataAddressJsonConverter
    {
        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A direct cast, so a value of any other type throws InvalidCastException.
            MonS7DataAddress address = (MonS7DataAddress)value;
            writer.WritePropertyName("BitIndex");
            writer.WriteValue(address.BitIndex);
            
            base.WriteJsonCore(writer, value, serializer);
        }
    }
}
