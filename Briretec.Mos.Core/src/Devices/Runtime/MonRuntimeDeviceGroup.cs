/*
 * Runtime object for a device group. It does no start or stop work of its own, belongs to the
 * Devices access category, and appears as a folder when organized for OPC UA.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public sealed class MonRuntimeDeviceGroup :
        MonRuntimeObject<MonDeviceGroup, MonDeviceGroupPrototype, MonRuntimeInfo>,
        IMonRuntimeOpcUaOrganize
    {
        #region ctor

        internal MonRuntimeDeviceGroup([NotNull] MonDeviceGroup creator)
            : base(creator)
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Both hooks are empty; this class holds no runtime state to start or stop.
        /// </summary>
        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
        }

        public sealed override MonClientAccessCategory Category => MonClientAccessCategory.Devices;

        #endregion

        #region IMonRuntimeOpcUaOrganize members

        public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Folder;
        #endregion
    }
}
