/*
 * Adds a data address's data type name, under DT, to the JSON object that MonObjectJsonConverter
 * writes. Subclasses put their own fields in before calling it.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Core.Json
{
    public class MonDataAddressJsonConverter : MonObjectJsonConverter
    {

        protected override void WriteJsonCore(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var actual = ((IMonDataAddressBase) value);

            // Clears IsReference on the contract resolved for this runtime type.
            // MonObjectJsonConverter.WriteJson reads that flag to decide whether to write $id.
            serializer.ContractResolver.ResolveContract(value.GetType()).IsReference = false;
            writer.WritePropertyName("DT"); writer.WriteValue(actual.DataType.Name);

            base.WriteJsonCore(writer, value, serializer);
        }
    }
}
