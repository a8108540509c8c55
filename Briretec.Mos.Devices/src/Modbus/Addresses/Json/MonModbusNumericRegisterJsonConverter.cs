/*
 * Writes a Modbus numeric register address as JSON: its IsMsb and BitIndex values first, then the
 * fields the byte-block address converter writes.
 */
using Briretec.Mos.Core.Json;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.Modbus.Addresses.Json
{
    public class MonModbusNumericRegisterJsonConverter : MonByteBlockDataAddressJsonConverter
    {
        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The cast throws if the value is not a MonModbusNumericRegister.
            MonModbusNumericRegister u = (MonModbusNumericRegister)value;

            writer.WritePropertyName(nameof(MonModbusNumericRegister.IsMsb));
            writer.WriteValue(u.IsMsb);

            writer.WritePropertyName(nameof(MonModbusNumericRegister.BitIndex));
            writer.WriteValue(u.BitIndex);

            // The base fields are written after IsMsb and BitIndex.
            base.WriteJsonCore(writer, value, serializer);
        }
    }
}
