/*
 * Decides how obtainers compare when the address space is grouped. The base comparison runs first,
 * then data-block obtainers are also compared by their DbNumber. The shared Instance is the
 * comparer that MonS7ObtainService returns.
 */
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Common.Utils;
using Briretec.Mos.Devices.Runtime.S7.Dispatchers;

namespace Briretec.Mos.Devices.Runtime.S7.Services {
	public class MonS7AddressSpaceComparer : MonAddressSpaceComparer<IMonBaseObtainer> {
		
		#region instance
		
		public static readonly MonS7AddressSpaceComparer Instance = new MonS7AddressSpaceComparer();

		#endregion
		protected override void CompareImpl(IMonComparisionEdgeState<IMonBaseObtainer> state) {
			base.CompareImpl(state);
			state.WithIsComparision<MonS7DataBlocksObtainer, int>(
				x => x.DbNumber
			);
		}
	}
}
