/*
 * Writes a linear scale value converter to JSON as the ends of its two ranges: RH and RL for the
 * raw high and low, SH and SL for the scaled high and low.
 */
using Briretec.Mos.Core.Converters.Scaling;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    public class MonLinearScaleValueConverterJsonConverter : MonValueConverterJsonConverter
    {

        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var actual = ((MonLinearScaleValueConverter)value);

          
            writer.WritePropertyName("RH"); writer.WriteValue(actual.RawHight);
            writer.WritePropertyName("RL"); writer.WriteValue(actual.RawLow);
            writer.WritePropertyName("SH"); writer.WriteValue(actual.ScaledHight);
            writer.WritePropertyName("SL"); writer.WriteValue(actual.ScaledLow);
        }
    }
}
