/*
 * Base for device services: it requires an owner, exposes it to IMonDeviceServiceBase under the
 * base runtime-device type, and gives no-op virtual hooks for initialization and restore. Restore
 * runs RestoreCore and then raises Restored with the same cause; Priority defaults to 0, the key
 * MonServiceComparer orders by.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Utils;
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public abstract class MonDeviceService<TDevice> : IMonDeviceServiceBase
        where TDevice : IMonDevicePrototype
    {
        #region Constructors
        protected MonDeviceService([NotNull] IMonRuntimeDevice<TDevice> owner)
        {
            Owner = owner ?? throw new ArgumentNullException(nameof(owner));
        }
        #endregion

        #region Public methods

        public virtual void InitializeInstance()
        {
        }

        protected virtual void RestoreCore(MonRuntimeValueStatus causeOfRestore)
        {
        }
        #endregion

        #region Explicit implementations

        IMonRuntimeDeviceBase IMonDeviceServiceBase.Owner => Owner;

        #endregion
        public void Restore(MonRuntimeValueStatus causeOfRestore)
        {
            RestoreCore(causeOfRestore);
            // Raised after RestoreCore, so handlers see the restored state; with no subscribers
            // nothing is raised.
            Restored?.Invoke(this, new MonRestoreEventArgs(causeOfRestore));
        }

        #region Properties

        public event EventHandler<MonRestoreEventArgs> Restored;
        public IMonRuntimeDevice<TDevice> Owner { get; }

        public virtual int Priority => 0;

        #endregion
    }
}
