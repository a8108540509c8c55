/*
 * Models an expression script that owns four child collections (linked modules, triggers, and
 * method input and output arguments) plus a few execution settings, on top of the generic script
 * base. Public mutators turn typed objects into parallel ID and stamp arrays, or an index span
 * plus a stamp, and pass them to attribute-marked methods that change the collections. Change
 * notifications reaching the base handler are sorted by which collection sent them and re-raised
 * as one typed event per collection, exposed through the hierarchical-node interfaces. Array
 * properties take snapshots of the collections while holding Context.SyncRoot.
 */
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Method;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Scripts.Validation;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Briretec.Mos.Core.Scripts
{
    [DisplayName("Expression")]
    [MonObjectMetadata(typeof(MonObjectMetadata),
        "ExpressionProperties",
        "ExpressionPropertiesOrder")]
    public sealed class MonExpression : MonScript<IMonExpressionGroup, IMonRuntimeExpression, MonExpressionPrototype>,
        IMonExpression,
        IMonPathObserver,
        IMonModuleHolderInternal,
        IMonHierarchicalNodeInternal<MonStampId, MonLinkedModule>,
        IMonHierarchicalNode<MonLinkedModule>,
        IMonHierarchicalNodeInternal<MonTextId, IMonExpressionTrigger>,
        IMonHierarchicalNode<IMonExpressionTrigger>,
        IMonHierarchicalNodeInternal<MonTextId, IMonMethodInputArgument>,
        IMonHierarchicalNode<IMonMethodInputArgument>,
        IMonHierarchicalNodeInternal<MonTextId, IMonMethodOutputArgument>,
        IMonHierarchicalNode<IMonMethodOutputArgument>
    {
        /// <summary>
        /// Returned by the DefaultDataType override, so an expression whose data type was never set
        /// falls back to Double.
        /// </summary>
        public static readonly MonDataType DEFAULT_EXPRESSION_DATA_TYPE = MonDataType.Double;

        public const string TRIGGER_NAME_TEMPLATE = "t";

        #region Fields

        /// <summary>
        /// Each collection is created in a constructor with this object as owner, and is then only
        /// reached through the members below.
        /// </summary>
        private readonly MonLinkedModuleCollection _modules;
        private readonly MonExpressionTriggerCollection _triggers;
        private readonly MonMethodInputArgumentCollection _methodInputArguments;
        private readonly MonMethodOutputArgumentCollection _methodOutputArguments;

        #endregion Fields

        #region Property ID

        /// <summary>
        /// Overrides of ID, Code, DataType and IsStrict only delegate to the base and exist to
        /// attach permission, caller-access and display attributes; ID also gets the
        /// expression-specific ID validation.
        /// </summary>
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [Category("General")]
        [DisplayName("Name")]
        [Validation.MonExpressionIdValidation]
        public override MonTextId ID
        {
            get => base.ID;
            set => base.ID = value;
        }

        #endregion Property ID

        #region Property Code

        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [Category("Code")]
        [DisplayName("Code")]
        public override string Code
        {
            get => base.Code;
            set => base.Code = value;
        }

        #endregion Property Code

        /// <summary>
        /// Delegates to the base; the override adds the same permission and caller-access
        /// attributes as the Code property, so patching code is checked like setting it.
        /// </summary>
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        public override void UpdateCode(MonCodePatch[] patches)
        {
            base.UpdateCode(patches);
        }

        #region Property DataType

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [Category("General")]
        [DisplayName("Data Type")]
        public override MonDataType DataType
        {
            get => base.DataType;
            set => base.DataType = value;
        }

        #endregion Property DataType

        #region Property IsStrict

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [Category("General")]
        [DisplayName("Strict")]
        public override bool IsStrict
        {
            get => base.IsStrict;
            set => base.IsStrict = value;
        }

        #endregion Property IsStrict

        protected override MonDataType DefaultDataType => DEFAULT_EXPRESSION_DATA_TYPE;

        /// <summary>
        /// Sorts a child change by the identity of the sending collection and re-raises it through
        /// that collection's typed event; a sender that is none of the four owned collections goes
        /// to the base handler. The arguments are cast through object to the typed interface, so an
        /// args object that does not implement it throws InvalidCastException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            //
            // Raised also when MonLinkedModule is changed
            //
            if (ReferenceEquals(sender, _methodOutputArguments))
            {
                RaiseMethodOutputArgumentsChanged((IMonCollectionChangedArgs<IMonMethodOutputArgument>) (object) args);
                return;
            }

            if (ReferenceEquals(sender, _methodInputArguments))
            {
                RaiseMethodInputArgumentsChanged((IMonCollectionChangedArgs<IMonMethodInputArgument>) (object) args);
                return;
            }

            if (ReferenceEquals(sender, _modules))
            {
                RaiseLinkedModulesChanged((IMonCollectionChangedArgs<MonLinkedModule>) (object) args);
                return;
            }

            if (ReferenceEquals(sender, _triggers))
            {
                RaiseTriggersChanged((IMonCollectionChangedArgs<IMonExpressionTrigger>) (object) args);
                return;
            }

            base.ChildItemsChangedCoreHandler(sender, args);
        }

        /// <summary>
        /// Builds a new prototype from this expression and the given settings on each call.
        /// </summary>
        public override MonExpressionPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonExpressionPrototype(this, settings);
        }

        /// <summary>
        /// The runtime counterpart is made by the factory, keyed on the runtime interface and this
        /// concrete type, with this model passed in.
        /// </summary>
        protected override IMonRuntimeExpression GetRuntimeInstanceImpl()
        {
            return MonRuntimeFactory.CreateInstance<IMonRuntimeExpression, MonExpression>(this);
        }

        /// <remarks>
        /// Внимание! Метод может вызываться до завершения конструктора. Множество полей еще не инициализированы.
        /// </remarks>
        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            // The base children come first, then modules, triggers, input arguments and output
            // arguments in that fixed order.
            base.FillChildItems(items);
            items.AddRange(_modules);
            items.AddRange(_triggers);
            items.AddRange(_methodInputArguments);
            items.AddRange(_methodOutputArguments);
        }

        /// <summary>
        /// Explicit implementation that only forwards the flag to the base PathChangedHandler.
        /// </summary>
        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            PathChangedHandler(updateSignal);
        }

        #region Hierarchy - module events

        /// <summary>
        /// Subscribers to the module-level ChildItemsChanged are stored on the private
        /// ModulesChanged event, which ChildItemsChangedCoreHandler raises through
        /// RaiseLinkedModulesChanged.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<MonLinkedModule>> IMonHierarchicalNode<MonLinkedModule>.ChildItemsChanged
        {
            add => ModulesChanged += value;
            remove => ModulesChanged -= value;
        }

        /// <summary>
        /// Gives hierarchy code direct access to the live module collection, keyed by MonStampId,
        /// unlike the other three collections, which are keyed by MonTextId.
        /// </summary>
        IMonObjectCollection<MonStampId, MonLinkedModule> IMonHierarchicalNodeInternal<MonStampId, MonLinkedModule>.Collection
            => _modules;

        private event EventHandler<IMonCollectionChangedArgs<MonLinkedModule>> ModulesChanged;

        private void RaiseLinkedModulesChanged(IMonCollectionChangedArgs<MonLinkedModule> e)
        {
            // The null-conditional invoke makes raising with no subscribers a no-op; the sender is
            // always this expression, not the collection.
            ModulesChanged?.Invoke(this, e);
        }

        #endregion

        #region Hierarchy - expression trigger events

        /// <summary>
        /// Trigger-level ChildItemsChanged subscriptions are routed to the private TriggersChanged
        /// event, raised from ChildItemsChangedCoreHandler.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonExpressionTrigger>> IMonHierarchicalNode<IMonExpressionTrigger>.ChildItemsChanged
        {
            add => TriggersChanged += value;
            remove => TriggersChanged -= value;
        }

        IMonObjectCollection<MonTextId, IMonExpressionTrigger> IMonHierarchicalNodeInternal<MonTextId, IMonExpressionTrigger>.Collection
            => _triggers;

        private event EventHandler<IMonCollectionChangedArgs<IMonExpressionTrigger>> TriggersChanged;

        private void RaiseTriggersChanged(IMonCollectionChangedArgs<IMonExpressionTrigger> e)
        {
            TriggersChanged?.Invoke(this, e);
        }

        #endregion

        #region Hierarchy - method input argument events

        /// <summary>
        /// Input-argument subscriptions are routed to MethodInputArgumentsChanged; the same
        /// add/remove forwarding pattern as for modules and triggers.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonMethodInputArgument>> IMonHierarchicalNode<IMonMethodInputArgument>.ChildItemsChanged
        {
            add => MethodInputArgumentsChanged += value;
            remove => MethodInputArgumentsChanged -= value;
        }

        IMonObjectCollection<MonTextId, IMonMethodInputArgument> IMonHierarchicalNodeInternal<MonTextId, IMonMethodInputArgument>.Collection
            => _methodInputArguments;

        private event EventHandler<IMonCollectionChangedArgs<IMonMethodInputArgument>> MethodInputArgumentsChanged;

        private void RaiseMethodInputArgumentsChanged(IMonCollectionChangedArgs<IMonMethodInputArgument> e)
        {
            MethodInputArgumentsChanged?.Invoke(this, e);
        }

        #endregion

        #region Hierarchy - method output argument events

        /// <summary>
        /// Output-argument subscriptions are routed to MethodOutputArgumentsChanged, which is the
        /// first sender checked in ChildItemsChangedCoreHandler.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonMethodOutputArgument>> IMonHierarchicalNode<IMonMethodOutputArgument>.ChildItemsChanged
        {
            add => MethodOutputArgumentsChanged += value;
            remove => MethodOutputArgumentsChanged -= value;
        }

        IMonObjectCollection<MonTextId, IMonMethodOutputArgument> IMonHierarchicalNodeInternal<MonTextId, IMonMethodOutputArgument>.Collection
            => _methodOutputArguments;

        private event EventHandler<IMonCollectionChangedArgs<IMonMethodOutputArgument>> MethodOutputArgumentsChanged;

        private void RaiseMethodOutputArgumentsChanged(IMonCollectionChangedArgs<IMonMethodOutputArgument> e)
        {
            MethodOutputArgumentsChanged?.Invoke(this, e);
        }

        #endregion

        #region Throw helpers

        /// <summary>
        /// A null id is a caller error and throws ArgumentNullException; a null group collection
        /// means there is nothing to clash with, so it returns silently; an existing id throws
        /// DuplicateIdException carrying the id and a message with its text.
        /// </summary>
        internal static void ThrowIfGroupWithSameIdExists(
            MonTextId id,
            [CanBeNull] IMonObjectCollection<MonTextId, IMonExpressionGroup> groups)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            if (groups == null)
                return;

            if (groups.ContainsId(id))
                throw new DuplicateIdException(
                    string.Format(Resources.Error_MonTag_ThorwIfIdExists_Group_with_same_id___0___already_exists, id.Text),
                    id);
        }

        #endregion

        #region Manage Include Modules

        /// <summary>
        /// Reflection-visible entry for including modules by parallel lists, where ids[i] and
        /// stamps[i] describe the same module.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Include module(s)")]
        private void Include([NotNull] IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            if (ids == null)
                throw new ArgumentNullException(nameof(ids));
            if (stamps == null)
                throw new ArgumentNullException(nameof(stamps));
            // Both lists must have equal length because elements are paired by index; for example
            // 3 IDs with 2 stamps throw before any module is looked up.
            if (ids.Count != stamps.Count)
                throw new ArgumentException(@"Wrong collection size", nameof(ids));

            // The script manager must implement the module hierarchy interface for this cast,
            // otherwise InvalidCastException is thrown; the collection it returns may be null,
            // which the lookup below treats as not found.
            IMonObjectCollection<MonTextId, MonModule> modules =
                ((IMonHierarchicalNodeInternal<MonTextId, MonModule>) Context.ScriptManager).Collection;

            for (int i = 0; i < stamps.Count; i++)
            {
                MonTextId id = ids[i];
                MonObjectStamp stamp = stamps[i];

                // The lookup takes both the ID and the stamp, and a null result fails the whole
                // call with an ArgumentException naming the stamp.
                MonModule module = modules?.GetItemByIdEx(id, stamp);

                if (module == null)
                {
                    throw new ArgumentException(
                        $"{string.Format(Resources.Error_Common_UnableToFoundObjectByStamp, stamp)}");
                }

                ((IMonModuleHolderInternal) this).IncludeInternal(module, MonInstanceOptions.AsNew());
            }
        }

        /// <summary>
        /// Wraps the module in a new linked module bound to this Context and adds it; a second link
        /// to the same module shows up as DuplicateIdException from AddItem and is rethrown as
        /// ArgumentException naming the module ID.
        /// </summary>
        MonLinkedModule IMonModuleHolderInternal.IncludeInternal(MonModule module, MonInstanceOptions options)
        {
            MonLinkedModule linkedModule = new MonLinkedModule(Context, module, options);

            try
            {
                _modules.AddItem(linkedModule);
                return linkedModule;
            }
            catch (DuplicateIdException)
            {
                throw new ArgumentException(
                    string.Format(Resources.Error_MonExpression_ThrowOrAddMany_Module___0___already_added,
                        module.ID.Text));
            }
        }

        /// <summary>
        /// The IDs and stamps are projected in the same element order so the private overload can
        /// pair them by index; a null element throws NullReferenceException inside the projection.
        /// </summary>
        public void Include([NotNull] IList<MonModule> modules)
        {
            if (modules == null)
                throw new ArgumentNullException(nameof(modules));

            var ids = modules.Select(x => x.ID)
                .ToArray();
            var stamps = modules.Select(x => x.Stamp)
                .ToArray();

            Include(ids, stamps);
        }

        #endregion

        #region Manage Exclude Modules

        /// <summary>
        /// Removal goes through the module collection with the ID and stamp pairs; the
        /// null-conditional call makes it a no-op if the collection is null.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Exclude module(s)")]
        private void ExcludeModules(IList<MonStampId> ids, IList<MonObjectStamp> stamps)
        {
            _modules?.RemoveItems(ids, stamps);
        }

        /// <summary>
        /// Mirrors Include: linked modules are split into parallel ID and stamp arrays in list
        /// order before removal.
        /// </summary>
        public void Exclude([NotNull] IList<MonLinkedModule> modules)
        {
            if (modules == null)
                throw new ArgumentNullException(nameof(modules));

            var ids = modules.Select(x => x.ID)
                .ToArray();
            var stamps = modules.Select(x => x.Stamp)
                .ToArray();

            ExcludeModules(ids, stamps);
        }

        #endregion

        #region Manage Clear Modules

        /// <summary>
        /// Clears through the collection using the concurrency check passed in by ClearModules.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Clear modules")]
        private void ClearModulesPrivate(MonConcurrencyCheck check)
        {
            _modules.ClearUtils(check);
        }

        /// <summary>
        /// Count &gt; 0 through the null-conditional is false for both a null and an empty
        /// collection, so in those cases no check is fetched and nothing is cleared; otherwise the
        /// collection's latest concurrency check goes with the clear.
        /// </summary>
        public void ClearModules()
        {
            if (_modules?.Count > 0)
            {
                ClearModulesPrivate(_modules.GetLastConcurrencyCheck());
            }
        }

        #endregion

        #region Property _modules

        [MonChildContainer]
        [JsonProperty(PropertyName = MODULES_ALIAS)]
        [Category("Modules")]
        [DisplayName("Modules")]
        public MonLinkedModule[] Modules
        {
            // The copy is taken under Context.SyncRoot, so callers get an array they can walk
            // without holding the lock while other threads change the collection.
            get
            {
                lock (Context.SyncRoot)
                    return _modules.ToArray();
            }
        }

        /// <summary>
        /// JSON name of the Modules property; TRIGGERS_ALIAS, INPUT_ARGUMENTS_ALIAS and
        /// OUTPUT_ARGUMENTS_ALIAS play the same role for the other collections.
        /// </summary>
        public const string MODULES_ALIAS = "mods";

        #endregion Property _modules

        #region Manage Add Periodic Trigger

        /// <remarks>The method is same to <see cref="MonExpressionHelper.AddPeriodicTrigger"/></remarks>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Add periodic trigger")]
        public MonPeriodicTrigger AddPeriodicTrigger(MonTextId id, uint interval)
        {
            // Public callers always create the trigger as new; other instance options are possible
            // only through the internal variant.
            return AddPeriodicTriggerInternal(id, interval, MonInstanceOptions.AsNew());
        }

        /// <summary>
        /// Builds a periodic trigger with the given interval and adds it; any DuplicateIdException
        /// from AddItem propagates unchanged, because no translation is done here.
        /// </summary>
        internal MonPeriodicTrigger AddPeriodicTriggerInternal(MonTextId id, uint interval, MonInstanceOptions options)
        {
            MonPeriodicTrigger tag = new MonPeriodicTrigger(Context, id, interval, options);
            _triggers.AddItem(tag);
            return tag;
        }

        #endregion

        #region Manage Add Data Trigger

        /// <summary>
        /// Attribute-marked entry for adding a data trigger by weak path; it always uses
        /// new-instance options.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Add data trigger")]
        private MonDataTrigger AddDataTriggerPrivate(MonTextId id, MonWeakPath path)
        {
            return AddDataTriggerInternal(id, path, MonInstanceOptions.AsNew());
        }

        internal MonDataTrigger AddDataTriggerInternal(MonTextId id, MonWeakPath path, MonInstanceOptions options)
        {
            // The path is required, but the trigger id is not checked here; that is left to the
            // trigger and collection code.
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            // Resolves the path to a tag relative to this Context, so the trigger stores the
            // resolved tag, not the path; an unresolvable path fails before anything is added.
            MonTag tag = MonPathUtils.FindSimilarObject<MonTag>(path, (IMonTrackingObject) Context);
            if (tag == null)
                throw new ArgumentException(
                    $"Could not find the data source from the path ({path})",
                    nameof(path));

            MonDataTrigger trigger = new MonDataTrigger(Context, id, tag, options);
            _triggers.AddItem(trigger);
            return trigger;
        }

        /// <summary>
        /// The method is same to <see cref="MonExpressionHelper.AddDataTrigger"/>
        /// </summary>
        public MonDataTrigger AddDataTrigger(MonTextId id, [NotNull] MonTag source)
        {
            // Both arguments are checked up front, so a null id fails here before any path is
            // computed.
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // HACK: fix weak path to absolute path
            MonWeakPath path = MonPathUtils.GetObjectWeakPath(source);
            // The tag is turned into a weak path and sent through the attribute-marked private
            // method, which resolves it back to a tag in this Context.
            return AddDataTriggerPrivate(id, path);
        }

        #endregion

        #region Manage Delete Triggers

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Delete trigger(s)")]
        private void DeleteTriggers(IList<MonTextId> ids, IList<MonObjectStamp> stamps)
        {
            // Removes triggers matching the ID and stamp pairs; the list overload builds these
            // arrays in element order.
            _triggers.RemoveItems(ids, stamps);
        }

        /// <summary>
        /// A null list throws; each trigger supplies its ID and stamp at the same index of the two
        /// arrays.
        /// </summary>
        public void DeleteTriggers([NotNull] IList<IMonExpressionTrigger> triggers)
        {
            if (triggers == null)
                throw new ArgumentNullException(nameof(triggers));

            var ids = triggers.Select(x => x.ID)
                .ToArray();

            var stamps = triggers.Select(x => x.Stamp)
                .ToArray();

            DeleteTriggers(ids, stamps);
        }

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Delete trigger(s)")]
        private void DeleteTriggersPrivate(int index, int count, MonObjectStamp uid)
        {
            // Removes the span of count items from index, passing the stamp taken by the public
            // overload along with the span.
            _triggers?.RemoveSpan(index, count, uid);
        }

        /// <summary>
        /// Does nothing when there are no triggers, even for out-of-range arguments; otherwise it
        /// reads the stamp of the item GetItemByIndex returns for the span and passes it with the
        /// span to the removal.
        /// </summary>
        public void DeleteTriggers(int index, int count)
        {
            if (_triggers?.Count > 0)
            {
                MonObjectStamp uid = _triggers.GetItemByIndex(index, count).Stamp;

                DeleteTriggersPrivate(index, count, uid);
            }
        }

        #endregion

        #region Property _triggers

        [MonChildContainer]
        [JsonProperty(PropertyName = TRIGGERS_ALIAS)]
        [Category("Triggers")]
        [DisplayName("Triggers")]
        public IMonExpressionTrigger[] Triggers
        {
            get
            {
                // Same snapshot-under-lock pattern as Modules; the returned array is not linked to
                // later changes.
                lock (Context.SyncRoot)
                    return _triggers.ToArray();
            }
        }

        public const string TRIGGERS_ALIAS = "tgs";

        #endregion Property _triggers

        #region Manage Clear Triggers

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Clear triggers")]
        private void ClearTriggersPrivate(MonConcurrencyCheck check)
        {
            // Clears through the trigger collection with the concurrency check passed in by
            // ClearTriggers.
            _triggers.ClearUtils(check);
        }

        /// <summary>
        /// A null or empty trigger collection skips the clear; otherwise the latest concurrency
        /// check goes with it.
        /// </summary>
        public void ClearTriggers()
        {
            if (_triggers?.Count > 0)
            {
                ClearTriggersPrivate(_triggers.GetLastConcurrencyCheck());
            }
        }

        #endregion

        #region Property Comment

        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [Category("General")]
        [DisplayName(COMMENT_DISPLAY_NAME)]
        public string Comment
        {
            // Plain pass-through to _comment; any null or length handling is left to the
            // attributes and aspects that run around the property.
            get => _comment;
            set => _comment = value;
        }

        public const string COMMENT_DISPLAY_NAME = "Comment";

        #endregion Property Comment

        #region Property ExecutionQueueSize

        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [Category("Advanced")]
        [DisplayName(EXECUTION_QUEUE_SIZE_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = EXECUTION_QUEUE_SIZE_DISPLAY_NAME, Second = MIN_EXECUTION_QUEUE_SIZE)]
        [MonIntLessThanValidation(FieldName = EXECUTION_QUEUE_SIZE_DISPLAY_NAME, Second = MAX_EXECUTION_QUEUE_SIZE)]
        public int ExecutionQueueSize
        {
            get => _executionQueueSize;
            set => _executionQueueSize = value;
        }

        public const string EXECUTION_QUEUE_SIZE_DISPLAY_NAME = "Execution Queue Size";

        public const int MIN_EXECUTION_QUEUE_SIZE = 1;

        public const int MAX_EXECUTION_QUEUE_SIZE = 1000;

        #endregion

        #region Property MaxExecutionTime

        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(MAX_EXECUTION_TIME_DISPLAY_NAME)]
        [MonIntGreaterThanValidation(FieldName = MAX_EXECUTION_TIME_DISPLAY_NAME, Second = MIN_MAX_EXECUTION_TIME)]
        [MonIgnoreMetadataTemporary]
        public int MaxExecutionTime
        {
            get => _maxExecutionTime;
            set => _maxExecutionTime = value;
        }

        public const string MAX_EXECUTION_TIME_DISPLAY_NAME = "Max. execution time (ms)";

        public const int MIN_MAX_EXECUTION_TIME = 0;

        #endregion

        #region Property DiscardOldest

        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(DISCARD_OLDEST_DISPLAY_NAME)]
        [MonIgnoreMetadataTemporary]
        public bool DiscardOldest
        {
            get => _discardOldest;
            set => _discardOldest = value;
        }

        public const string DISCARD_OLDEST_DISPLAY_NAME = "Discard oldest";

        #endregion

        #region Input Arguments

        [MonChildContainer]
        [JsonProperty(PropertyName = INPUT_ARGUMENTS_ALIAS)]
        [Category("Method")]
        [MonSubCategory("Input Arguments")]
        [DisplayName("Input Arguments")]
        public IMonMethodInputArgument[] InputArguments
        {
            // Snapshot of the input arguments taken under Context.SyncRoot.
            get
            {
                lock (Context.SyncRoot)
                    return _methodInputArguments.ToArray();
            }
        }

        public const string INPUT_ARGUMENTS_ALIAS = "iargs";

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Add input argument")]
        public MonMethodInputArgument AddMethodInputArgument(MonTextId id)
        {
            return AddMethodInputArgumentInternal(id, MonInstanceOptions.AsNew());
        }

        /// <summary>
        /// Creates the argument bound to this Context and adds it; a clashing id is handled, if at
        /// all, by AddItem.
        /// </summary>
        internal MonMethodInputArgument AddMethodInputArgumentInternal(MonTextId id, MonInstanceOptions options)
        {
            MonMethodInputArgument controlArgument = new MonMethodInputArgument(Context, id, options);
            _methodInputArguments.AddItem(controlArgument);
            return controlArgument;
        }

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Delete input argument(s)")]
        private void DeleteMethodInputArguments(IList<MonTextId> ids, IList<MonObjectStamp> stamps)
        {
            // Removes input arguments matching the ID and stamp pairs built by the list overload.
            _methodInputArguments.RemoveItems(ids, stamps);
        }

        /// <summary>
        /// Projects each argument's ID and stamp into parallel arrays in list order; a null element
        /// throws NullReferenceException in the projection.
        /// </summary>
        public void DeleteMethodInputArguments([NotNull] IList<IMonMethodInputArgument> arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException(nameof(arguments));

            MonTextId[] ids = arguments.Select(x => x.ID)
                .ToArray();

            MonObjectStamp[] stamps = arguments.Select(x => x.Stamp)
                .ToArray();

            DeleteMethodInputArguments(ids, stamps);
        }

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Delete input argument(s)")]
        private void DeleteMethodInputArgumentsPrivate(int index, int count, MonObjectStamp uid)
        {
            // The null-conditional call makes the span removal a no-op if the collection is null.
            _methodInputArguments?.RemoveSpan(index, count, uid);
        }

        /// <summary>
        /// Same pattern as DeleteTriggers(int, int): nothing happens on an empty collection;
        /// otherwise the stamp from GetItemByIndex goes with the span.
        /// </summary>
        public void DeleteMethodInputArguments(int index, int count)
        {
            if (_methodInputArguments?.Count > 0)
            {
                MonObjectStamp uid = _methodInputArguments.GetItemByIndex(index, count).Stamp;

                DeleteMethodInputArgumentsPrivate(index, count, uid);
            }
        }

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Clear input arguments")]
        private void ClearMethodInputArgumentsPrivate(MonConcurrencyCheck check)
        {
            // Clears the input arguments using the concurrency check supplied by
            // ClearMethodInputArguments.
            _methodInputArguments.ClearUtils(check);
        }

        /// <summary>
        /// Skips the clear when the collection is null or empty; otherwise uses its latest
        /// concurrency check.
        /// </summary>
        public void ClearMethodInputArguments()
        {
            if (_methodInputArguments?.Count > 0)
            {
                ClearMethodInputArgumentsPrivate(_methodInputArguments.GetLastConcurrencyCheck());
            }
        }

        #endregion

        #region Output Arguments

        [MonChildContainer]
        [JsonProperty(PropertyName = OUTPUT_ARGUMENTS_ALIAS)]
        [Category("Method")]
        [DisplayName("Output Arguments")]
        [MonSubCategory("Output Arguments")]
        public IMonMethodOutputArgument[] OutputArguments
        {
            // Snapshot of the output arguments taken under Context.SyncRoot.
            get
            {
                lock (Context.SyncRoot)
                    return _methodOutputArguments.ToArray();
            }
        }

        public const string OUTPUT_ARGUMENTS_ALIAS = "oargs";

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Add output argument")]
        public MonMethodOutputArgument AddMethodOutputArgument(MonTextId id)
        {
            return AddMethodOutputArgumentInternal(id, MonInstanceOptions.AsNew());
        }

        /// <summary>
        /// Builds the output argument bound to this Context and adds it to the owned collection.
        /// </summary>
        internal MonMethodOutputArgument AddMethodOutputArgumentInternal(MonTextId id, MonInstanceOptions options)
        {
            MonMethodOutputArgument controlArgument = new MonMethodOutputArgument(Context, id, options);
            _methodOutputArguments.AddItem(controlArgument);
            return controlArgument;
        }

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Delete output argument(s)")]
        private void DeleteMethodOutputArguments(IList<MonTextId> ids, IList<MonObjectStamp> stamps)
        {
            // Removes output arguments matching the ID and stamp pairs built by the list overload.
            _methodOutputArguments.RemoveItems(ids, stamps);
        }

        /// <summary>
        /// A null list throws; IDs and stamps are paired by index in list order.
        /// </summary>
        public void DeleteMethodOutputArguments([NotNull] IList<IMonMethodOutputArgument> arguments)
        {
            if (arguments == null)
                throw new ArgumentNullException(nameof(arguments));

            MonTextId[] ids = arguments.Select(x => x.ID)
                .ToArray();

            MonObjectStamp[] stamps = arguments.Select(x => x.Stamp)
                .ToArray();

            DeleteMethodOutputArguments(ids, stamps);
        }

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Delete output argument(s)")]
        private void DeleteMethodOutputArgumentsPrivate(int index, int count, MonObjectStamp uid)
        {
            // The null-conditional call makes the span removal a no-op if the collection is null.
            _methodOutputArguments?.RemoveSpan(index, count, uid);
        }

        /// <summary>
        /// Does nothing on an empty collection; otherwise the stamp from GetItemByIndex goes with
        /// the span to the removal.
        /// </summary>
        public void DeleteMethodOutputArguments(int index, int count)
        {
            if (_methodOutputArguments?.Count > 0)
            {
                MonObjectStamp uid = _methodOutputArguments.GetItemByIndex(index, count).Stamp;

                DeleteMethodOutputArgumentsPrivate(index, count, uid);
            }
        }

        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Clear output arguments")]
        private void ClearMethodOutputArgumentsPrivate(MonConcurrencyCheck check)
        {
            // Clears the output arguments using the concurrency check supplied by
            // ClearMethodOutputArguments.
            _methodOutputArguments.ClearUtils(check);
        }

        /// <summary>
        /// Skips the clear when the collection is null or empty; otherwise uses its latest
        /// concurrency check.
        /// </summary>
        public void ClearMethodOutputArguments()
        {
            if (_methodOutputArguments?.Count > 0)
            {
                ClearMethodOutputArgumentsPrivate(_methodOutputArguments.GetLastConcurrencyCheck());
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Each backing field names its property through MonAspectSettings, linking the field to
        /// the property it stores.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(Comment)})]
        private string _comment;

        [MonAspectSettings(RelatedProperties = new[] {nameof(ExecutionQueueSize)})]
        private int _executionQueueSize = DEFAULT_EXECUTION_QUEUE_SIZE;

        [MonAspectSettings(RelatedProperties = new[] {nameof(MaxExecutionTime)})]
        private int _maxExecutionTime = DEFAULT_MAX_EXECUTION_TIME;

        [MonAspectSettings(RelatedProperties = new[] {nameof(DiscardOldest)})]
        private bool _discardOldest = DEFAULT_DISCARD_OLDEST;

        public const int DEFAULT_EXECUTION_QUEUE_SIZE = 5;

        public const int DEFAULT_MAX_EXECUTION_TIME = 0;

        public const bool DEFAULT_DISCARD_OLDEST = false;

        /// <summary>
        /// Constructor for a new expression in a context: the base receives the context, id and
        /// options, and all four collections start empty with this object as owner.
        /// </summary>
        public MonExpression(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            _modules = new MonLinkedModuleCollection(this, Array.Empty<MonLinkedModule>());
            _triggers = new MonExpressionTriggerCollection(this, Array.Empty<IMonExpressionTrigger>());
            _methodInputArguments = new MonMethodInputArgumentCollection(this, Array.Empty<IMonMethodInputArgument>());
            _methodOutputArguments =
                new MonMethodOutputArgumentCollection(this, Array.Empty<IMonMethodOutputArgument>());
        }

        /// <summary>
        /// Constructor that rebuilds an expression from a stamp, local permissions and existing
        /// child arrays; the base is given id, permissions and stamp in that order, with no
        /// context.
        /// </summary>
        public MonExpression(
            MonTextId id,
            MonObjectStamp stamp,
            MonLocalClientAccessInfo[] localPermissions,

            #region _modules

            MonLinkedModule[] modules,

            #endregion _modules

            #region _triggers

            IMonExpressionTrigger[] triggers,

            #endregion _triggers

            #region _methodInputArguments

            IMonMethodInputArgument[] inputArguments,

            #endregion _methodInputArguments

            #region _methodOutputArguments

            IMonMethodOutputArgument[] outputArguments

            #endregion _methodOutputArguments
            )
            : base(id, localPermissions, stamp)
        {
            // Each collection is seeded with the matching array and owned by this object.
            _modules = new MonLinkedModuleCollection(this, modules);
            _triggers = new MonExpressionTriggerCollection(this, triggers);
            _methodInputArguments = new MonMethodInputArgumentCollection(this, inputArguments);
            _methodOutputArguments = new MonMethodOutputArgumentCollection(this, outputArguments);
        }

        #endregion Constructor
    }
}
