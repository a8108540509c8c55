using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// Содержит информацию об адресе: какому количеству тегов он связан и об адресе
    /// </summary>
    public sealed class MonBlockAddressInfo
    {
        /// <summary>
        /// Создать информацию об адресе
        /// </summary>
        /// <param name="numberOfAddresses">Количество тегов</param>
        /// <param name="addressInfo">Информация об адресе</param>
        public MonBlockAddressInfo(int numberOfAddresses, MonDispatcherAddressInfo addressInfo)
        {
            // The count is changed in place by AddAddress and RemoveAddress on the block.
            NumberOfAddresses = numberOfAddresses;
            AddressInfo = addressInfo ?? throw new ArgumentNullException("addressInfo");
        }

        /// <summary>
        /// Get or set a number of uses for this address
        /// </summary>
        public int NumberOfAddresses { get; set; }

        /// <summary>
        /// Address information
        /// </summary>
        public MonDispatcherAddressInfo AddressInfo { get; private set; }
    }
}
