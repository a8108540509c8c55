using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Services
{
    /// <summary>
    /// CS101 unsolicited message service
    /// </summary>
    /// <typeparam name="TDevice">The type of the device.</typeparam>
    public class MonIec60870UnsolicitedMessageService<TDevice> : MonAsyncOperationService<TDevice> where TDevice : IMonIEC60870DevicePrototype
    {
        /// <summary>
        /// This service adds no behaviour of its own. It only fixes the device type for the base
        /// async operation service.
        /// </summary>
        public MonIec60870UnsolicitedMessageService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }
    }
}
