/*
 * Compares data addresses with the base edge comparisons followed by their DataType.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.DataAddress
{
    public abstract class MonDataAddressComparer<T>
        : MonEdgeComparer<T>
        where T : IMonCommonDataAddress
    {
        protected override void CompareImpl2(IMonComparisionEdgeState<T> state)
        {
            base.CompareImpl2(state);

            state.WithComparision(o => o.DataType);
        }
    }
}
