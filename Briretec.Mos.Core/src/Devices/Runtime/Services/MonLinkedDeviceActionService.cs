/*
 * Runs a caller's action against the owning device only when that device is a sub-device. For any
 * other owner the call does nothing, and a null action always throws.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public class MonLinkedDeviceActionService : MonDeviceService<IMonDevicePrototype>, IMonLinkedDeviceActionService
    {
        #region Ctors

        public MonLinkedDeviceActionService([NotNull] IMonRuntimeDevice<IMonDevicePrototype> owner) : base(owner)
        {
        }

        #endregion

        public void DoAction([NotNull] System.Action<IMonRuntimeSubDevice> action)
        {
            if (action == null)
            {
                throw new System.ArgumentNullException(nameof(action));
            }

            if (Owner is IMonRuntimeSubDevice subDevice)
            {
                action.Invoke(subDevice);
            }
        }
    }
}
