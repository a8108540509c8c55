/*
 * Writes a logical-not value converter with no fields of its own, leaving only the object that
 * MonObjectJsonConverter writes.
 */
using Briretec.Mos.Core.Converters.Scaling;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    public class MonLogicalNotValueConverterJsonConverter : MonValueConverterJsonConverter
    {

        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
        }
    }
}
