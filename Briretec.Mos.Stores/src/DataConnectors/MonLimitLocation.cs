/*
 * Where a limit clause goes, as read from IMonExpressionDisplayOptions.LimitLocation; None is
 * zero.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    public enum MonLimitLocation : long
    {
        None = 0,

        AfterSelect,

        AfterOrderBy
    }
}
