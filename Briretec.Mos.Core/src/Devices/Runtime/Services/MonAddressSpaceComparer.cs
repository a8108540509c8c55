/*
 * Gives obtainer comparers an edge comparison that registers each obtainer's UpdateRate with the
 * comparison state as the value to compare.
 */
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Utils;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public abstract class MonAddressSpaceComparer<T> : MonEdgeComparer<T> where T : IMonBaseObtainer
    {
        protected override void CompareImpl(IMonComparisionEdgeState<T> state)
        {
            state.WithComparision(x => x.UpdateRate);
        }
    }
}
