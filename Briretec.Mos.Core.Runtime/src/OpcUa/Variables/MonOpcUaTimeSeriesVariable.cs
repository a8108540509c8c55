/*
 * Exposes a runtime time series as a scalar double OPC UA variable, with history access when the
 * series allows it. Value changes from the time series are forwarded to DoValueChanged. A
 * CanReadHistory change rebuilds the attributes under the node manager lock, and CleanCore removes
 * both handlers.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime.OpcUa.System;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Opc.Ua;

namespace Briretec.Mos.Core.Runtime.OpcUa.Variables {

    public sealed class MonOpcUaTimeSeriesVariable :
        MonOpcUaDataSource<MonRuntimeTimeSeries> {

        public MonOpcUaTimeSeriesVariable([NotNull] MonOpcUaNodeManager nodeManager, [NotNull] NodeState parent,
            [NotNull] MonRuntimeTimeSeries runtimeTag) : base(nodeManager, parent, runtimeTag) {

            if (parent == null) { throw new ArgumentNullException(nameof(parent)); }

            // Unlike the tag variable, no write handler is installed; these subscriptions are
            // removed in CleanCore.
            RuntimeObject.PropertyChanged += TimeSeriesPropertyChanged;
            RuntimeObject.ValueChanged += TimeSeriesValueChanged;
        }

        private void TimeSeriesValueChanged(object? sender, MonDataSourceValuesChanged e) {

            DoValueChanged(e);
        }

        private void TimeSeriesPropertyChanged(object? sender, PropertyChangedEventArgs e) {

            if (e.PropertyName == nameof(RuntimeObject.CanReadHistory)) {

                UpdateAttributes(NodeManager.SystemContext);
            }
        }

        protected override void CreateInstance(NodeState parent, MonRuntimeTimeSeries runtimeObject,
            string pathPrefix, string id, bool addToPredefinedNodes) {

            NodeManager.CreateUaTimeSeries(parent, runtimeObject, pathPrefix, id, addToPredefinedNodes);
        }

        protected override bool ShouldBrowseProperties(MonOpcUaNodeManager nodeManager) {
        
            return nodeManager.BrowseTimeSeriesProperties;
        }

        protected override void CleanCore() {

            base.CleanCore();

            RuntimeObject.PropertyChanged -= TimeSeriesPropertyChanged;
            RuntimeObject.ValueChanged -= TimeSeriesValueChanged;
        }

        protected override void UpdateAttributesCore(ISystemContext systemContext) {

            lock (NodeManager.Lock){

                RuntimeObject.GetValueState(out var state);

                // Rank and data type are fixed: a scalar Double.
                ValueRank = ValueRanks.Scalar;
                DataType = MonOpcUaUtils.GetOpcUaDataTypeId(MonDataType.Double);
                Value = state.ActualValue;
                StatusCode = state.Status.ToOpcUaStatus();
                // Without history the level stays fixed at CurrentRead.
                AccessLevel = UserAccessLevel = AccessLevels.CurrentRead;

                // The flag is read from Info here, while the change handler watches the
                // CanReadHistory property.
                if (RuntimeObject.Info.CanReadHistory) {

                    Historizing = true;
                    // With history the level comes from the series' access rights plus
                    // HistoryRead, so it is no longer pinned to CurrentRead; for example,
                    // Read|Write rights give CurrentReadOrWrite|HistoryRead.
                    AccessLevel = UserAccessLevel = (byte)(
                        MonOpcUaTagVariable.TranslateAccessRightsToAccessLevels(RuntimeObject.AccessRights) | AccessLevels.HistoryRead);
                }
                else {

                    Historizing = false;
                }

                // Notifies monitors of this node's changed attributes, without its children.
                ClearChangeMasks(systemContext, false);
            }
        }
    }
}
