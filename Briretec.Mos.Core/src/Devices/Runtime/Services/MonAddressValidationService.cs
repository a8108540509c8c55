/*
 * Abstract device service that checks TAddress addresses; it adds only IsValid to
 * MonDeviceService.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public abstract class MonAddressValidationService<TDevice, TAddress> : MonDeviceService<TDevice>, IMonAddressValidationService<TAddress>
    where TDevice : IMonDevicePrototype
    where TAddress : IMonDataAddressPrototype
    {
        #region Constructors

        protected MonAddressValidationService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns whether the address is valid; error is marked CanBeNull and carries the reason
        /// when there is one.
        /// </summary>
        public abstract bool IsValid(TAddress address, [CanBeNull] out Exception error);

        #endregion
    }
}
