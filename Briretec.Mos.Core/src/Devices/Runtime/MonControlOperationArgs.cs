/*
 * Carries the inputs of a device control operation, fixed at construction, and its outcome fields.
 * Status, UtcTime, Error and the await-execution settings stay settable so later code can fill
 * them in.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// Represents arguments of a control operation performed on a device.
    /// </summary>
    /// <typeparam name="TDriverBundle">
    /// Type of driver bundle.
    /// </typeparam>
    /// <typeparam name="TDevice">
    /// Type of device.
    /// </typeparam>
    public class MonControlOperationArgs<TDriverBundle, TDevice>
        where TDriverBundle : IMonDriverBundle<MonScanBufferItem>
        where TDevice : IMonDevicePrototype
    {
        public MonControlOperationArgs(System.Threading.CancellationToken cancellationToken, TDriverBundle bundle, TDevice device, object value, [NotNull] IMonRuntimePrimaryDevice channel)
        {
            CancellationToken = cancellationToken;
            Bundle = bundle;
            Device = device;
            Value = value;
            // Only the channel is checked for null. The bundle, device and value are stored as
            // given.
            Channel = channel ?? throw new System.ArgumentNullException(nameof(channel));
        }

        public System.Threading.CancellationToken CancellationToken { get; }

        public TDriverBundle Bundle { get; }

        public TDevice Device { get; }

        public object Value { get; }

        public IMonRuntimePrimaryDevice Channel { get; }

        /// <summary>
        /// Remains at its default until the code handling the operation sets it.
        /// </summary>
        public MonRuntimeValueStatus Status { get; set; }

        public System.DateTime UtcTime { get; set; }

        public System.Exception Error { get; set; }

        public bool AwaitExecution { get; set; }

        public bool ShowAwaitExecutionError { get; set; }

        public object AwaitExecutionParameter { get; set; }
    }
}
