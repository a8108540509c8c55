using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    public sealed class MonInfluxLpDouble : MonInfluxLpValue<double>
    {
        public MonInfluxLpDouble(double sourceValue) : base(sourceValue)
        {
        }

        public override bool TryGetLpString(out string result)
        {
            // NaN and infinities have no line-protocol form, so the caller leaves the value field
            // out.
            if (double.IsNaN(SourceValue) || double.IsInfinity(SourceValue))
            {
                result = null;
                return false;
            }

            result = JsonConvert.SerializeObject(SourceValue);
            return true;
        }
    }
}
