/*
 * Writes an SNMP data address as its Oid property, followed by the general data-address
 * converter's properties.
 */
using Briretec.Mos.Core.Json;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.Snmp.Addresses.Json
{
    public class MonSnmpRequestDataAddressJsonConverter : MonDataAddressJsonConverter
    {
        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
            IMonCommonSnmpDataAddress address = (IMonCommonSnmpDataAddress)value;

            writer.WritePropertyName("Oid");
            // Goes through the serializer rather than WriteValue, so Oid is written with any
            // converter configured for its type.
            serializer.Serialize(writer, address.Oid);

            base.WriteJsonCore(writer, value, serializer);
        }
    }
}
