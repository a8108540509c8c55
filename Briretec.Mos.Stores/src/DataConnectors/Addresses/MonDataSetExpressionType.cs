/*
 * Separates a column-set expression from a filter expression, stored as a long.
 */
namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public enum MonDataSetExpressionType : long
    {
        ColumnSet,

        Filter
    }
}
