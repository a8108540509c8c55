/*
 * Exposes one shared comparer instance specialized for IMonBaseObtainer, with behavior inherited
 * from the generic MonAddressSpaceComparer base.
 */
using System.Collections.Concurrent;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public class MonDefaultAddressSpaceComparer
        : MonAddressSpaceComparer<IMonBaseObtainer>
    {
        public static readonly MonDefaultAddressSpaceComparer Instance = new MonDefaultAddressSpaceComparer();

        /// <summary>
        /// Being private, the constructor makes Instance the only way for outside code to obtain
        /// this comparer.
        /// </summary>
        private MonDefaultAddressSpaceComparer()
        {
        }
    }
}
