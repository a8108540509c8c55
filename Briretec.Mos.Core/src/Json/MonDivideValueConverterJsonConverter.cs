/*
 * Writes a divide value converter to JSON as its divider under D, inside the object that
 * MonObjectJsonConverter writes.
 */
using Briretec.Mos.Core.Converters.Divider;
using Briretec.Mos.Core.Converters.Scaling;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    public class MonDivideValueConverterJsonConverter : MonValueConverterJsonConverter
    {

        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var actual = ((MonDivideValueConverter)value);

            writer.WritePropertyName("D"); writer.WriteValue(actual.Divider);
        }
    }
}
