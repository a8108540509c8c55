/*
 * Logical and comparison operators, each with a matching display string in
 * IMonExpressionDisplayOptions.
 */
namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public enum MonExpressionOperator : long
    {
        And,
        Or,
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Lesser,
        LesserOrEqual
    }
}
