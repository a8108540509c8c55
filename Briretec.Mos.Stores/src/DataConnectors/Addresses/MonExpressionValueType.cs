/*
 * Value types an expression operand can take; Long is first, making it the default.
 */
namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public enum MonExpressionValueType
    {
        Long,
        String,
        Boolean,
        Int
    }
}
