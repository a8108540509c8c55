/*
 * Publishes the runtime object model as an OPC UA address space. CreateAddressSpace builds one
 * folder per manager (tags, devices, users, roles, time series, stores, expressions) under the
 * standard Objects folder, then recurses through organize groups to create folder, variable and
 * property nodes. String node ids that are not found directly are resolved through configured
 * aliases. Monitored items, writes and history reads are overridden: writes to properties that
 * need a commit run inside a change-tracker transaction, and history reads are grouped per
 * historian, started under the runtime sync root and awaited up to the operation timeout. Node
 * creation and lookup share the base class Lock, and an optional reporter counts predefined nodes
 * added or removed while a BeginProgressInform scope is open.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Common;
using Briretec.Common.Infrastructure;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.License;
using Briretec.Mos.License.Errors;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Runtime.OpcUa.Variables;
using Briretec.Mos.Core.Runtime.Scripts;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.TimeSeries.Runtime;
using MoreLinq;
using Opc.Ua;
using Opc.Ua.Server;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Briretec.Mos.Core.Runtime.OpcUa.System
{
	/// <summary>
	/// Node manager for the single namespace SERVER_NAMESPACE. Every NodeId built here uses
	/// NamespaceIndex, and the identifier is a dot-joined path such as "Tags.Line1.Speed".
	/// </summary>
	public class MonOpcUaNodeManager : CustomNodeManager2
	{
		#region Constants

		/// <summary>
		/// The namespace URI is the product URI, a slash, then the endpoint postfix. It is the only
		/// URI passed to the base constructor, so NamespaceIndex refers to it.
		/// </summary>
		public static readonly string SERVER_NAMESPACE = MonBranding.Current.ProductUri + "/" + MonBranding.Current.OpcUaEndpointPostfix;

		#endregion



		#region Fields

		/// <summary>
		/// Set only while a BeginProgressInform scope is alive and null otherwise, which is why
		/// AddPredefinedNode and RemovePredefinedNode use null-conditional calls on it.
		/// </summary>
		private MonProgressReporter _reporter;

		/// <summary>
		/// Root folder nodes created by CreateAddressSpace under Lock. The type argument is the
		/// runtime type exposed as variables below that root. Roots with no variable factory expose
		/// only their organize hierarchy and properties.
		/// </summary>
		private MonOpcUaOrganize<MonRuntimeTag> _rootTagsFolder;

		private MonOpcUaOrganize<IMonRuntimeDeviceBase> _rootDeviceFolder;

		private MonOpcUaOrganize<MonRuntimeUser> _userFolder;

		private MonOpcUaOrganize<MonRuntimeRole> _roleFolder;

		private MonOpcUaOrganize<MonRuntimeTimeSeries> _seriesFolder;

		private MonOpcUaOrganize<IMonRuntimeStoreProvider> _storesFolder;

		private MonOpcUaOrganize<MonRuntimeExpression> _expressionFolder;

		/// <summary>
		/// Public delegate field raised at the end of Write only when no exception escaped. It
		/// carries node ids, values and per-node results in request order.
		/// </summary>
		public EventHandler<MonOpcUaWritingCompletedArgs> WritingCompleted;

		#endregion



		/// <summary>
		/// Disposable scope for progress reporting. The constructor installs the reporter on the
		/// node manager, and Dispose sets the field back to null instead of restoring any earlier
		/// reporter.
		/// </summary>
		private class MonProgressReporterObject : IDisposable
		{
			#region Constructors

			public MonProgressReporterObject(MonOpcUaNodeManager nodeManager, MonProgressReporter reporter)
			{
				// Throws before touching the manager, so a failed construction never changes the
				// reporter.
				_nodeManager = nodeManager ?? throw new ArgumentNullException(nameof(nodeManager));
				_nodeManager._reporter = reporter;
			}

			#endregion

			

			#region Implementation of IDisposable

			public void Dispose()
			{
				_nodeManager._reporter = null;
			}

			#endregion Implementation of IDisposable



			#region Fields

			private readonly MonOpcUaNodeManager _nodeManager;

			#endregion
		}


		/// <summary>
		/// Registers SERVER_NAMESPACE with the base class. RuntimeContext must be assigned before
		/// MaxQueueSize is read, because OpcUaManagerPrototype resolves the OPC UA manager through
		/// it. Construction throws if that manager object is not yet present in the runtime
		/// context.
		/// </summary>
		public MonOpcUaNodeManager(MonRuntimeContext runtimeContext, IServerInternal server)
			: base(server, new string[] { SERVER_NAMESPACE })
		{
			this.RuntimeContext = runtimeContext ?? throw new ArgumentNullException(nameof(runtimeContext));
			// Caps the queue size that CreateMonitoredItem grants to any monitored item.
			this.MaxQueueSize = (uint)this.OpcUaManagerPrototype.MaxNotificationQueueSize;
		}

		/// <summary>
		/// Asks each alias child of the OPC UA manager in turn, passing the configured maximum
		/// execution time. The first alias that reports success supplies the replacement id. A
		/// RegexMatchTimeoutException is rethrown so GetManagerHandle can turn it into BadTimeout.
		/// Any other exception from an alias is ignored and the next alias is tried. Returns false
		/// when no alias matches.
		/// </summary>
		private bool TryAlias(NodeId source, out NodeId replacement)
		{
			replacement = null;
			var timeoutInterval = this.RuntimeContext.OpcUaManager.AliasMaxExecutionTime;

			// The order of the aliases in this list decides precedence when several could match
			// the same id.
			this.RuntimeContext.OpcUaManager.CopyChildNodes<MonRuntimeOpcUaAlias>(out var aliases);

            foreach (var alias in aliases)
            {
				try
				{
					if (alias.TryAlias(source, timeoutInterval, out replacement))
					{
						return true;
					}
				}
				catch (Exception e)
				{
					if (e is RegexMatchTimeoutException)
					{
						throw;
					}
				}
			}
			return false;
		}


        #region NodeManager

        /// <summary>
        /// Resolves node ids with optional aliasing. Null, null-valued and non-string ids skip
        /// aliasing and go to the base lookup unchanged. In Legacy mode the standard lookup runs
        /// first, and aliases are tried only when it returns null. For example, "Tags.Old" with no
        /// predefined node is aliased to a replacement, and the replacement is looked up. In
        /// Multilevel mode aliases are tried first. Any other mode returns the standard result
        /// directly. If no alias matches, the final lookup uses the original id.
        /// </summary>
        protected override NodeHandle GetManagerHandle(ServerSystemContext context, NodeId nodeId, IDictionary<NodeId, NodeState> cache)
        {
	        var aliasingRequired = false;

	        NodeId nodeIdCopy = nodeId;

	        if (nodeId != null &&
	            nodeId.IdType == IdType.String &&
	            !nodeId.IsNullNodeId)
	        {
		        switch (this.RuntimeContext.OpcUaManager.AliasMode)
		        {
			        case MonOpcUaAliasMode.Legacy:
				        break;
			        case MonOpcUaAliasMode.Multilevel:
				        aliasingRequired = true;
                        break;
			        default:
				        // Modes other than Legacy and Multilevel never consult aliases.
				        return base.GetManagerHandle(context, nodeId, cache);
		        }

		        if (!aliasingRequired)
		        {
                    var standardNodeHandle = base.GetManagerHandle(context, nodeId, cache);

			        // A null handle means the id is not a predefined node of this manager, so
			        // aliasing gets its chance.
			        if (standardNodeHandle == null)
			        {
				        aliasingRequired = true;
			        }
			        else
			        {
				        return standardNodeHandle;
			        }
		        }
	        }

	        NodeId replacement = null;

	        try
	        {
		        if (aliasingRequired)
		        {
			        if (TryAlias(nodeId, out replacement))
			        {
				        nodeIdCopy = replacement;
			        }
		        }
	        }
	        catch (RegexMatchTimeoutException e)
	        {
		        throw new ServiceResultException(StatusCodes.BadTimeout, e);
	        }

	        // Receives either the alias replacement or the original id when aliasing was skipped
	        // or failed.
	        return base.GetManagerHandle(context, nodeIdCopy, cache);
        }

        #endregion NodeManager



        #region MonitoredItems

        /// <summary>
        /// Follows the base monitored-item creation sequence but creates a MonMonitoredItem that
        /// also receives the session identity. A negative sampling interval means the publishing
        /// interval is used. For the Value attribute of a variable, the interval is raised to that
        /// variable's MinimumSamplingInterval. An interval of Double.MaxValue is capped at one
        /// year. The queue size is capped at MaxQueueSize.
        /// </summary>
        protected override ServiceResult CreateMonitoredItem(
            ServerSystemContext                    context,
            NodeHandle                                    handle,
            uint                                    subscriptionId,
            double                                    publishingInterval,
            DiagnosticsMasks                        diagnosticsMasks,
            TimestampsToReturn                        timestampsToReturn,
            MonitoredItemCreateRequest                itemToCreate,
            ref long                                globalIdCounter,
            out MonitoringFilterResult                filterResult,
            out IMonitoredItem                        monitoredItem)            
        {
            filterResult = null;
            monitoredItem = null;
            
            var requestedParameters = itemToCreate.RequestedParameters;

            // validate the attribute.
            if (!Attributes.IsValid(handle.Node.NodeClass, itemToCreate.ItemToMonitor.AttributeId)) 
            {
                return StatusCodes.BadAttributeIdInvalid;
            }

            // add the node to the component cache.
            var cachedNode = AddNodeToComponentCache(context, handle, handle.Node);

            // One MonitoredNode2 is kept per node id, so every item on the same node shares it.
            // CreateUaValueInstance later relies on this entry to move items onto a recreated
            // node.
            if (!MonMonitoredNodes.TryGetValue(handle.Node.NodeId, out var monitoredNode))
            {
                MonMonitoredNodes[handle.Node.NodeId] = monitoredNode = new MonitoredNode2(this, cachedNode);
            }

            // save a reference to the monitored node in the handle.
            handle.Node = monitoredNode.Node;
            handle.MonitoredNode = monitoredNode;
            
            // create a globally unique identifier.
            var monitoredItemId = Opc.Ua.Utils.IncrementIdentifier(ref globalIdCounter);

            // add item.
            var sampleIntervalUsed = itemToCreate.RequestedParameters.SamplingInterval;

            // set the default sampling interval.
            if (sampleIntervalUsed < 0)
            {
                // For example, a requested interval of -1 on a 1000 ms subscription becomes 1000
                // ms.
                sampleIntervalUsed = publishingInterval;
            }

            if (itemToCreate.ItemToMonitor.AttributeId == Attributes.Value)
            {
                if (handle.Node is BaseVariableState variable)
                {
                    if (sampleIntervalUsed < variable.MinimumSamplingInterval)
                    {
                        // For example, a requested 100 ms on a variable whose minimum is 500 ms
                        // becomes 500 ms.
                        sampleIntervalUsed = variable.MinimumSamplingInterval;
                    }
                }
            }

            // an unbounded sampling interval is limited to one year.
            if (sampleIntervalUsed == Double.MaxValue)
            {
                // 365 × 24 × 60 × 60 × 1000 = 31,536,000,000 ms.
                sampleIntervalUsed = 365 * 24 * 60 * 60 * 1000.0;
            }

            // set the default queue size.
            var queueSizeUsed = itemToCreate.RequestedParameters.QueueSize;
            
            if (queueSizeUsed > MaxQueueSize)
            {
                // For example, a requested queue of 1000 with a configured maximum of 100 is
                // granted 100.
                queueSizeUsed = MaxQueueSize;
            }
            
            // validate filter.
            MonitoringFilter filterToUse;
            Opc.Ua.Range euRangeRef;

            // A bad filter result ends creation before any item is built or registered, leaving
            // the monitored node without a new item.
            var error = ValidateMonitoringFilter(
                context,
                handle,
                itemToCreate.ItemToMonitor.AttributeId,
                sampleIntervalUsed,
                queueSizeUsed,
                requestedParameters.Filter,
                out filterToUse,
                out euRangeRef,
                out filterResult);

            if (ServiceResult.IsBad(error))
            {
                return error;
            }

            // create monitored item.
            var datachangeItem = new MonMonitoredItem(
                Server,
                this,
                handle,
                subscriptionId,
                monitoredItemId,
                itemToCreate.ItemToMonitor,
                diagnosticsMasks,
                timestampsToReturn,
                itemToCreate.MonitoringMode,
                itemToCreate.RequestedParameters.ClientHandle,
                filterToUse,
                filterToUse,
                euRangeRef,
                sampleIntervalUsed,
                queueSizeUsed,
                itemToCreate.RequestedParameters.DiscardOldest,
                0,
                context.OperationContext.Session.Identity);

            // Reads the current value before the item is registered, so the first notification
            // holds the value at creation time.
            ReadInitialValue(context, handle, datachangeItem);

            monitoredItem = datachangeItem;


            // Registering by the new id in the base dictionary lets the base modify and delete
            // paths find this item.
            MonMonitoredItems.Add(monitoredItemId, datachangeItem);

            monitoredNode.Add(datachangeItem);

            // The base hook runs first, then the MonitoredItemCreated event, so listeners see a
            // fully registered item.
            OnMonitoredItemCreated(context, handle, datachangeItem);
            MonitoredItemCreated?.Invoke(this, EventArgs.Empty);

            return error;
        }

        /// <summary>
        /// Raised once per successful CreateMonitoredItem with empty arguments.
        /// </summary>
        public event EventHandler MonitoredItemCreated;

        /// <summary>
        /// Raised from the base completion hook of a modify request, after the base handling has
        /// run.
        /// </summary>
        public event EventHandler MonitoredItemModified;

        protected override void OnModifyMonitoredItemsComplete(ServerSystemContext context, IList<IMonitoredItem> monitoredItems)
        {
            base.OnModifyMonitoredItemsComplete(context, monitoredItems);

            MonitoredItemModified?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised after the whole ModifyMonitoredItems call returns from the base class, whatever
        /// the per-item results.
        /// </summary>
        public event EventHandler MonitoredItemsModified;

        public override void ModifyMonitoredItems(
            OperationContext context,
            TimestampsToReturn timestampsToReturn,
            IList<IMonitoredItem> monitoredItems,
            IList<MonitoredItemModifyRequest> itemsToModify,
            IList<ServiceResult> errors,
            IList<MonitoringFilterResult> filterResults)
        {
            base.ModifyMonitoredItems(context, timestampsToReturn, monitoredItems, itemsToModify, errors, filterResults);

            MonitoredItemsModified?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        

        #region AddressSpace

        /// <summary>
        /// Each root is found through a one-point weak path to its manager. Users and Roles share
        /// the security manager path, and only the type filter separates them. Only tags, time
        /// series and expressions pass a variable factory and a browse-properties selector.
        /// </summary>
        public override void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
		{
			var tagsPath = new MonWeakPath(new[]
			{
				new MonWeakPathPoint(MonTagManager.TagsManagerId, MonObjectType.TagsManager)
			});

            var devicesPath = new MonWeakPath(new[]
            {
                new MonWeakPathPoint(MonDeviceManager.DeviceManagerId, MonObjectType.DeviceManager)
            });

            var securityPath = new MonWeakPath(new[]
            {
                new MonWeakPathPoint(MonSecurityManager.SecurityManagerId, MonObjectType.SecurityManager)
            });

            var seriesPath = new MonWeakPath(new[]
            {
				new MonWeakPathPoint(MonTimeSeriesManager.TimeSeriesManagerId, MonObjectType.TimeSeriesManager)
			});

			var storesPath = new MonWeakPath(new[]
			{
				new MonWeakPathPoint(MonStoreManager.StoreManagerId, MonObjectType.StoreManager)
			});

			var expressionsPath = new MonWeakPath(new[]
			{
                new MonWeakPathPoint(MonScriptManager.ScriptManagerId, MonObjectType.ScriptManager)
            });

            // Held for the whole build because every root and its subtree is added to
            // PredefinedNodes.
            lock (Lock)
            {
	            this._rootTagsFolder = this
		            .CreateRootGroup<MonRuntimeTagGroup, MonRuntimeTag>("Tags", tagsPath, externalReferences,
                        this.CreateUaTag, x => x.BrowseTagGroupProperties);
                

				this._rootDeviceFolder = this
                    .CreateRootGroup<IMonRuntimeOpcUaOrganize, IMonRuntimeDeviceBase>("Devices", devicesPath, externalReferences, null, x => true);

				this._userFolder = this
					.CreateRootGroup<MonRuntimeUser, MonRuntimeUser>("Users", securityPath, externalReferences, null, x => true);

				this._roleFolder = this
					.CreateRootGroup<MonRuntimeRole, MonRuntimeRole>("Roles", securityPath, externalReferences, null, x => true);

				this._seriesFolder = this
	                .CreateRootGroup<MonRuntimeTimeSeriesGroup, MonRuntimeTimeSeries>("Time Series", seriesPath, externalReferences,
                        this.CreateUaTimeSeries, x => x.BrowseTimeSeriesGroupProperties);

				this._storesFolder = this
					.CreateRootGroup<IMonRuntimeStoreProvider, IMonRuntimeStoreProvider>("Stores", storesPath, externalReferences, null, x => true);

				this._expressionFolder = this
	                .CreateRootGroup<MonRuntimeExpressionGroup, MonRuntimeExpression>("Expressions", expressionsPath, externalReferences,
                        this.CreateUaExpression, x => x.BrowseExpressionGroupProperties);
			}
        }

        /// <summary>
        /// Builds one root folder. Its node id and browse name are the display name, for example
        /// "Time Series". It is linked both ways with the Objects folder: a forward Organizes
        /// reference goes into externalReferences, and an inverse reference goes on the node.
        /// Organize children and, when a factory is given, variable children are created under it.
        /// Throws SomethingWentWrongException when the manager cannot be found.
        /// </summary>
        private MonOpcUaOrganize<TUnderlyingVariable> CreateRootGroup<TUnderlyingOrganize, TUnderlyingVariable>(
	        string displayName,
	        MonWeakPath managerPath,
	        IDictionary<NodeId, IList<IReference>> externalReferences,
	        Action<NodeState, TUnderlyingVariable, string, string, bool> createVariableAction,
            Func<MonOpcUaNodeManager, bool> browsePropertiesFunc)
	        where TUnderlyingOrganize : IMonRuntimeOpcUaOrganize
	        where TUnderlyingVariable : IMonRuntimeObject
		{
            if (false == this.RuntimeContext.TryFindObject<IMonRuntimeOpcUaOrganize>(managerPath, out var manager))
            {
                throw new SomethingWentWrongException();
            }

            var result = new MonOpcUaOrganize<TUnderlyingVariable>(
                this,
                null,
                manager,
                x => x is TUnderlyingOrganize || x is TUnderlyingVariable,
                createVariableAction,
                browsePropertiesFunc)
			{
                NodeId = new NodeId(displayName, NamespaceIndex),
                BrowseName = new QualifiedName(displayName, NamespaceIndex)
            };
			
			result.DisplayName = new LocalizedText(result.BrowseName.Name);
            result.TypeDefinitionId = ObjectTypeIds.FolderType;

			// The Objects folder entry may already hold references from earlier roots, so the list
			// is reused and created only when missing.
			if (!externalReferences.TryGetValue(ObjectIds.ObjectsFolder, out var subList))
            {
	            subList = externalReferences[ObjectIds.ObjectsFolder] = new List<IReference>();
            }

			subList.Add(new NodeStateReference(ReferenceTypeIds.Organizes, false, result.NodeId));
            result.AddReference(ReferenceTypeIds.Organizes, true, ObjectIds.ObjectsFolder);

			foreach (var child in manager.ChildNodes<TUnderlyingOrganize>())
            {
                // Child ids must be MonTextId, otherwise the cast throws and address-space
                // creation stops.
                MonTextId childId = (MonTextId)child.GetId(MonRuntimeStateType.Known);
                
                // Children are passed false for predefined registration. They are attached with
                // AddChild, and the base AddPredefinedNode on the root walks its children.
                CreateUaHierarchy<TUnderlyingOrganize, TUnderlyingVariable>(result, child, displayName, childId.Text, createVariableAction, browsePropertiesFunc, false);
            }

            if (createVariableAction != null)
            {
	            foreach (var child in manager.ChildNodes<TUnderlyingVariable>())
	            {
                    MonTextId childId = (MonTextId)child.GetId(MonRuntimeStateType.Known);
                    
                    createVariableAction(result, child, displayName, childId.Text, false);
                }
            }

            // Yes, we add organize node to predefined nodes.
			// Sounds weird, but remember that to manage live time of monitored items we need
			// predefined node to be registered in NodeManager::GetManagerHandle,
			// and there is check like: if (!PredefinedNodes.ContainsKey(nodeId)) return null;

			AddPredefinedNode(this.SystemContext, result);

            return result;
        }


        #region Test

        /// <summary>
        /// Handles a change to one of the DataAccess semantic properties. It finds monitored nodes
        /// whose child with the same browse name is this very property, and skips them when the
        /// value is unchanged. For each Value item on a node type that defines that property, it
        /// flags SemanticsChanged and queues a fresh value. For example, EURange on an
        /// AnalogItemState qualifies, but EURange on a TwoStateDiscreteState does not.
        /// </summary>
        private void StdCheckIfSemanticsHaveChanged(ServerSystemContext systemContext, PropertyState property, object newPropertyValue, object previousPropertyValue)
        {
            var parentName = property.BrowseName.Name;

            switch (parentName)
            {
	            case "EURange":
	            case "InstrumentRange":
	            case "EngineeringUnits":
	            case "Title":
	            case "AxisDefinition":
	            case "FalseState":
	            case "TrueState":
	            case "EnumStrings":
	            case "XAxisDefinition":
	            case "YAxisDefinition":
	            case "ZAxisDefinition":
		            break;

	            default:
		            // Any other property name can never affect semantics, so no monitored node is
		            // scanned.
		            return;
            }

            // Names shared by every array item type, from ArrayItemState through the Y, XY, image,
            // cube and N-dimension variants.
            var arrayCommon =
                parentName == "InstrumentRange" ||
                parentName == "EURange" ||
                parentName == "EngineeringUnits" ||
                parentName == "Title";

            foreach (var monitoredNode in MonitoredNodes.Values)
            {
	            var child = monitoredNode.Node.FindChild(systemContext, property.BrowseName);

	            // Matching by both browse name and NodeId ensures the change belongs to this
	            // node's own property, not a same-named property elsewhere.
	            if (child == null || child.NodeId != property.NodeId) continue;

                if (Opc.Ua.Utils.IsEqual(newPropertyValue, previousPropertyValue)) continue;


                foreach (var item in monitoredNode.DataChangeMonitoredItems)
                {
                    if (item.AttributeId == Attributes.Value)
                    {
                        var node = monitoredNode.Node;

                        bool inScope =
                            (node is AnalogItemState && (parentName == "EURange" || parentName == "EngineeringUnits")) ||
                            (node is TwoStateDiscreteState && (parentName == "FalseState" || parentName == "TrueState")) ||
                            (node is MultiStateDiscreteState && parentName == "EnumStrings") ||
                            (node is ArrayItemState && arrayCommon) ||
                            ((node is YArrayItemState || node is XYArrayItemState) &&
                                (arrayCommon || parentName == "XAxisDefinition")) ||
                            (node is ImageItemState &&
                                (arrayCommon || parentName == "XAxisDefinition" || parentName == "YAxisDefinition")) ||
                            (node is CubeItemState &&
                                (arrayCommon || parentName == "XAxisDefinition" || parentName == "YAxisDefinition" || parentName == "ZAxisDefinition")) ||
                            (node is NDimensionArrayItemState && (arrayCommon || parentName == "AxisDefinition"));

                        if (inScope)
                        {
                            item.SetSemanticsChanged();

                            // The value is read fresh with the item's index range and stamped with
                            // the current UTC server time, then queued with Good status.
                            var dataValue = new DataValue
                            {
                                ServerTimestamp = DateTime.UtcNow
                            };

                            monitoredNode.Node.ReadAttribute(
                                systemContext,
                                Attributes.Value,
                                item.IndexRange,
                                null,
                                dataValue);

                            item.QueueValue(dataValue, ServiceResult.Good, true);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Writes values with an optional transaction. A first pass under Lock finds any target
        /// that is a property whose runtime object requires a commit, and takes the context from
        /// its owner's creator. When several such targets exist, the context of the last one found
        /// is used. That context's SyncRoot is then taken without waiting. The write is refused
        /// while another holder has it or while the undo stack already has entries. After the
        /// standard write, the changes are committed, or undone when the commit fails.
        /// </summary>
        public override void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors)
        {
	        bool hasTransactions = false, sync = false;

            IMonContext ctx = null;

	        try
	        {
		        lock (Lock)
		        {
			        foreach (var node in nodesToWrite)
			        {
				        var handle = GetManagerHandle(node.NodeId) as NodeHandle;
				        
				        if (handle != null)
				        {
					        if (handle.Node is MonOpcUaObjectProperty property)
					        {
						        var runtimeProperty = property.RuntimeObject;

						        if (runtimeProperty.CommitIsRequired)
						        {
							        ctx = ((IMonContextDependent)runtimeProperty.Owner.GetCreator()).Context;

							        hasTransactions = true;
						        }
					        }
				        }
			        }
				}

		        if (hasTransactions)
		        {
			        // TryEnter returns at once, so a busy context makes the write fail with
			        // BadInternalError instead of blocking the client.
			        if (false == Monitor.TryEnter(ctx.SyncRoot))
			        {
				        throw new ServiceResultException(
					        StatusCodes.BadInternalError,
					        Resources.Error_ServerHasUncommittedChangesTryAgainLater);
			        }

			        // Recorded only after the monitor is owned, so the finally block exits only a
			        // monitor this call entered.
			        sync = true;

			        // Pending undo entries would be committed along with this write's changes, so
			        // the write is refused until they are resolved.
			        if (ctx.ChangeTracker.UndoStack.Any())
			        {
						throw new ServiceResultException(
							StatusCodes.BadInternalError,
							Resources.Error_ServerHasUncommittedChangesTryAgainLater);
					}
		        }

                // Per-node results go into errors, which WritingCompleted later reports.
                StdWrite(context, nodesToWrite, errors);

		        try
		        {
			        // ctx is null when no target needed a commit, and the commit is then skipped.
			        ctx?.ChangeTracker.CommitChanges();
		        }
		        catch (Exception e)
		        {
			        //reset runtimeContext
			        ctx?.ChangeTracker.UndoAllInternal(true, false);

			        throw new ServiceResultException(StatusCodes.BadInternalError, e.Message);
		        }
		    }
	        finally
	        {
				if (sync)
				{
					Monitor.Exit(ctx.SyncRoot);
				}
			}


	        // Runs outside the try, so listeners are told only when the write and commit did not
	        // throw.
	        this.WritingCompleted?.Invoke(this, new MonOpcUaWritingCompletedArgs(
		        nodesToWrite.Select(x => x.NodeId),
		        nodesToWrite.Select(x => x.Value),
		        errors.Select(x => x)));
        }

        #endregion AddressSpace



        #region Runtime Stuff

        // Errors that come from here will be thrown before
        // using them in OPC UA NM
        // However they still need some error handling.
        private MonOpcUaPropertyAccessMode GetActualPropertyAccessMode()
		{
			RuntimeContext.TryFindObject<MonRuntimeOpcUaManager>(MonPathUtils.GetOpcUaManagerWeakPath(), out var manager);

			manager.GetKnownState(MonRuntimeStateType.Known, out MonOpcUaManagerPrototype prototype);
			switch (prototype.ServerObjectsAccessMode)
			{
				case MonServerObjectsAccessMode.None:
					throw new NotSupportedException();
				case MonServerObjectsAccessMode.ReadOnly:
					return MonOpcUaPropertyAccessMode.ReadOnly;
				case MonServerObjectsAccessMode.ReadWrite:
					return MonOpcUaPropertyAccessMode.Custom;
				default:
					throw new ArgumentOutOfRangeException();
			}

		}

		/// <summary>
		/// Adds one property node per runtime property under node. Each node id is nodePath plus
		/// "._" plus the property name, for example "Tags.Line1._Description". Properties without
		/// CheckGlobalAccess always get Custom access. Properties with it get the server-wide mode,
		/// or are left out when that mode is None.
		/// </summary>
		private void CreateOpcUaProperties(IMonRuntimeObject owner, NodeState node, string nodePath)
		{
			// Materialised once because the list is filtered twice below.
			var properties = owner.GetProperties().ToArray();

			// Standard properties.

			foreach (var property in properties.Where(x => x.CheckGlobalAccess == false))
			{
				CreateUaProperty(
					node,
					property,
					nodePath,
					"_" + property.Name,
					MonOpcUaPropertyAccessMode.Custom,
					false
				);
			}

			// Server objects properties.

			try
			{
				// Evaluated before the loop, so a None setting throws before any global-access
				// property is created and none of them appear.
				var commonAccess =
					GetActualPropertyAccessMode();

				foreach (var property in properties.Where(x => x.CheckGlobalAccess))
				{
					var accessMode = property.CheckGlobalAccess
						? commonAccess
						: MonOpcUaPropertyAccessMode.ReadOnly;

					CreateUaProperty(
						node,
						property,
						nodePath,
						"_" + property.Name,
						accessMode,
						false
					);
				}
			}
			catch (NotSupportedException)
			{
				// Server objects are not included.
			}
		}

        #endregion Runtime Stuff



        /// <summary>
        /// Builds the node for one organize object and its subtree. The node id is pathPrefix plus
        /// "." plus nodeId, for example "Tags" and "Line1" give "Tags.Line1", and a subgroup
        /// "Motor" gives "Tags.Line1.Motor". Structure organizes use BaseObjectType and all others
        /// use FolderType. Nested groups and variables are built before the node is attached to its
        /// parent. The node is registered as predefined only when asked. Lock is re-entrant, so the
        /// recursive calls can take it again.
        /// </summary>
        public void CreateUaHierarchy<TUnderlyingOrganize, TUnderlyingVariable>(
			NodeState parent,
			TUnderlyingOrganize group,
			string pathPrefix,
			string nodeId,
            Action<NodeState, TUnderlyingVariable, string, string, bool> createVariableAction,
            Func<MonOpcUaNodeManager, bool> browsePropertiesFunc,
			bool addToPredefinedNodes = true)
	        where TUnderlyingOrganize : IMonRuntimeOpcUaOrganize
			where TUnderlyingVariable : IMonRuntimeObject
		{
			if (parent == null) { throw new ArgumentNullException(nameof(parent)); }
			if (group == null) { throw new ArgumentNullException(nameof(group)); }
			if (pathPrefix == null) { throw new ArgumentNullException(nameof(pathPrefix)); }
			if (nodeId == null) { throw new ArgumentNullException(nameof(nodeId)); }
			
			var nodePath = pathPrefix + "." + nodeId;

			lock (Lock)
			{
				var newNode = new MonOpcUaOrganize<TUnderlyingVariable>(
                    this,
                    parent,
                    group,
                    null,
					createVariableAction,
					browsePropertiesFunc)
				{
					NodeId = new NodeId(nodePath, NamespaceIndex),
					BrowseName = new QualifiedName(nodeId, NamespaceIndex)
				};


				newNode.DisplayName = new LocalizedText(newNode.BrowseName.Name);

				if (group.OrganizeType == MonOpcUaOrganizeType.Structure)
				{
					newNode.TypeDefinitionId = ObjectTypeIds.BaseObjectType;
				}
				else
				{
					newNode.TypeDefinitionId = ObjectTypeIds.FolderType;
				}

				newNode.ReferenceTypeId = ReferenceTypeIds.Organizes;

				foreach (var subgroup in group.ChildNodes<IMonRuntimeOpcUaOrganize>())
				{
					// Subgroup names come from ToString of the id, whereas variables and top-level
					// groups use MonTextId.Text.
					var newName = subgroup.GetId(MonRuntimeStateType.Known).ToString();

                    CreateUaHierarchy<IMonRuntimeOpcUaOrganize, TUnderlyingVariable>(
                        newNode,
                        subgroup,
                        nodePath,
                        newName,
                        createVariableAction,
                        browsePropertiesFunc,
                        false);
                }

                if (createVariableAction != null)
                {
	                foreach (var variable in group.ChildNodes<TUnderlyingVariable>())
	                {
		                MonTextId textId = (MonTextId)variable.GetId(MonRuntimeStateType.Known);
		                
		                createVariableAction(
			                newNode,
			                variable,
			                nodePath,
			                textId.Text,
			                false
			            );
	                }
                }


                // Properties are built after children, so a property and a child with the same
                // final id would collide; the underscore prefix on property names keeps them
                // distinct in practice.
                CreateOpcUaProperties(group, newNode, nodePath);
                
                parent.AddChild(newNode);

                if (addToPredefinedNodes)
                {
                    AddPredefinedNode(SystemContext, newNode);
                }
            }
		}


		/// <summary>
		/// Creates one variable node through the given factory and gives it the id pathPrefix plus
		/// "." plus nodeId. It adds property nodes for runtime objects, then attaches the node to
		/// its parent. When monitored items already exist for this node id, for instance after a
		/// node with the same id was deleted and is being built again, they are moved onto the new
		/// instance and each gets the current value queued. The node is registered as predefined
		/// only when asked.
		/// </summary>
		public void CreateUaValueInstance<TResult, TUnderlyingVariable>(
            Func<MonOpcUaNodeManager, NodeState, TUnderlyingVariable, bool, string, TResult> createInstance,
			NodeState									parent,
			TUnderlyingVariable							underlyingVariable,
			string										pathPrefix,
			string										nodeId,
			bool										addToPredefinedNodes = true)
			where TResult : BaseDataVariableState, IMonOpcUaVariable
		{
			if (parent == null) { throw new ArgumentNullException(nameof(parent)); }
			if (underlyingVariable == null) { throw new ArgumentNullException(nameof(underlyingVariable)); }
			if (pathPrefix == null) { throw new ArgumentNullException(nameof(pathPrefix)); }
			if (nodeId == null) { throw new ArgumentNullException(nameof(nodeId)); }

			lock (Lock)
			{
				var hasBrowseFlag = false;

				var node = createInstance(this, parent, underlyingVariable, hasBrowseFlag, pathPrefix);

				node.NodeId = new NodeId(pathPrefix + "." + nodeId, NamespaceIndex);
				node.BrowseName = new QualifiedName(nodeId, NamespaceIndex);
                node.DisplayName = new LocalizedText(node.BrowseName.Name);

				// Lets the created node refresh its attributes from the underlying object before
				// properties are read or the node is exposed.
				node.UpdateAttributes(this.SystemContext);

				var nodePath = pathPrefix + "." + nodeId;

				if (underlyingVariable is IMonRuntimeObject runtimeObject)
				{
					CreateOpcUaProperties(runtimeObject, node, nodePath);
				}

                if (hasBrowseFlag) return;
                
                parent.AddChild(node);

                if (MonMonitoredNodes.TryGetValue(node.NodeId, out var monitoredNode))
                {
                    // Copied into a list because Remove changes the collection being read.
                    var monitoredItems = new List<MonitoredItem>(monitoredNode.DataChangeMonitoredItems);

                    foreach (var monitoredItem in monitoredItems)
                    {
                        // Items are detached first and re-attached after Node is replaced, so each
                        // is bound to the new instance, not the stale one.
                        monitoredNode.Remove(monitoredItem);
                    }

                    monitoredNode.Node = node;

                    foreach (var monitoredItem in monitoredItems)
                    {
                        monitoredNode.Add(monitoredItem);

                        // node doesn't know about added items. doing this.

                        monitoredNode.QueueValue(this.SystemContext, node, monitoredItem);
                    }
                }

                if (addToPredefinedNodes)
                {
	                AddPredefinedNode(SystemContext, node);
                }
            }

            
        }

		/// <summary>
		/// Factory adapter matching the createVariableAction delegate used by the Tags root and its
		/// groups.
		/// </summary>
		public void CreateUaTag(NodeState parent, MonRuntimeTag runtimeTag, string pathPrefix, string nodeId, bool addToPredefinedNodes = true)
        {
			this.CreateUaValueInstance<MonOpcUaTagVariable, MonRuntimeTag>(
				(m, p, o, h, path) => new MonOpcUaTagVariable(m, p, o),
                parent, runtimeTag, pathPrefix, nodeId, addToPredefinedNodes);
        }

        /// <summary>
        /// Factory adapter for time-series variables, used by the Time Series root and its groups.
        /// </summary>
        public void CreateUaTimeSeries(NodeState parent, MonRuntimeTimeSeries runtimeTimeSeries, string pathPrefix, string nodeId, bool addToPredefinedNodes = true)
        {
	        this.CreateUaValueInstance<MonOpcUaTimeSeriesVariable, MonRuntimeTimeSeries>(
		        (m, p, o, h, path) => new MonOpcUaTimeSeriesVariable(m, p, o),
		        parent, runtimeTimeSeries, pathPrefix, nodeId, addToPredefinedNodes);
        }

        /// <summary>
        /// Factory adapter for expressions. Unlike the tag and time-series adapters, it passes the
        /// path prefix to the variable constructor.
        /// </summary>
        public void CreateUaExpression(
			NodeState parent,
			MonRuntimeExpression expression,
			string pathPrefix,
			string nodeId,
			bool addToPredefinedNodes = true)
        {
			this.CreateUaValueInstance<MonOpcUaExpressionVariable, MonRuntimeExpression>(
                (m, p, o, h, path) => new MonOpcUaExpressionVariable(m, p, o, path),
                parent, expression, pathPrefix, nodeId, addToPredefinedNodes);
        }

		/// <summary>
		/// Creates a property node with the given access mode. The mode is captured by the factory
		/// lambda because CreateUaValueInstance has no parameter for it.
		/// </summary>
		public void CreateUaProperty(
			NodeState									parent,
			MonRuntimeObjectProperty					property,
			string										pathPrefix,
			string										nodeId,
			MonOpcUaPropertyAccessMode					accessMode,
            bool										addToPredefinedNodes = true)
		{
			this.CreateUaValueInstance<MonOpcUaObjectProperty, MonRuntimeObjectProperty>(
				(m, p, o, h, path) => new MonOpcUaObjectProperty(m, p, o, accessMode),
				parent, property, pathPrefix, nodeId, addToPredefinedNodes);
		}

		/// <summary>
		/// Marks the node BadObjectDeleted and clears its change masks, including children, before
		/// deleting it. Subscribers are informed of the status before the node leaves the address
		/// space through the base DeleteNode by id.
		/// </summary>
		public void DeleteNode(NodeState node)
        {
            if (node == null) { throw new ArgumentNullException(nameof(node)); }

            lock (Lock)
            {
                // Uses local time for the status timestamp.
                node.SetStatusCode(SystemContext, (uint)StatusCodes.BadObjectDeleted, DateTime.Now);
                node.ClearChangeMasks(SystemContext, true);

                node.Delete(SystemContext);

                DeleteNode(SystemContext, node.NodeId);
            }
        }

		/// <summary>
		/// Looks only in PredefinedNodes, so a node never registered there is reported as missing.
		/// </summary>
		public bool TryGetNodeState(NodeId nodeId, out NodeState nodeState)
		{
			lock (Lock) { return PredefinedNodes.TryGetValue(nodeId, out nodeState); }
		}

		/// <summary>
		/// Builds the tag-group path text. A group that is not a MonTagGroup yields just "Tags". A
		/// MonTagGroup yields "Tags." followed by its dot-joined obvious path.
		/// </summary>
		public static string GetGroupPathHelper(IMonTagGroup /* ! Not MonRuntimeTagGroup ! */ group)
        {
            if (group == null) { throw new ArgumentNullException(nameof(group)); }

            var result = "Tags";

            if (group is MonTagGroup mtg)
            {
                result += "."  + MonPathUtils.GetTagGroupObviousPath(mtg, ".");
            }

            return result;
        }

		/// <summary>
		/// Public entry so other types can register nodes they build; it goes through the
		/// overridden AddPredefinedNode and is counted by the reporter.
		/// </summary>
		public void AddPredefinedNodePublic(NodeState node)
		{
			AddPredefinedNode(SystemContext, node);
		}

		/// <summary>
		/// Every registration, including the recursive ones the base performs for children,
		/// advances the active progress reporter.
		/// </summary>
		protected override void AddPredefinedNode(ISystemContext context, NodeState node)
		{
			base.AddPredefinedNode(context, node);

			_reporter?.UpdateOperationCount();
		}

		/// <summary>
		/// Removals are counted the same way as additions.
		/// </summary>
		protected override void RemovePredefinedNode(ISystemContext context, NodeState node, List<LocalReference> referencesToRemove)
		{
			base.RemovePredefinedNode(context, node, referencesToRemove);

			_reporter?.UpdateOperationCount();
		}

		/// <summary>
		/// Meant for a using block; disposing the returned scope detaches the reporter.
		/// </summary>
		public IDisposable BeginProgressInform(MonProgressReporter reporter)
		{
			return new MonProgressReporterObject(this, reporter);
		}


        #region Helpers

        /// <summary>
        /// Resolves the OPC UA manager and reads its known state on every access, with no caching.
        /// Each Browse* flag below therefore reflects the current configuration. Throws
        /// SomethingWentWrongException when the manager is not registered.
        /// </summary>
        public MonOpcUaManagerPrototype OpcUaManagerPrototype
        {
            get
            {
                if (!RuntimeContext.TryFindObject<MonRuntimeOpcUaManager>(MonPathUtils.GetOpcUaManagerWeakPath(), out var manager))
                {
                    throw new SomethingWentWrongException(
                        string.Format(
                            Resources.Error_MonRuntimeOpcUaManager_RegisteredCore_CreateBeforeUsing,
                            "MonOpcUaManager",
                            "MonRuntimeOpcUaManager"
	                    )
                    );
                }

                manager.GetKnownState(MonRuntimeStateType.Known, out MonOpcUaManagerPrototype result);
                return result;
            }
        }

        /// <summary>
        /// The group-level flags are passed as browsePropertiesFunc when the Tags, Time Series and
        /// Expressions roots are built.
        /// </summary>
        public bool BrowseTagProperties => OpcUaManagerPrototype.BrowseTagProperties;

        public bool BrowseTagGroupProperties => OpcUaManagerPrototype.BrowseTagGroupProperties;

        public bool BrowseTimeSeriesProperties => OpcUaManagerPrototype.BrowseTimeSeriesProperties;

        public bool BrowseTimeSeriesGroupProperties => OpcUaManagerPrototype.BrowseTimeSeriesGroupProperties;

        public bool BrowseExpressionProperties => OpcUaManagerPrototype.BrowseExpressionProperties;

        public bool BrowseExpressionGroupProperties => OpcUaManagerPrototype.BrowseExpressionGroupProperties;

        #endregion Helpers

        #region History

        public MonRuntimeContext RuntimeContext { get; }

        /// <summary>
        /// Only raw reads are served. A modified read fails the whole call with BadNotSupported
        /// before any node is processed.
        /// </summary>
        protected override void HistoryReadRawModified(ServerSystemContext context,
            ReadRawModifiedDetails details, 
            TimestampsToReturn timestampsToReturn,
            IList<HistoryReadValueId> nodesToRead, 
            IList<HistoryReadResult> results, 
            IList<ServiceResult> errors, 
            List<NodeHandle> nodesToProcess, 
            IDictionary<NodeId, NodeState> cache)
        {
	        if (details.IsReadModified)
	        {
                throw new ServiceResultException(StatusCodes.BadNotSupported);
            }

            ReadHistoryCore(context, nodesToRead, results, errors, nodesToProcess, details);
        }

        /// <summary>
        /// Processed reads go through the same core as raw reads. The aggregate calculators are
        /// built in ReadHistoryCore from these details.
        /// </summary>
        protected override void HistoryReadProcessed(ServerSystemContext context,
            ReadProcessedDetails details,
            TimestampsToReturn timestampsToReturn,
            IList<HistoryReadValueId> nodesToRead,
            IList<HistoryReadResult> results,
            IList<ServiceResult> errors,
            List<NodeHandle> nodesToProcess,
            IDictionary<NodeId, NodeState> cache)
		{
            ReadHistoryCore(context, nodesToRead, results, errors, nodesToProcess, details);
        }

        /// <summary>
        /// Public views of the base class dictionaries, used here by CreateMonitoredItem and
        /// CreateUaValueInstance.
        /// </summary>
        public Dictionary<uint, IDataChangeMonitoredItem> MonMonitoredItems => MonitoredItems;

        public Dictionary<NodeId, MonitoredNode2> MonMonitoredNodes => MonitoredNodes;

        /// <summary>
        /// Checks each handle and writes a status into errors for rejected nodes. Checks cover
        /// historian enabled, read rights, user access, aggregate support and a parseable
        /// continuation point. Accepted nodes have their error slot cleared to null. The returned
        /// query is lazy: it selects nodes whose slot is null when enumerated, attaches each one's
        /// calculator and parsed continuation point, and groups them by historian, so each
        /// historian gets one batch.
        /// </summary>
        IEnumerable<
            IGrouping<
                IMonRuntimeHistorian,
                (int Index, IMonHistoryItemInfoProvider HistoryItem, IAggregateCalculator Calculator, MonHistoryContinuePoint ContinuePoint)>>
            FilterNodesAndGroupByHistorian(
                ServerSystemContext context,
                List<NodeHandle> nodesToProcess,
                IList<ServiceResult> errors,
                IList<HistoryReadValueId> nodesToRead,
                IList<IAggregateCalculator> calculators)
        {
            if (nodesToProcess == null)
            {
                return Array.Empty<
                    IGrouping<
                        IMonRuntimeHistorian,
                        (int Index, IMonHistoryItemInfoProvider HistoryItem,
                            IAggregateCalculator Calculator, MonHistoryContinuePoint ContinuePoint)>>();
            }

            var continuePoints = new MonHistoryContinuePoint[nodesToRead.Count];

            foreach (var item in nodesToProcess)
            {
                var historyHandleIndex = item.Index;
                // Processed reads supply one calculator per requested node, in request order, so
                // the node index selects that node's aggregate.
                var calculator = calculators?[historyHandleIndex];

                if (!(item.Node is IMonOpcUaVariable opcUaVariable))
                {
                    continue;
                }

                if (!(opcUaVariable.UnknownRuntimeObject is IMonHistoryItemInfoProvider historyItem))
                {
                    continue;
                }

                IMonHistoryItemInfo historyItemInfo = historyItem.Info;
                if (historyItemInfo.Historian == null || !historyItemInfo.Historian.HistorianCapabilities.CanReadHistory)
                {
                    continue;
                }

                if (!historyItemInfo.Historian.IsEnabled)
                {
                    // A disabled historian reports BadNoCommunication for this node only, and
                    // other nodes still proceed.
                    errors[historyHandleIndex] = StatusCodes.BadNoCommunication;
                    continue;
                }

                if (!historyItemInfo.HistoryAccess.HasFlag(MonHistoryAccessRights.Read))
                {
                    errors[historyHandleIndex] = StatusCodes.BadNotReadable;
                    continue;
                }

                var userIdentity = context?.OperationContext?.UserIdentity;

                if (MonOpcUaClientAccessUtils.ClientAccessChecksRequired(RuntimeContext, userIdentity, out var user))
                {
                    if (MonOpcUaClientAccessUtils.AccessIsDenied(user, opcUaVariable, MonOpcUaClientAccessUtils.MonOpcUaClientOpType.ReadHistory))
                    {
                        errors[historyHandleIndex] = StatusCodes.BadUserAccessDenied;
                        continue;
                    }
                }

                // A processed read whose aggregate produced no calculator gets
                // BadAggregateNotSupported. Raw reads pass null calculators and skip this check.
                if (calculators != null && calculator == null)
                {
                    errors[historyHandleIndex] = StatusCodes.BadAggregateNotSupported;
                    continue;
                }

                if (historyItemInfo.HistoryAddress == null)
                {
                    continue;
                }
                var bytes = nodesToRead[historyHandleIndex]?.ContinuationPoint;
                if (bytes != null)
                {
                    try
                    {
                        // Parsed continuation points are stored by node index and travel with the
                        // item to the historian.
                        continuePoints[historyHandleIndex] = MonHistoryContinuePoint.FromBytes(bytes);
                    }
                    catch
                    {
                        errors[historyHandleIndex] = StatusCodes.BadContinuationPointInvalid;
                        continue;
                    }
                }
                // Clearing the slot is what admits the node to the grouping below.
                errors[historyHandleIndex] = null;
            }

            return nodesToProcess
                .Select(h => (h.Index, (IMonHistoryItemInfoProvider)((IMonOpcUaVariable)h.Node).UnknownRuntimeObject))
                .Where(item => errors[item.Index] == null)
                .Select(item => (item.Index, HistoryItem: item.Item2, Calculator: calculators?[item.Index], continuePoints[item.Index]))
                .GroupBy(g => g.HistoryItem.Info.Historian);
        }

        /// <summary>
        /// Rejects the whole request with BadInvalidArgument when its time range exceeds
        /// MaxHistoryTimeDomain minutes. For example, a two-hour range is 120 minutes, which fails
        /// a limit of 60. A limit of zero or less, or an open start or end, skips the check.
        /// </summary>
        private void ValidateHistoryTimeDomain(MonReadHistoryParameters @params)
        {
	        var maxSpan = RuntimeContext.OpcUaManager.MaxHistoryTimeDomain;

	        if (maxSpan > 0 && @params.StartTime != null && @params.EndTime != null)
            {
				if ((@params.EndTime.Value - @params.StartTime.Value).TotalMinutes > maxSpan)
				{
					throw new ServiceResultException(StatusCodes.BadInvalidArgument);
				}
            }
		}

        /// <summary>
        /// Runs a raw or processed history read. It builds the read parameters and per-historian
        /// groups, then checks the time range. Each historian's read is started under the runtime
        /// sync root. The method then waits up to the operation timeout for every group to produce
        /// a result. Finished groups fill HistoryData and statuses. Groups still running get
        /// GoodNonCriticalTimeout and a continuation point, so the client can ask again.
        /// </summary>
        private void ReadHistoryCore(
            ServerSystemContext context,
            IList<HistoryReadValueId> nodesToRead,
            IList<HistoryReadResult> results,
            IList<ServiceResult> errors,
            List<NodeHandle> nodesToProcess,
            HistoryReadDetails details)
        {
			#region Init

			// Timeout for a full read operation.
            int timeToWait = MonOpcUaUtils.GetOperationTimeoutMillis(context);

            using (CancellationTokenSource src = new CancellationTokenSource())
			{
				MonReadHistoryParameters param;
				IEnumerable<IGrouping<IMonRuntimeHistorian, (int Index, IMonHistoryItemInfoProvider HistoryItem, IAggregateCalculator Calculator, MonHistoryContinuePoint ContinuePoint)>> group;

                var rawModified = details as ReadRawModifiedDetails;

                if (rawModified != null)
                {
                    group = FilterNodesAndGroupByHistorian(context, nodesToProcess, errors, nodesToRead, null);

                    param = MonReadHistoryParameters.Create(
	                    rawModified.StartTime,
                        rawModified.EndTime,
                        rawModified.NumValuesPerNode,
                        rawModified.ReturnBounds,
                        null,
                        src.Token);
                }
                else
                {
                    if (details is ReadProcessedDetails processed)
                    {
		                var min = RuntimeContext.OpcUaManager.MinHistoryProcessingInterval;
		                // For example, a minimum of 1000 ms rejects a 500 ms request. A zero
		                // interval is also rejected while a minimum is set.
		                if (min > 0 && processed.ProcessingInterval < min)
		                {
			                throw new ServiceResultException(StatusCodes.BadInvalidArgument);
		                }

		                // A zero or negative interval becomes null in the read parameters.
		                var processingInterval =
		                    processed.ProcessingInterval > 0 ? processed.ProcessingInterval : (double?)null;

                        var calculators = new List<IAggregateCalculator>();

                        // Every calculator shares the server's default aggregate configuration and
                        // the request's time range and interval.
                        var defaultConfiguration = this.Server.AggregateManager.GetDefaultConfiguration(null);
                        foreach (var aggregate in processed.AggregateType)
                        {
                            var calculator = this.Server.AggregateManager.CreateCalculator(
								aggregate,
                                processed.StartTime,
                                processed.EndTime,
                                processed.ProcessingInterval,
                                false,
                                defaultConfiguration);
                            
                            calculators.Add(calculator);
                        }

                        group = FilterNodesAndGroupByHistorian(context, nodesToProcess, errors, nodesToRead, calculators);

		                param = MonReadHistoryParameters.Create(
                            processed.StartTime,
                            processed.EndTime,
                            0,
                            false,
							processingInterval,
                            src.Token);
                    }
                    else
                    {
                        throw new ArgumentException(nameof(details));
                    }
                }

				#endregion Init

				#region History > Process

				ValidateHistoryTimeDomain(param);

				var groups = new List<MonReadHistoryGroupBase>();

				// Because the grouping query is lazy, the per-node filtering also runs here,
				// inside the runtime sync root.
				lock (RuntimeContext.SyncRoot)
				{
					foreach (var item in group)
					{
						// A historian may split its batch into several groups, and each is awaited
						// separately.
						var newGroups = item.Key.BeginHistoryRead(param, item);
						groups.AddRange(newGroups);
					}
				}

                #endregion History Read Request

                #region Wait
                
                // Passes the timeout and the condition that every group has a Result. Groups still
                // without one afterwards are treated as timed out.
                BriretecUtils.SleepUtils(() => timeToWait, () => groups.All(x => x.Result != null));

                var success = new List<MonReadHistoryGroupBase>();
                var timedout = new List<MonReadHistoryGroupBase>();

                foreach (var item in groups)
                {
	                if (item.Result == null)
	                {
		                timedout.Add(item);
	                }
	                else
	                {
                        success.Add(item);
	                }
                }

				#endregion Wait

				#region Operation success

				foreach (var item in success)
                {
	                foreach (var opcIndex in item.OpcIndexToRead)
	                {
		                // A group error is applied to every node index in that group.
		                if (item.Result.HasError)
		                {
                            var error = item.Result.Error;
			                switch (error)
			                {
				                // Expired demo period, uninitialised historian and any other error
				                // map to BadLicenseExpired, BadInvalidState and BadUnexpectedError
				                // respectively.
				                case MonDemoPeriodExpiredException _:
                                    errors[opcIndex] = StatusCodes.BadLicenseExpired;
                                    break;
				                case MonUninitializedHistorianException _:
					                errors[opcIndex] = StatusCodes.BadInvalidState;
					                break;
				                default:
					                errors[opcIndex] = StatusCodes.BadUnexpectedError;
					                break;
			                }

			                continue;
		                }

		                if (item.Result.TryGetData(opcIndex, out var data))
		                {
			                if (data.HasValues)
			                {
				                results[opcIndex].HistoryData = new ExtensionObject(data.GetHistory());

				                errors[opcIndex] = ServiceResult.Good;
                                // StartFrom is present when more data remains; its bytes become
                                // the continuation point the client sends back.
                                results[opcIndex].ContinuationPoint = data.StartFrom?.ToBytes();
			                }
			                else
			                {
                                errors[opcIndex] = StatusCodes.GoodNoData;
                            }
		                }
		                else
		                {
							errors[opcIndex] = StatusCodes.GoodNoData;
						}
	                }
                }

				#endregion Operation success

				#region Operation timeout

				// Built from the left bound of the requested range in the Left stage, so a retry
				// starts the read from the beginning.
				var continuePoint = new MonHistoryContinuePoint(param.LeftBoundTime, MonReadHistoryStage.Left);

                var bytes = continuePoint.ToBytes();

				foreach (var item in timedout)
                {
	                foreach (var opcIndex in item.OpcIndexToRead)
	                {
		                errors[opcIndex] = StatusCodes.GoodNonCriticalTimeout;
		                // A node that arrived with its own continuation point gets that same point
		                // back, so the retry resumes where the previous call stopped.
		                results[opcIndex].ContinuationPoint = nodesToRead[opcIndex].ContinuationPoint ?? bytes;
	                }
                }

				#endregion Operation timeout

				// Signals the token given to the historians once results are assembled, so reads
				// still running for timed-out groups can stop.
				src.Cancel();
            }
        }

        #endregion
	}
}
