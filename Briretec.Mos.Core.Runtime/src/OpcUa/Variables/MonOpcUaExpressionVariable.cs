/*
 * Exposes a runtime expression as a read-only OPC UA variable, with a child "_CallMe" method node
 * that lets clients run the expression's script. The constructor subscribes to the expression's
 * property, value and argument events. It builds the method node and its
 * InputArguments/OutputArguments properties, fills them from the expression's argument lists and
 * wires CallHandler. CleanCore removes those subscriptions. A client call first passes the access
 * check in MonOpcUaMethodState.Call; the base method dispatch then reaches CallHandler.
 * CallHandler queues the script, waits on a signal for up to the operation timeout, and copies the
 * outputs back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Briretec.Mos.Core.Runtime.Scripts;
using Briretec.Common.Utils;
using System.Linq;
using System.ComponentModel;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime.OpcUa.System;
using Briretec.Mos.Core.Runtime.TaskDispatcher;
using Briretec.Mos.Core.Security.Runtime;
using Opc.Ua;
using Opc.Ua.Server;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Runtime.Method;
using Briretec.Mos.Core.Scripts.Runtime.Js;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;
using MoreLinq;
using StatusCode = Opc.Ua.StatusCode;

namespace Briretec.Mos.Core.Runtime.OpcUa.Variables
{
    public sealed class MonOpcUaExpressionVariable : MonOpcUaDataSource<MonRuntimeExpression>
    {
        #region Attributes

        /// <summary>
        /// Child method node, created once in the constructor and kept for the node's lifetime;
        /// FillArguments writes into its argument properties, so it must exist before FillArguments
        /// first runs.
        /// </summary>
        private readonly MonOpcUaMethodState _method;

        #endregion

        #region Constructors

        public MonOpcUaExpressionVariable(
            [NotNull] MonOpcUaNodeManager nodeManager,
            [NotNull] NodeState parent,
            [NotNull] MonRuntimeExpression expression,
            string pathPrefix
        )
            : base(nodeManager, parent, expression)
        {
            if (parent == null) throw new ArgumentNullException(nameof(parent));

            // These subscriptions stay in place until CleanCore removes them, so the expression
            // keeps this node reachable until cleanup.
            RuntimeObject.PropertyChanged += ExpressionPropertyChanged;
            RuntimeObject.ValueChanged += ExpressionValueChanged;
            RuntimeObject.ArgumentsChanged += ExpressionArgumentsChanged;

            {  // Create the method
                // Example: prefix "Plant" and expression ID "Calc" give "Plant.Calc._CallMe"; the
                // argument properties append ".InputArguments" and ".OutputArguments" to this ID.
                string methodId = pathPrefix + "." + expression.KnownCreator.ID.Text + "._CallMe";

                _method = new MonOpcUaMethodState(this, RuntimeObject);
                _method.NodeId = new NodeId(methodId, nodeManager.NamespaceIndex);
                _method.BrowseName = new QualifiedName("_CallMe", nodeManager.NamespaceIndex);
                _method.DisplayName = _method.BrowseName.Name;
                _method.ReferenceTypeId = ReferenceTypeIds.HasComponent;
                // Both flags are true for every user; per-user restriction happens in
                // MonOpcUaMethodState.Call instead.
                _method.UserExecutable = true;
                _method.Executable = true;

                // ValueRank is OneDimension because the property value is an Argument[] array.
                _method.InputArguments = new PropertyState<Argument[]>(_method);
                _method.InputArguments.NodeId = new NodeId(methodId + ".InputArguments", nodeManager.NamespaceIndex);
                _method.InputArguments.BrowseName = "InputArguments";
                _method.InputArguments.DisplayName = _method.InputArguments.BrowseName.Name;
                _method.InputArguments.TypeDefinitionId = VariableTypeIds.PropertyType;
                _method.InputArguments.ReferenceTypeId = ReferenceTypeIds.HasProperty;
                _method.InputArguments.DataType = DataTypeIds.Argument;
                _method.InputArguments.ValueRank = ValueRanks.OneDimension;

                _method.OutputArguments = new PropertyState<Argument[]>(_method);
                _method.OutputArguments.NodeId = new NodeId(methodId + ".OutputArguments", nodeManager.NamespaceIndex);
                _method.OutputArguments.BrowseName = "OutputArguments";
                _method.OutputArguments.DisplayName = _method.OutputArguments.BrowseName.Name;
                _method.OutputArguments.TypeDefinitionId = VariableTypeIds.PropertyType;
                _method.OutputArguments.ReferenceTypeId = ReferenceTypeIds.HasProperty;
                _method.OutputArguments.DataType = DataTypeIds.Argument;
                _method.OutputArguments.ValueRank = ValueRanks.OneDimension;
            }

            // Runs only after both argument property states exist, because FillArguments assigns
            // their Value.
            FillArguments(RuntimeObject.InputArguments, RuntimeObject.OutputArguments);

            // The base MethodState.Call invokes this delegate, which is reached only after the
            // access check in the overridden Call.
            _method.OnCallMethod = CallHandler;

            AddChild(_method);

        }

        private void ExpressionArgumentsChanged(object sender, MonMethodChangedArgs e)
        {
            // Argument changes replace both arrays while holding the same node manager lock that
            // guards other node updates.
            lock (NodeManager.Lock) {
                FillArguments(e.InputArguments, e.OutputArguments);
            }
        }

        private void ExpressionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a DataType change refreshes the attributes; other property changes are ignored
            // here.
            if (e.PropertyName == nameof(MonRuntimeExpression.DataType)) {
                UpdateAttributes(NodeManager.SystemContext);
            }
        }

        private void ExpressionValueChanged(object sender, MonDataSourceValuesChanged e)
        {
            DoValueChanged(e);
        }

        #endregion

        #region Methods

        protected override void CleanCore()
        {
            // Base cleanup runs first; unsubscribing afterwards stops further expression events
            // from reaching this node.
            base.CleanCore();

            RuntimeObject.PropertyChanged -= ExpressionPropertyChanged;
            RuntimeObject.ValueChanged -= ExpressionValueChanged;
            RuntimeObject.ArgumentsChanged -= ExpressionArgumentsChanged;
        }

        protected override void CreateInstance(
            NodeState parent,
            MonRuntimeExpression runtimeObject,
            string pathPrefix,
            string id,
            bool addToPredefinedNodes
        )
        {
            NodeManager.CreateUaExpression(parent, runtimeObject, pathPrefix, id, addToPredefinedNodes);
        }

        protected override bool ShouldBrowseProperties(MonOpcUaNodeManager nodeManager)
        {
            return nodeManager.BrowseExpressionProperties;
        }

        protected override void UpdateAttributesCore(ISystemContext systemContext)
        {
            lock (NodeManager.Lock) {
                // Value and status are read together as one snapshot, so the Value and StatusCode
                // set below stay consistent.
                RuntimeObject.GetValueState(out MonFinalValueState valueState);

                // OPC UA ValueRank -1 means scalar and 1 means a one-dimensional array.
                if (!RuntimeObject.DataType.IsArray) {
                    base.ValueRank = -1;
                }
                else {
                    base.ValueRank = 1;
                }

                base.DataType = MonOpcUaUtils.GetOpcUaDataTypeId(RuntimeObject.DataType);
                base.Value = valueState.ActualValue;
                base.StatusCode = valueState.Status.ToOpcUaStatus();

                // Allow client user program to read the value only
                const int accessLevel = AccessLevels.CurrentRead;
                // Clients get read access only, whatever the expression allows; writes are never
                // accepted through this node.
                base.UserAccessLevel = accessLevel;
                base.AccessLevel = (byte)accessLevel;
                // Clearing the change masks reports the new attributes to monitored items.
                base.ClearChangeMasks(systemContext, false);
            }
        }

        private ServiceResult CallHandler(
            ISystemContext context,
            MethodState method,
            IList<object> inputArguments,
            IList<object> outputArguments
        )
        {
            int timeout = MonOpcUaUtils.GetOperationTimeoutMillis(context);
            // Set by the script completion callback; the calling thread blocks on it.
            AutoResetEvent signal = new AutoResetEvent(false);

            // Each raw client value is wrapped with its runtime type; a null value gets a null
            // CreatorType.
            var inputs = inputArguments
                .Select(
                    input => new MonExpressionMethodInputArgument
                             {
                                 Value = input,
                                 CreatorType = input?.GetType(),
                             }
                )
                .ToArray();

            var outputs = outputArguments.Select(
                output => new MonExpressionMethodOutputArgument()
                          {
                              Value = output,
                              CreatorType = output?.GetType(),
                          }
            ).ToArray();

            MonExpressionMethodArguments methodArgs = new MonExpressionMethodArguments(inputs, outputs);
            MonRuntScriptArgs args = new MonRuntScriptArgs("_callme", DateTime.UtcNow, methodArgs);

            // Declared inputs are paired with client values by position and keyed by each
            // argument's origin ID text; a duplicate ID makes ToDictionary throw before the script
            // is queued.
            args.InputArguments = RuntimeObject.InputArguments
                .Zip(inputArguments)
                .ToDictionary(
                    ks => ks.Item1.GetId(MonRuntimeStateType.Origin).ToString(),
                    vs => MonJsInputArgument.CreateFrom(vs.Item1, vs.Item2)
                );

            // Each output keeps its position index, so the result can later be written back to the
            // same slot of outputArguments.
            args.OutputArguments = RuntimeObject.OutputArguments
                .Zip(outputArguments)
                .Select((x, index) => MonJsOutputArgument.CreateFrom(x.Item1, index))
                .ToDictionary(ks => ks.Name, kv => kv);

            // Runs when the queued script completes and only sets the signal; the waiting thread
            // reads the results from args.
            void Callback(MonQueuedCompleteCallbackArgs<MonRuntScriptArgs> tuple)
            {
                // Pay attention that the callback might be after we're finished waiting and be destroyed
                try {
                    signal.Set();
                }
                catch (ObjectDisposedException) {

                }
            }

            // The script is queued and may complete on another thread, possibly after the wait
            // below has given up.
            RuntimeObject.RunScript(args, Callback);

            try {
                // Outputs are copied only when the signal arrives in time; each value is converted
                // by its own data type, and the script's ServiceResult becomes the call result.
                if (signal.WaitOne(timeout)) {
                    foreach (MonJsOutputArgument outputArg in args.OutputArguments.Values) {
                        outputArguments[outputArg.Index] = outputArg.UnderlyingDataType.ConvertValueFrom(outputArg.Value, false);
                    }

                    return args.ServiceResult.ToOpcUaStatus();
                }
            }
            catch (Exception e) {
                // A failing conversion is returned as BadUnexpectedError instead of propagating to
                // the server.
                return new ServiceResult(StatusCodes.BadUnexpectedError, e);
            }
            finally {
                // Disposed on every path; a late callback then hits the ObjectDisposedException
                // that Callback swallows.
                signal?.SilentDispose();
            }

            // Reached only when WaitOne times out; the script may still run, but its outputs are
            // no longer copied.
            return new ServiceResult(StatusCodes.BadTimeout);
        }

        /// <summary>
        /// Rebuilds both Argument arrays from scratch; each enumerable is walked twice, once by
        /// Count and once by foreach, so both passes must yield the same items.
        /// </summary>
        private void FillArguments(
            IEnumerable<MonRuntimeMethodInputArgument> inputArguments,
            IEnumerable<MonRuntimeMethodOutputArgument> outputArguments
        )
        {
            int i = 0;

            Argument[] inputs = new Argument[inputArguments.Count()];

            foreach (MonRuntimeMethodInputArgument input in inputArguments) {
                Argument argument = new Argument();
                argument.Name = input.KnownCreator.ID.Text;
                argument.Description = input.KnownCreator.Description;
                argument.DataType = MonOpcUaUtils.GetOpcUaDataTypeId(input.KnownCreator.DataType);
                argument.ValueRank = MonOpcUaUtils.GetValueRank(input.KnownCreator.DataType);

                inputs[i] = argument;
                i++;
            }

            // The whole array is replaced, so clients never see a mix of old and new definitions.
            _method.InputArguments.Value = inputs;

            //
            // outputs
            //
            i = 0;

            Argument[] outputs = new Argument[outputArguments.Count()];

            foreach (MonRuntimeMethodOutputArgument output in outputArguments) {
                Argument argument = new Argument();
                argument.Name = output.KnownCreator.ID.Text;
                argument.Description = output.KnownCreator.Description;
                argument.DataType = MonOpcUaUtils.GetOpcUaDataTypeId(output.KnownCreator.DataType);
                argument.ValueRank = MonOpcUaUtils.GetValueRank(output.KnownCreator.DataType);

                outputs[i] = argument;
                i++;
            }

            // Same replacement for outputs; an empty list yields an empty array, not null.
            _method.OutputArguments.Value = outputs;
        }
        #endregion
    }

    public class MonOpcUaMethodState : MethodState, IMonOpcUaNode
    {
        public MonOpcUaMethodState(NodeState parent, MonRuntimeExpression expression) : base(parent)
        {
            UnknownRuntimeObject = expression;
        }

        public object UnknownRuntimeObject { get; }

        public string TextId => "_CallMe";

        protected override ServiceResult Call(
            ISystemContext context,
            NodeId objectId,
            IList<object> inputArguments,
            IList<object> outputArguments
        )
        {
            IUserIdentity identity = (context as ServerSystemContext)?.OperationContext?.UserIdentity;

            if (MonOpcUaClientAccessUtils.ClientAccessChecksRequired(
                ((MonRuntimeExpression)UnknownRuntimeObject).RuntimeContext,
                identity,
                out MonRuntimeUser user)
            ) {
                if (MonOpcUaClientAccessUtils.AccessIsDenied(
                    user,
                    this,
                    MonOpcUaClientAccessUtils.MonOpcUaClientOpType.Call)
                ) {
                    return new ServiceResult(StatusCodes.BadUserAccessDenied);
                }
            }

            return base.Call(context, objectId, inputArguments, outputArguments);
        }
    }
}
