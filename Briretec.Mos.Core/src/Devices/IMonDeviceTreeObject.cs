using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;

namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// A node of the device tree: a device group or a device. It carries a text id, an index among
    /// its siblings, and takes part in path change notifications.
    /// </summary>
    public interface IMonDeviceTreeObject : IMonSummaryTrackingObject, IMonTextIdObject, IMonIndexInfoProvider,
        IMonPathPublisher, IMonPathObserver
    {
    }
}
