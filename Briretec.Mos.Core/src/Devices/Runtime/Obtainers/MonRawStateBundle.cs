using System;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime.Obtainers
{
    /// <summary>
    /// адрес и его готовые состояния
    /// </summary>
    public class MonRawStateBundle
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public MonRawStateBundle(IMonDataAddressPrototype address, MonRawValueState rawState)
        {
            // Both parts are required; a bundle never holds a null address or state.
            Address = address ?? throw new ArgumentNullException(nameof(address));
            // A null state is rejected here so consumers can read RawState without checks.
            RawState = rawState ?? throw new ArgumentNullException(nameof(rawState));
        }

        /// <summary>
        /// адрес
        /// </summary>
        public IMonDataAddressPrototype Address { get; }

        /// <summary>
        /// сырое состояние адреса
        /// </summary>
        public MonRawValueState RawState { get; }
    }
}
