/*
 * A two-valued transaction outcome: success (0) or failure (1).
 */
namespace Briretec.Mos.Core.Transactions
{
    public enum MonTransactionResultType
    {
        Success,

        Failed
    }
}
