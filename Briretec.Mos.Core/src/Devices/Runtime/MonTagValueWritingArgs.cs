using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// Represents value composite structure of device with additish
    /// value of address information representing writing
    /// operation for a tag.
    /// </summary>
    /// <typeparam name="TDriverBundle">
    /// Type of driver bundle.
    /// </typeparam>
    /// <typeparam name="TDevice">
    /// Type of device.
    /// </typeparam>
    /// <typeparam name="TAddress">
    /// Type of data address.
    /// </typeparam>
    public sealed class MonTagValueWritingArgs<TDriverBundle, TDevice, TAddress> :
        MonControlOperationArgs<TDriverBundle, TDevice>
        where TDriverBundle : IMonDriverBundle<MonScanBufferItem>
        where TDevice : IMonDevicePrototype
        where TAddress : IMonDataAddressPrototype
    {
        /// <summary>
        /// Initializes the base instance with specified
        /// parameters.
        /// </summary>
        /// <param name="bundle"> 
        /// Instance of <see cref="IMonDriverBundle{MonScanBufferItem}"/> which is used as
        /// a driver bundle fed to the used driver. 
        /// </param>
        /// <param name="device">
        /// Instance of device.
        /// </param>
        /// <param name="value">
        /// Instance of value.
        /// </param>
        /// <param name="dataAddress">
        /// Instance of data address.
        /// </param>
        public MonTagValueWritingArgs(System.Threading.CancellationToken cancellationToken, TDriverBundle bundle, TDevice device, object value, TAddress dataAddress, uint updateRate, IMonRuntimePrimaryDevice channel)
            : base(cancellationToken, bundle, device, value, channel)
        {
            // The address is not null-checked here, unlike the channel in the base constructor.
            DataAddress = dataAddress;
            UpdateRate = updateRate;
        }

        /// <summary>
        /// Gets the instance of data address.
        /// </summary>
        public TAddress DataAddress { get; }

        /// <summary>
        /// Rate of the tag being written, kept alongside the address for the operation.
        /// </summary>
        public uint UpdateRate { get;  }
    }

    public class MonTagValueWritingCompleteArgs : MonControlOperationCompleteArgs
    {
        /// <summary>
        /// A null address throws ArgumentNullException, so every completion report names the
        /// address it refers to.
        /// </summary>
        public MonTagValueWritingCompleteArgs(IMonRuntimeDeviceBase device, MonRuntimeValueStatus operationStatus, object value, System.DateTime operationTimeUtc, [NotNull] IMonDataAddressPrototype address, System.Exception error = null)
            : base(device, operationStatus, value, operationTimeUtc, error)
        {
            Address = address ?? throw new System.ArgumentNullException(nameof(address));
        }

        /// <summary>
        /// Gets data address of operation.
        /// </summary>
        public IMonDataAddressPrototype Address { get; }
    }

    public class MonTagValueWritingQueueItem : MonControlQueueItem<MonTagValueWritingCompleteArgs>
    {
        /// <summary>
        /// The address is mandatory because both the completion args and the error message are
        /// built from it.
        /// </summary>
        public MonTagValueWritingQueueItem(MonControlOperationCompleteCallback<MonTagValueWritingCompleteArgs> callback, object value, [NotNull] IMonDataAddressPrototype address, uint updateRate)
            : base(callback, value)
        {
            Address = address ?? throw new System.ArgumentNullException(nameof(address));
            UpdateRate = updateRate;
        }

        /// <summary>
        /// Called by the base queue item when the operation ends; it attaches this item's address
        /// so the callback knows which tag finished.
        /// </summary>
        protected override MonTagValueWritingCompleteArgs CreateCallbackCompleteArgs(IMonRuntimeDeviceBase device, MonRuntimeValueStatus operationStatus, object actualValue, System.DateTime operationTimeUtc, System.Exception error)
        {
            return new MonTagValueWritingCompleteArgs(device, operationStatus, actualValue, operationTimeUtc, Address, error);
        }

        /// <summary>
        /// A null error becomes an empty string, so the message still formats with the address and
        /// no reason text.
        /// </summary>
        public override string GetErrorMessage([CanBeNull] string error) => string.Format(Resources.MonStdDevice_WriteValueFailedBecause, Address, error ?? string.Empty);

        public override string GetHint() => Address.ToString();

        public IMonDataAddressPrototype Address { get; }

        public uint UpdateRate { get; }
    }

 
}
