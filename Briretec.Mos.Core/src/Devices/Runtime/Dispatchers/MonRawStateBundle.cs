/*
 * Pairs a data address with its raw value state, as the block read returns one per address; a null
 * for either part throws ArgumentNullException.
 */
using Briretec.Mos.Core.DataAddress;
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    public class MonRawStateBundle
    {
        public MonRawStateBundle(IMonDataAddressPrototype address, MonRawValueState rawState)
        {
            Address = address ?? throw new ArgumentNullException(nameof(address));
            RawState = rawState ?? throw new ArgumentNullException(nameof(rawState));
        }

        /// <summary>
        /// Адрес
        /// </summary>
        public IMonDataAddressPrototype Address { get; private set; }

        /// <summary>
        /// Сырое состояние
        /// </summary>
        public MonRawValueState RawState { get; private set; }
    }
}
