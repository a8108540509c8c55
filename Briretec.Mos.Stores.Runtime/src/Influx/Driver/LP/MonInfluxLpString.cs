/*
 * Renders a string as a double-quoted line-protocol field value after escaping its contents; a
 * null source reports failure, so the caller writes the line without a value field.
 */
namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    public sealed class MonInfluxLpString : MonInfluxLpValue<string>
    {
        public const string FORMAT = "\"{0}\"";

        public MonInfluxLpString(string sourceValue) : base(sourceValue)
        {
        }

        public override bool TryGetLpString(out string result)
        {
            if (SourceValue == null)
            {
                result = null;
                return false;
            }

            var escaped = MonInfluxUtils.EscapeChars(SourceValue, false, false, true, false, false, true);

            result = string.Format(FORMAT, escaped);
            return true;
        }
    }
}
