using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// The async operation service of a device that has no special needs.
    /// </summary>
    public class MonDefaultAsyncOperationService<TDevice> : MonAsyncOperationService<TDevice>
        where TDevice : IMonDevicePrototype
    {
        public MonDefaultAsyncOperationService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }
    }
}
