/*
 * Groups a device prototype, its driver bundle and a cancellation token into one argument object,
 * typed by the same constraints used for devices and bundles elsewhere; the setters are private,
 * so the values are fixed at construction.
 */
using System.Threading;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public sealed class MonScanCreationArgs<TDevice, TDriverBundle>
        where TDevice : IMonDevicePrototype 
        where TDriverBundle : IMonDriverBundle<MonScanBufferItem>
    {
        #region Constructors

        public MonScanCreationArgs(TDevice device, TDriverBundle bundle, CancellationToken token)
        {
            Device = device;
            Bundle = bundle;
            Token = token;
        }

        #endregion

        #region Properties

        public TDevice           Device { get; private set; }
        public TDriverBundle     Bundle { get; private set; }
        public CancellationToken Token  { get; private set; }

        #endregion
    }
}
