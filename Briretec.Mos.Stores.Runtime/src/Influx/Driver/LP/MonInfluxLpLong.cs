/*
 * Renders a long as a line-protocol integer by serializing it through Json.NET and appending the i
 * suffix; for example -42 becomes -42i, and the conversion never reports failure.
 */
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    public sealed class MonInfluxLpLong : MonInfluxLpValue<long>
    {
        /// <summary>
        /// {value}i eg. -42i
        /// </summary>
        public const string INTEGER_TYPE_FORMAT = "{0}i";

        public MonInfluxLpLong(long sourceValue) : base(sourceValue)
        {
        }

        public override bool TryGetLpString(out string result)
        {
            result = string.Format(INTEGER_TYPE_FORMAT, JsonConvert.SerializeObject(SourceValue));
            return true;
        }
    }
}
