/*
 * Orders set-style connector addresses by three fields: field name, cursor mode, and row index.
 * Row index is only considered for cursor modes that point at a specific row.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public abstract class MonAbstractSetAddressComparer<T> : MonAbstractConnectorAddressComparer<T>
        where T : IMonCommonAbstractSetAddress
    {
        protected override void CompareImpl(IMonComparisionEdgeState<T> edge)
        {
            base.CompareImpl(edge);
            // The criteria are chained in order: field name (ordinal), then the cursor mode's
            // integer value, then RowIndex.
            edge
                .WithComparision((f, s) => string.CompareOrdinal(f.FieldName, s.FieldName))
                .WithComparision(o => (int)o.CursorMode)
                .WithComparision(o => o.RowIndex,
                    o =>
                    {
                        // Returns true for modes that select rows without an index (First, Last,
                        // All) and false for index-based modes. Any other enum value throws, so
                        // adding a cursor mode requires extending this switch.
                        switch (o.CursorMode)
                        {
                            case MonDataSetAddressCursorMode.First:
                            case MonDataSetAddressCursorMode.Last:
                            case MonDataSetAddressCursorMode.All:
                                return true;
                            case MonDataSetAddressCursorMode.ByIndex:
                            case MonDataSetAddressCursorMode.ByIndexOrLast:
                                return false;

                            default:
                                throw new System.ArgumentOutOfRangeException();
                        }
                    });
        }
    }
}
