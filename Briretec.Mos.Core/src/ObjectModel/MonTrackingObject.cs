/*
 * Abstract base for tracked objects that live in a parent/child tree under a context. Each one
 * carries an ID, a stamp, a state chain and meta info. An object is made in one of two ways. It is
 * built with a context and is at once marked initialized, or it is read from JSON with a stamp and
 * gets its context later through SetContext. SetParent joins it to the tree once and files its
 * outgoing references. State changes reach StateChangingHandler, which pushes them to the children
 * that derived classes list in FillChildItems. Change notices and transaction, validation and
 * runtime calls go first to overridable hooks, then to events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "TrackingObjectGeneric4Properties", null)]
    [JsonObject(IsReference = true)]
    public abstract class MonTrackingObject<TID, TParent, TRTObject, TPrototype> :
        IMonUniqueObject<TID>, IMonNotifyPropertyChanging, IMonSummaryTrackingObject, IMonProvideObjectMetaInfo,
        IMonContextDependent, IMonTrackingHelper, IMonTrackingObject, INotifyPropertyChanged,
        IMonHierarchicalNode<IMonTrackingObject>, IMonHierarchicalNode<IMonPropertyReferenceInfo>, IMonSlotIndexHolder,
        IMonTrackingObjectInternal, IMonHierarchicalNodeInternal<MonReferenceId, IMonPropertyReferenceInfo>,
        IMonValidationMetaProvider
        where TID : MonIdBase
        where TParent : IMonContextDependent, IMonTrackingObject
        where TRTObject : IMonRuntimeObject
        where TPrototype : IMonObjectPrototype
    {
        #region [.ctor]
        /// <summary>
        /// Builds a new, live object; the context and options are required, and the ID goes through
        /// the ID setter, so a null ID throws here too.
        /// </summary>
        protected MonTrackingObject([NotNull] IMonContext context, TID id, [Annotations.NotNull] MonInstanceOptions options)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (options == null)
                throw new ArgumentNullException(nameof(options));

            _context = context;
            // Options are applied before any other step reads the meta info, including the
            // validation mode set by Initialized below.
            _metaInfo.Initialize(options);
            ID = id;
            _state = new MonStateChain(this);

            _metaInfo.IsAlive = true;

            // Nothing weaves MonInstanceAspect, so a new object is marked initialized here, as its
            // OnInstanceConstructed did: from now on its changes are recorded.
            ((IMonTrackingObjectInternal)this).Initialized(MonInitializationOrigin.NewInstance);
            _metaInfo.IsInitialized = true;
        }

        /// <summary>
        /// Builds an object from JSON: the stamp is taken as given, and no context is set.
        /// SetContext must supply it before GetChildItems or GenerateStamp can be used. IsAlive and
        /// IsInitialized are left as Initialize set them.
        /// </summary>
        [JsonConstructor]
        protected MonTrackingObject(TID id, [NotNull] MonObjectStamp stamp)
        {
            if (stamp == null)
                throw new ArgumentNullException(nameof(stamp));

            // The ID setter sees a null Context here, so it is neither a client context nor does
            // PathChangedHandler notify observers.
            _metaInfo.Initialize(MonInstanceOptions.AsJson());
            ID = id;
            _stamp = stamp;
            _state = new MonStateChain(this);
        }
        #endregion

        #region Abstract members

        /// <summary>
        /// Derived classes react here to changes in their child collections; RaiseCollectionChanged
        /// calls it before outside listeners are told.
        /// </summary>
        [MonChildItemsChangedInterceptor]
        protected abstract void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args);

        public abstract TPrototype GetKnownPrototype(MonPrototypeSettings settings);

        #endregion

        #region State
        [JsonIgnore]
        [MonIgnoreMetadata]
        public MonStateChain State => _state;
        /// <summary>
        /// The order is fixed: the derived handler runs first, so subscribers to ChildItemsChanged
        /// see the object after it has updated itself.
        /// </summary>
        void IMonTrackingHelper.RaiseCollectionChanged(IEnumerable<IMonTrackingObject> collection,
            IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            ChildItemsChangedCoreHandler(collection, args);
            RaiseChildItemsChanged(args);
        }

        [MonPropertyChangingInterceptor]
        protected virtual void PropertyChangingInterceptor(MonPropertyChangingEventArgs args)
        {
            // do empty
        }

        /// <summary>
        /// The hook runs before the PropertyChanging event, and the same order holds for
        /// RaiseNotifyPropertyChanged below.
        /// </summary>
        void IMonTrackingHelper.RaiseNotifyPropertyChanging(MonPropertyChangingEventArgs args)
        {
            PropertyChangingInterceptor(args);
            PropertyChanging?.Invoke(this, args);
        }

        [MonPropertyChangedInterceptor]
        protected virtual void PropertyChangedInterceptor(PropertyChangedEventArgs args)
        {
            // do empty
        }

        void IMonTrackingHelper.RaiseNotifyPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChangedInterceptor(args);
            PropertyChanged?.Invoke(this, args);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<MonPropertyChangingEventArgs> PropertyChanging;


        /// <summary>
        /// Clears the parent so that SetParent may later assign a new one; SetParent refuses to
        /// replace a parent that is still set.
        /// </summary>
        void IMonTrackingObjectInternal.SetNullParent() => _parent = default;

        /// <summary>
        /// The context can be set once only: a second call throws even when it passes the same
        /// context.
        /// </summary>
        void IMonTrackingObjectInternal.SetContext(IMonContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            if (_context != null)
                throw new InvalidOperationException(Resources.Error_MonObjectModel_SetContext_AttemptToDefineContextTwice);

            _context = context;
        }

        /// <summary>
        /// Checks run in a fixed order: null, then parent type, then context match, then an
        /// existing parent. A context mismatch counts only when both sides have a context, so an
        /// object read from JSON without one can join any tree.
        /// </summary>
        void IMonTrackingObjectInternal.SetParent(IMonTrackingObject parent)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            if (!(parent is TParent))
                throw new ArgumentException($"Illegal parent type '{parent.GetType().Name}' (child type '{GetType().Name}')");


            var parentContext = ((IMonContextDependent) parent).Context;
            if (_context != null && parentContext != null && !ReferenceEquals(_context, parentContext))
                throw new InvalidOperationException(Resources
                    .Error_MonObjectModel_SetParent_AttemptToAssignParentFromDifferentContext);

            if (_parent != null) 
                throw new InvalidOperationException(Resources.Error_MonObjectModel_SetParent_ParentIsAlreadyAssigned);

            _parent = (TParent)parent;

            // Nothing weaves MonFieldAspectAttribute into the constructors, so the references an
            // object is built or read with are filed when it joins the tree.
            foreach (var property in GetType().GetProperties().Where(x => x.IsDefined(typeof(MonObjectReferenceAttribute), true)))
                (property.GetValue(this) as IMonTrackingObjectInternal)?.GetReferenceCollector().AddReference(this, property.GetValue(this), property);
        }

        /// <summary>
        /// A stamp is made once per object from the given transaction. An object read from JSON
        /// already has one, so calling this on it throws.
        /// </summary>
        void IMonTrackingObjectInternal.GenerateStamp(MonTransaction transaction)
        {
            if (_stamp != null)
                throw new InvalidOperationException(string.Format(Resources.Error_Common_IsAlreadyAssigned, "Stamp"));

            if (Context == null)
                throw new InvalidOperationException($"Context can't be null");

            _stamp = MonObjectStamp.Generate(transaction);
        }

        [JsonIgnore]
        [MonIgnoreMetadata]
        public virtual bool IsStatic => false;

        public IMonTrackingObject GetParent() => _parent;

        /// <summary>
        /// This type never reports itself as a root, so ResetReference's walk up the tree stops
        /// only at a parent type that does.
        /// </summary>
        public bool IsRoot() => false;

        /// <summary>
        /// Looks through the direct children only, not grandchildren, and returns null when no
        /// child's stamp equals the given one by ==.
        /// </summary>
        public virtual IMonTrackingObject FindChild(MonObjectStamp stamp)
        {
            if (stamp == null)
                throw new ArgumentNullException(nameof(stamp));
            return GetChildItems().FirstOrDefault(x => x.Stamp == stamp);
        }

        [MonGetChildItems]
        protected virtual void FillChildItems(List<IMonTrackingObject> items)
        {
        }

        /// <summary>
        /// Each call returns a new list filled under the context's lock, so callers can iterate it
        /// while the tree changes. A context is needed, since the lock is taken on
        /// Context.SyncRoot.
        /// </summary>
        public IEnumerable<IMonTrackingObject> GetChildItems()
        {
            lock (Context.SyncRoot)
            {
                var items = new List<IMonTrackingObject>();
                FillChildItems(items);
                return items;
            }
        }

        #endregion

        #region Stamp

        private MonObjectStamp _stamp;

        [JsonConverter(typeof(Json.MonStampJsonConverter))]
        [MonIgnoreMetadata]
        public virtual MonObjectStamp Stamp => _stamp;

        #endregion

        #region Object type

        private MonObjectType? _monObjectType;

        [MonIgnoreMetadata] 
        public MonObjectType ObjectType
        {
            // The type is looked up on first read and then kept; there is no lock, so two first
            // reads may both compute it.
            get
            {
                // cache object type as it can slow down MOS working
                if (!_monObjectType.HasValue)
                    _monObjectType = MonMosUtils.GetMonObjectType(GetType());
                return _monObjectType.Value;
            }
        }

        #endregion

        #region IMonObject

        public MonIdBase GetId() => ID;

        public IMonObjectPrototype GetPrototype(MonPrototypeSettings settings) => GetKnownPrototype(settings);

        #endregion

        #region IMonProvideObjectMetaInfo Members

        private readonly MonObjectMetaInfo _metaInfo = new MonObjectMetaInfo();

        [JsonIgnore]
        MonObjectMetaInfo IMonProvideObjectMetaInfo.MetaInfo => _metaInfo;

        #endregion

        #region Context aware

        [JsonIgnore]
        [MonIgnoreMetadata]
        public IMonContext Context => _context;

        #endregion

        #region Validation

        public event AcceptPendingChangeHandler PendingChange;

        /// <summary>
        /// Lets PendingChange subscribers veto a property change. It returns true when no handler
        /// set CancelPendingChange, and it passes back any error a handler stored on the args.
        /// </summary>
        [MonRaiseAcceptPendingChangeInterceptor]
        protected virtual bool RaiseAcceptPendingChange(string propertyName, object newValue, object oldValue, out Exception exception)
        {
            var args = new AcceptPendingChangeEventArgs(propertyName, newValue, oldValue);
            PendingChange?.Invoke(this, args);
            exception = args.Error;
            return !args.CancelPendingChange;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The ID setter reads and writes this field directly; the aspect settings relate it to the
        /// ID property.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { "ID" })]
        private TID _id;

        [DisplayName("ID")]
        [JsonConverter(typeof(Json.MonIdJsonConverter))]
        [MonCommonIdValidation]
        [MonAspectSettings(SkipWarning = true)]
        public virtual TID ID
        {
            get => _id;
            [MonSetIDInterceptor]
            set
            {
                // A null ID is refused before any notice is raised, so listeners never see a null
                // new value.
                if (value == null)
                    throw new ArgumentNullException();

                // In a client context, observers are told of the path change before the ID changes
                // as well as after; elsewhere they are told only after.
                if (IsClientContext)
                    PathChangedHandler(false);

                // The holding collection re-keys the object on this event, or refuses a duplicate
                // ID before it is set.
                ((IMonTrackingHelper)this).RaiseNotifyPropertyChanging(new MonPropertyChangingEventArgs(nameof(ID), value, _id));
                _id = value;

                // Passing false leaves _pathChangedSignal as it is, while the child observers are
                // still told.
                PathChangedHandler(false);
            }
        }

        /// <summary>
        /// A counter raised by one each time PathChangedHandler(true) runs in a context; its value
        /// is not read here.
        /// </summary>
        [MonAspectSettings(SkipWarning = true, BringsImportantChanges = false)]
        private short _pathChangedSignal { get; set; }

        /// <summary>
        /// Set over a whole subtree by SetIsMoving. It keeps StateChangingHandler from dropping
        /// references while an object is detached in order to be moved.
        /// </summary>
        [MonAspectSettings(SkipWarning = true, BringsImportantChanges = false)]
        private bool _isMoving { get; set; }

        #endregion

        #region IMonHierarchicalNode

        #region IMonHierarchicalNode<IMonTrackingObject> Members

        /// <summary>
        /// Kept private and exposed only through the explicit
        /// IMonHierarchicalNode&lt;IMonTrackingObject&gt; event below.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonTrackingObject>> ChildItemsChanged;

        event EventHandler<IMonCollectionChangedArgs<IMonTrackingObject>> IMonHierarchicalNode<IMonTrackingObject>.
            ChildItemsChanged
        {
            add { ChildItemsChanged += value; }
            remove { ChildItemsChanged -= value; }
        }

        private void RaiseChildItemsChanged(IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            ChildItemsChanged?.Invoke(this, e);
        }

        #endregion

        #region IMonHierarchicalNode<IMonPropertyReferenceInfo> Members

        /// <summary>
        /// Reference-info nodes do not raise child-change events, so adding or removing a handler
        /// throws.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonPropertyReferenceInfo>>
            IMonHierarchicalNode<IMonPropertyReferenceInfo>.ChildItemsChanged
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        #endregion

        #region IMonHierarchicalNodeInternal<MonReferenceId,IMonPropertyReferenceInfo> Members

        /// <summary>
        /// Created lazily by either Collection or GetReferenceCollector, so both give the same
        /// instance. StateChangingHandler may Kill it.
        /// </summary>
        private MonReferenceCollection _referenceCollection;

        IMonObjectCollection<MonReferenceId, IMonPropertyReferenceInfo> IMonHierarchicalNodeInternal<MonReferenceId, IMonPropertyReferenceInfo>.Collection =>
            _referenceCollection ?? (_referenceCollection = new MonReferenceCollection(this));

        #endregion

        #endregion

        #region IMonTrackingObjectInternal Members

        /// <summary>
        /// Runs the action on each direct child that implements IMonTrackingHelper and skips the
        /// rest; each child cascades further in its own handler.
        /// </summary>
        private void SetChildItemsState(Action<IMonTrackingHelper> action)
        {
            foreach (var item in GetChildItems())
            {
                if (item is IMonTrackingHelper access)
                    action(access);
            }
        }

        void IMonTrackingObjectInternal.StateChangingHandler(object sender, MonStateChangedEventArgs e)
        {
            // References are dropped only when a New or Forced change detaches the object and it
            // is not moving. A detach caused by Undo or Redo keeps them, so a later reverse step
            // can bring them back.
            if (!_isMoving && e.Next.State == MonObjectState.Detached &&
                 (e.Source == MonStateChangedSource.New || e.Source == MonStateChangedSource.Forced))
                _referenceCollection?.Kill();

            switch (e.Source)
            {                
                // Only moves into or out of Detached reach the children. For example, a New change
                // from Detached to Attached re-attaches each child, while a change between two
                // attached states leaves the children alone.
                case MonStateChangedSource.New:
                    if (e.Next.State == MonObjectState.Detached)
                    {
                        SetChildItemsState(x => x.State.SetNewState(MonObjectState.Detached, false));
                    }
                    else if (e.Previous.State == MonObjectState.Detached)
                    {
                        SetChildItemsState(x => x.State.SetNewState(MonObjectState.Attached, false));
                    }
                    break;
                case MonStateChangedSource.Forced:
                    if (e.Next.State == MonObjectState.Detached)
                    {
                        SetChildItemsState(x => x.State.ForcedState(MonObjectState.Detached));
                    }
                    else if (e.Previous.State == MonObjectState.Detached)
                    {
                        SetChildItemsState(x => x.State.ForcedState(MonObjectState.Attached));
                    }
                    break;
                case MonStateChangedSource.Redo:
                    if (e.Next.State == MonObjectState.Detached)
                    {
                        SetChildItemsState(x => x.State.RedoState());
                    }
                    else if (e.Previous.State == MonObjectState.Detached)
                    {
                        SetChildItemsState(x => x.State.RedoState());
                    }
                    break;
                // One test covers both directions, since UndoState takes no target state.
                case MonStateChangedSource.Undo:
                    if (e.Previous.State == MonObjectState.Detached || e.Next.State == MonObjectState.Detached)
                    {
                        SetChildItemsState(x => x.State.UndoState());
                    }
                    break;
                // On commit, only deletion reaches the children. A newly added object is
                // registered with a server context when it has a runtime object, and any other
                // committed state throws.
                case MonStateChangedSource.Commit:
                   
                    switch (e.Next.State)
                    {
                        case MonObjectState.Unchanged:
                            break;

                        case MonObjectState.Deleted:
                            SetChildItemsState(x => x.State.CommitState());
                            break;

                        case MonObjectState.Added:
                            if (HasRuntimeObject && Context is IMonServerContext context)
                                context.RegisterObject(this);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The derived hook runs last, after the children have been updated.
            StateChangingCore(e);

        }

        [MonStateChangingInterceptor]
        protected virtual void StateChangingCore(MonStateChangedEventArgs e)
        {
            // do empty
        }

        public override string ToString()
        {
            return $"{ObjectType} ('{ID}')";
        }

        /// <summary>
        /// The same lazily made collection that Collection returns. SetParent on a referring object
        /// uses it to file references to this one.
        /// </summary>
        IMonReferenceInfoCollector IMonTrackingObjectInternal.GetReferenceCollector()
        {
            return _referenceCollection ?? (_referenceCollection = new MonReferenceCollection(this ));
        }

        /// <summary>
        /// Sets the flag on this object first, then on each descendant. Every child must implement
        /// IMonTrackingObjectInternal, or the cast throws.
        /// </summary>
        void IMonTrackingObjectInternal.SetIsMoving(bool isMoving)
        {
            _isMoving = isMoving;
            foreach (var item in GetChildItems())
            {
                ((IMonTrackingObjectInternal)item).SetIsMoving(isMoving);
            }
        }

        bool IMonTrackingObjectInternal.IsMoving()
        {
            return _isMoving;
        }

        /// <summary>
        /// GetSetMethod with no arguments finds only a public setter, so a reference behind a
        /// non-public setter keeps its value.
        /// </summary>
        [MonReferenceInterceptor]
        protected virtual void ResetReferenceHandler(System.Reflection.PropertyInfo propertyInfo)
        {
            // Nothing weaves MonReferenceInterceptorAttribute: a reference property with a public
            // setter goes to none, recorded.
            if (propertyInfo.GetSetMethod() != null)
                MonPropertyCallerInfo.Set(this, propertyInfo.Name, null);
        }

        void IMonTrackingObjectInternal.ResetReference(MonPropertyReferenceInfo referenceInfo)
        {
            // A filed reference stays when its object leaves the tree (deleted, or its making
            // undone), so only an object still in the tree is reset.
            IMonTrackingObject node = this;
            // Walks up the parents. For example, with child → parent → root, the walk ends at the
            // root and the reset runs; if a parent along the way is null, the walk ends at null
            // and nothing is reset.
            while (node != null && !node.IsRoot())
                node = node.GetParent();
            if (node != null)
                ResetReferenceHandler(referenceInfo.Property);
        }

        /// <summary>
        /// Without a context nothing happens, not even the counter update. Only objects that
        /// implement IMonPathPublisher notify, and only their direct children that are
        /// IMonPathObserver get PathChanged(true).
        /// </summary>
        protected void PathChangedHandler(bool updateSignal)
        {
            if (Context == null)
                return; //tracking object doesn't have any path (It could be object paste or moved)

            if (updateSignal)
                _pathChangedSignal+=1;

            if (!(this is IMonPathPublisher))
                return;
            foreach (var observer in GetChildItems().OfType<IMonPathObserver>())
                observer.PathChanged(true);
        }
                
        [MonAfterOpenTransactionInterceptor]
        protected virtual void AfterOpenTransactionCallbackCore(MonOpenTransactionArgs e)
        {
        }

        /// <summary>
        /// The explicit interface members here only forward to the protected virtual hooks, which
        /// do nothing by default.
        /// </summary>
        void IMonTrackingObjectInternal.AfterOpenTransactionCallback(MonOpenTransactionArgs e)
        {
            AfterOpenTransactionCallbackCore(e);
        }

        [MonBeforeCloseTransactionInterceptor]
        protected virtual void BeforeCloseTransactionCallbackCore(MonCloseTransactionArgs e)
        {
        }

        void IMonTrackingObjectInternal.BeforeCloseTransactionCallback(MonCloseTransactionArgs e)
        {
            BeforeCloseTransactionCallbackCore(e);
        }

        [MonInitializeCompletedInterceptor]
        protected virtual void InitializeCompletedInterceptor(MonInitializationOrigin origin)
        {
        }

        /// <summary>
        /// Validation is switched to immediate before the hook runs, so an override already
        /// validates changes as they happen.
        /// </summary>
        void IMonTrackingObjectInternal.Initialized(MonInitializationOrigin origin)
        {
            _metaInfo.ValidationMode = MonValidationMode.Immediately;
            InitializeCompletedInterceptor(origin);
        }

        [MonGetDynamicPermissionsInterceptor]
        protected virtual void GetDynamicPermissionsCore(List<Enum> dynamicPermissions, System.Reflection.MemberInfo memberInfo)
        {
            // default implementation
        }

        /// <summary>
        /// Derived classes add permissions for the given member; when none are added, an empty
        /// array is returned.
        /// </summary>
        Enum[] IMonTrackingObjectInternal.GetDynamicPermissions(System.Reflection.MemberInfo memberInfo)
        {
            var dynamicPermissions = new List<Enum>();
            GetDynamicPermissionsCore(dynamicPermissions, memberInfo);
            return dynamicPermissions.ToArray();
        }

        #endregion

        #region Runtime

        [JsonIgnore]
        [MonIgnoreMetadata]
        public virtual bool HasRuntimeObject => true;

        [JsonIgnore]
        [MonIgnoreMetadata]
        public virtual MonPrototypeMode RuntimePrototyping => MonPrototypeMode.Lite;

        [MonGetRuntimeInstanceImplementor]
        protected virtual TRTObject GetRuntimeInstanceImpl()
        {
            // default implementation
            throw new NotSupportedException();
        }

        /// <summary>
        /// Objects that report no runtime object throw here before the implementor is reached. The
        /// default implementor also throws, so a derived class with a runtime object must override
        /// it.
        /// </summary>
        IMonRuntimeObject IMonTrackingObjectInternal.GetRuntimeInstance()
        {
            if (!HasRuntimeObject)
                throw new NotSupportedException();

            return GetRuntimeInstanceImpl();
        }

        bool IMonTrackingObjectInternal.IsLocal => false;

        /// <summary>
        /// This type always reports -1 as its generation and false for IsLocal.
        /// </summary>
        long IMonTrackingObjectInternal.Generation => -1;

        #endregion

        #region object defase

        /// <summary>
        /// Both checks test the current context's type and are false while the context is unset.
        /// </summary>
        protected bool IsClientContext => Context is IMonClientContext;
        protected bool IsServerContext => Context is IMonServerContext;

        #region Improve Readability

        /// <summary>
        /// Gets the parent node of the current hierarchical element.
        /// </summary>
        [CanBeNull]
        [JsonIgnore]
        [MonIgnoreMetadata]
        public TParent Parent => _parent;


        /// <summary>
        /// Gets or sets the slot number that indicates the position inside a hierarchical list.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("slot")]
        [MonIgnoreMetadata]
        public int SlotNumber
        {
            // The slot index is stored in the shared meta info, not in a field of its own.
            get => _metaInfo.SlotIndex;
            set => _metaInfo.SlotIndex = value;
        }


        [MonIgnoreMetadata]
        public bool ValidationInProgress
        {
            get => _metaInfo.ValidationInProgress;
            set => _metaInfo.ValidationInProgress = value;
        }

        [MonIgnoreMetadata] public MonValidationMode ValidationMode => _metaInfo.ValidationMode;

        [MonIgnoreMetadata]
        public IList<MonDeferValidationTuple> DeferValidators => _metaInfo.DeferValidators;

        #endregion

        #endregion

        #region fileds

        /// <summary>
        /// Created in both constructors and never replaced; this object passes itself to it.
        /// </summary>
        private readonly MonStateChain _state;
        /// <summary>
        /// Set once, either by the first constructor or by SetContext.
        /// </summary>
        private IMonContext _context;
        /// <summary>
        /// Set once by SetParent; SetNullParent clears it again.
        /// </summary>
        private TParent _parent;

        #endregion
    }
}
