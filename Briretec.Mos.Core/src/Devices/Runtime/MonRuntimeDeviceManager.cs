using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// Runtime counterpart of the device manager, the root of the runtime device tree.
    /// </summary>
    public sealed class MonRuntimeDeviceManager :
        MonRuntimeManager<MonDeviceManager, MonManagerPrototype<MonDeviceManager>, MonRuntimeInfo>,
        IMonRuntimeOpcUaOrganize
    {
        /// <summary>
        /// Guards changes of the linked devices of every channel, so they are serialized across
        /// the runtime device tree.
        /// </summary>
        public static readonly object Lock = new object();

        internal MonRuntimeDeviceManager(MonDeviceManager creator) : base(creator)
        {
        }

        public override MonClientAccessCategory Category => MonClientAccessCategory.Devices;

        /// <summary>
        /// Exposed in the OPC UA address space as a folder of device groups and devices.
        /// </summary>
        public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Folder;
    }
}
