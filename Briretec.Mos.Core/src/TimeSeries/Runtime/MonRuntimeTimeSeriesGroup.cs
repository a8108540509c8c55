/*
 * Runtime counterpart of a time-series group, built from the design-time group. It does nothing
 * when started or stopped. It reports itself under the time-series client access category and
 * presents itself as a folder when OPC UA nodes are organized.
 */
using System.Collections.Concurrent;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.TimeSeries.Runtime
{
    public sealed class MonRuntimeTimeSeriesGroup :
                         MonRuntimeObject<MonTimeSeriesGroup, MonTimeSeriesGroupPrototype, MonRuntimeInfo>,
                         IMonRuntimeOpcUaOrganize
    {
        public MonRuntimeTimeSeriesGroup(MonTimeSeriesGroup creator) : base(creator) { }

        #region implementation of IMonRuntime

        /// <summary>
        /// Both hooks are empty because this class holds no fields of its own to start or stop.
        /// </summary>
        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
        }

        #endregion

        #region implementation of IMonRuntimeAccess

        public override MonClientAccessCategory Category => MonClientAccessCategory.TimeSeries;

        #endregion

        #region implementation of IMonRuntimeOpcUaOrganize

        public MonOpcUaOrganizeType OrganizeType => MonOpcUaOrganizeType.Folder;

        #endregion
    }
}
