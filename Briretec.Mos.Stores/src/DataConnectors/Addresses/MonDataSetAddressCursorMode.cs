/*
 * Chooses which row or rows a set address selects; First is explicitly zero, making it the
 * default.
 */
namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public enum MonDataSetAddressCursorMode : long
    {
        First = 0,

        Last,

        All,

        ByIndex,

        ByIndexOrLast

    }
}
