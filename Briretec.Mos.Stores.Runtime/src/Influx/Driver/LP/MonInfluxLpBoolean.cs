/*
 * Renders a boolean as the single-letter line-protocol literal t or f; the conversion cannot fail,
 * so TryGetLpString always returns true.
 */
namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    public sealed class MonInfluxLpBoolean : MonInfluxLpValue<bool>
    {
        public const string TRUE_LITERAL = "t";

        public const string FALSE_LITERAL = "f";

        public MonInfluxLpBoolean(bool sourceValue) : base(sourceValue)
        {
        }

        public override bool TryGetLpString(out string result)
        {
            result = SourceValue ? TRUE_LITERAL : FALSE_LITERAL;
            return true;
        }
    }
}
