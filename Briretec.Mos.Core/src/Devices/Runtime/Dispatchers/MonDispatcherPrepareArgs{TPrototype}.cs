using System.Threading;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Согласованные параметры для подготовки таблицы
    /// </summary>
    public class MonDispatcherPrepareArgs<TPrototype>
        where TPrototype : IMonDevicePrototype
    {
        /// <summary>
        /// Bundles the cancellation token, the owning runtime device and the device prototype used
        /// while preparing the table.
        /// </summary>
        public MonDispatcherPrepareArgs(CancellationToken сancellationToken, IMonRuntimeDeviceBase owner, TPrototype device)
        {
            СancellationToken = сancellationToken;
            Owner = owner;
            Device = device;
        }

        /// <summary>
        /// Токен отмены
        /// </summary>
        public CancellationToken СancellationToken { get; private set; }

        /// <summary>
        /// Владелец
        /// </summary>
        public IMonRuntimeDeviceBase Owner { get; private set; }

        /// <summary>
        /// Устройство
        /// </summary>
        public TPrototype Device { get; private set; }
    }
}
