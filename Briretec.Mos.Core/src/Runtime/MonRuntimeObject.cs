/*
 * Provides the base for server-side runtime objects that mirror a design-time tracking object (the
 * creator) by caching prototypes of it. SavePreviousSnapshot moves the current prototype into the
 * previous slot. UpdateSnapshot rebuilds the current one only while _mustUpdate is set, and
 * BeforeUpdateSnapshot and AfterUpdateSnapshot raise the changing and changed events around it,
 * the latter clearing the flag. The flag starts true and is set again when a commit leaves the
 * creator Unchanged and, in Deep mode, when a child attaches, detaches or is about to change its
 * snapshot. The class also holds lifecycle hooks (Run, Dead, final actions), a once-only parent
 * link, and the creator's parent saved at design time.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Runtime
{
    public abstract class MonRuntimeObject<TTDObject, TPrototype, TRTInfo> : MonRuntimeHierarchy, IMonRuntimeObject
        where TTDObject : IMonTrackingObject, IMonTrackingHelper
        where TPrototype : IMonObjectPrototype
        where TRTInfo : MonRuntimeInfo
    {
        private readonly TTDObject _creator;
        private readonly MonRuntimeTextIdProperty _textId;
        /// <summary>
        /// Creator's parent captured by SaveDtParent; IsValidDTParent and GetDTParentPath test it
        /// against the creator's current parent.
        /// </summary>
        private IMonTrackingObject _savedDTParent;
        /// <summary>
        /// Starts true so the first UpdateSnapshot always builds a prototype.
        /// </summary>
        private bool _mustUpdate = true;
        private IMonRuntimeHierarchy _parent;
        private TPrototype _currentProt;
        private TPrototype _previousProt;
        /// <summary>
        /// volatile makes every read see the latest write when different threads read and write the
        /// flag.
        /// </summary>
        private volatile bool _isDead;
        private readonly MonPrototypeMode _prototypingMode;

        #region Ctor

        [PublicAPI]
        internal MonRuntimeObject([NotNull] TTDObject creator)
        {
            if (creator == null) throw new ArgumentNullException(nameof(creator));

            _creator = creator;

            // Only server contexts are supported; any other context throws NotSupportedException.
            if (((IMonContextDependent)_creator).Context is IMonServerContext == false) throw new NotSupportedException();

            if (_creator.Stamp == null) throw new ArgumentException(nameof(_creator));

            ObjectType = creator.ObjectType;

            Stamp = creator.Stamp;

            _prototypingMode = creator.RuntimePrototyping;

            // The handler is removed only in Dead.
            creator.State.StateChanging += CreatorStateChanging;
            // _textId is created only for creators unique by MonTextId; otherwise it stays null,
            // and UpdateSnapshotCore and FillProperties skip it.
            if (creator is IMonUniqueObject<MonTextId>) _textId = new MonRuntimeTextIdProperty(this);
        }

        #endregion

        #region Events

        private void CreatorStateChanging(object sender, MonStateChangedEventArgs e)
        {
            // Only commit-driven transitions matter; the next state decides whether to refresh or
            // mark the object dead.
            if (e.Source != MonStateChangedSource.Commit) return;

            switch (e.Next.State)
            {
                // A commit folds a change of a kept object into Unchanged (MonStateChain.CommitState).
                case MonObjectState.Unchanged:
                {
                    _mustUpdate = true;
                    break;
                }
                case MonObjectState.Deleted:
                {
                    // Only marks the object dead; it does not stop it or call Dead.
                    IsDead = true;
                    break;
                }
            }
        }

        public sealed override void SavePreviousSnapshot()
        {
            // Must run before UpdateSnapshot so prevPrototype is the last snapshot taken; if
            // UpdateSnapshot then skips, previous and current hold the same prototype.
            _previousProt = _currentProt;
        }

        protected virtual void UpdateSnapshotCore(TTDObject creator, [CanBeNull] TPrototype prevPrototype,
            TPrototype curPrototype)
        {
            // The text id always follows the current prototype's original id.
            _textId?.UpdateValue(curPrototype.GetOriginalId());
        }

        public void UpdateSnapshot()
        {
            // _mustUpdate is cleared only in AfterUpdateSnapshot, so repeated calls without it
            // rebuild the prototype each time.
            if (_mustUpdate)
            {
                // The mode is fixed in the constructor; any value other than Deep or Lite throws
                // here rather than at construction.
                var settings = _prototypingMode switch
                    {
                        MonPrototypeMode.Deep => MonPrototypeSettings.Deep,
                        MonPrototypeMode.Lite => MonPrototypeSettings.Lite,
                        _ => throw new ArgumentOutOfRangeException()
                    }
                    ;
                // The cast throws InvalidCastException if the creator returns a prototype of
                // another type.
                _currentProt = (TPrototype) _creator.GetPrototype(settings);
                UpdateSnapshotCore(_creator, _previousProt, _currentProt);
            }
        }

        protected virtual void BeforeFinalActionCore()
        {
        }

        public void BeforeFinalAction()
        {
            BeforeFinalActionCore();
        }

        protected virtual void FinalActionCore()
        {
        }

        public void FinalAction()
        {
            FinalActionCore();
        }

        protected virtual void AfterFinalActionCore()
        {
        }

        public void AfterFinalAction()
        {
            AfterFinalActionCore();
        }

        public void FinalStageInternal()
        {
        }

        public void GetState(MonRuntimeStateType stateType, out IMonObjectPrototype prototype)
        {
            GetKnownState(stateType, out TPrototype protBuff);
            prototype = protBuff;
        }

        public void GetState<T>(MonRuntimeStateType stateType, out T prototype)
            where T : IMonObjectPrototype
        {
            GetState(stateType, out IMonObjectPrototype protBuff);
            prototype = (T) protBuff;
        }

        public void GetKnownState(MonRuntimeStateType stateType, out TPrototype prototype)
        {
            // Any stateType other than Current or Previous throws; a state not yet filled yields
            // the default value.
            switch (stateType)
            {
                case MonRuntimeStateType.Current:
                    prototype = _currentProt;
                    break;
                case MonRuntimeStateType.Previous:
                    prototype = _previousProt;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(stateType), stateType, null);
            }
        }

        public void Run(bool serverStart)
        {
            // Set before RunCore, so RunCore already sees IsRunning as true.
            IsRunning = true;
            RunCore(serverStart);
        }

        protected abstract void RunCore(bool isStarting);

        public void Dead(bool serverStop)
        {
            // Order: stop running, unsubscribe from the creator, run DeadCore, then notify
            // AfterDead; IsDead is not touched here.
            IsRunning = false;
            _creator.State.StateChanging -= CreatorStateChanging;
            DeadCore(serverStop);
            AfterDead?.Invoke(this, EventArgs.Empty);
        }

        protected abstract void DeadCore(bool isStopping);

        public bool IsValidDTParent()
        {
            // For managers, any saved parent counts as valid; otherwise the saved parent must
            // equal the creator's current parent by ==.
            return (_creator is IMonManager ? _savedDTParent != null : _savedDTParent == _creator.GetParent());
        }

        public MonWeakPath GetDTParentPath()
        {
            // The saved parent only decides whether a path is returned; the path itself is taken
            // from the creator's current parent.
            return _savedDTParent == null ? null : MonPathUtils.GetObjectWeakPath(_creator.GetParent());
        }

        public MonObjectStamp GetDTParentStamp()
        {
            return _creator.GetParent().Stamp;
        }

        protected virtual TRTInfo GetKnownInfo()
        {
            // The cast succeeds only when TRTInfo is MonRuntimeInfo itself, so a derived info type
            // needs an override.
            return (TRTInfo) (new MonRuntimeInfo());
        }

        public MonRuntimeInfo GetInfo()
        {
            return GetKnownInfo();
        }

        protected virtual void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            if (_textId != null) properties.Add(_textId);
        }

        protected virtual void FillProperties2(MonRuntimeObjectPropertyCollection properties)
        {
        }

        public IEnumerable<MonRuntimeObjectProperty> GetProperties()
        {
            // FillProperties runs before FillProperties2, so base and typed properties come first
            // in the result.
            var ret = new MonRuntimeObjectPropertyCollection();
            FillProperties(ret);
            FillProperties2(ret);
            return ret;
        }

        public IMonTrackingObject GetCreator()
        {
            return _creator;
        }

        protected virtual void InitializeInstanceCore()
        {
        }

        public void InitializeInstance([NotNull] MonRuntimeContext runtimeContext)
        {
            if (runtimeContext == null) throw new ArgumentNullException(nameof(runtimeContext));

            // Assigned before InitializeInstanceCore so the core can use the runtime context.
            RuntimeContext = runtimeContext;
            InitializeInstanceCore();
        }

        public TTDObject KnownCreator => _creator;

        public void Log(string message, MonLogEventType type)
        {
            Context.Log(this, message, type);
        }

        public MonIdBase GetId(MonRuntimeStateType stateType)
        {
            GetKnownState(stateType, out var protBuff);
            return protBuff.GetOriginalId();
        }

        public void Kill()
        {
            // Only marks the object dead; running state and subscriptions stay as they are.
            IsDead = true;
        }

        #endregion

        #region Non-Public Properties

        public IMonRuntimeHierarchy Parent => _parent;
        public event EventHandler AfterDead;
        public MonObjectType ObjectType { get; private set; }
        public bool IsDead
        {
            get => _isDead;
            private set => _isDead = value;
        }

        public event EventHandler<MonRuntimeObjectSnapshotChangingEventArgs> SnapshotChanging;
        public event EventHandler<MonRuntimeObjectSnapshotChangedEventArgs> SnapshotChanged;
        public bool IsRunning { get; private set; }

        public virtual MonRuntimeActionPriority FinalActionPriority => MonRuntimeActionPriority.DoesntMatter;

        public virtual MonRuntimeActionPriority RunPriority => MonRuntimeActionPriority.DoesntMatter;

        public virtual MonClientAccessCategory Category
        {
            get { return MonClientAccessCategory.Other; }
        }

        public MonRuntimeContext RuntimeContext { get; private set; }

        public sealed override void DetachFromParent(MonPipelineParameters @params)
        {
            // Detaching requires a parent; the parent performs the removal.
            if (_parent == null)
                throw new SomethingWentWrongException(string.Format(Resources.Error_Common_Cant_Be_Null, nameof(_parent)));
            _parent.Detach(@params, this);
        }

        public sealed override void SetParent(IMonRuntimeHierarchy newParent)
        {
            /// Loading objects twice with new runtime resets their internal state that may lead to data corruption
            if (_parent != null && newParent != null)
                throw new SomethingWentWrongException(
                    string.Format(Resources.Error_Common_IsAlreadyAssigned, nameof(newParent)));
            _parent = newParent;
        }

        public MonObjectStamp Stamp { get; protected set; }

        #endregion

        public sealed override bool IsRoot => false;

        public void SaveDtParent()
        {
            _savedDTParent = _creator.GetParent();
        }

        public override string ToString()
        {
            // Uses the current snapshot's id, so it reflects the last UpdateSnapshot.
            return $"{GetId(MonRuntimeStateType.Current)},{ObjectType},{Stamp}";
        }

        [PublicAPI]
        public IMonContext Context => ((IMonContextDependent)_creator).Context;

        public long SerialNumber => ((IMonProvideObjectMetaInfo)_creator).MetaInfo.SerialNumber;

        protected override void OnChildDetached(IMonRuntimeObject child)
        {
            base.OnChildDetached(child);
            // Children affect this object's snapshot only in Deep mode; in Lite mode nothing is
            // flagged or subscribed.
            if (_prototypingMode != MonPrototypeMode.Deep) return;

            _mustUpdate = true;
            // Attach and detach check the same mode, so every subscription made on attach is
            // removed here.
            child.SnapshotChanging -= ChildOnSnapshotChanging;
        }

        protected override void OnChildAttached(IMonRuntimeObject child)
        {
            base.OnChildAttached(child);
            if (_prototypingMode != MonPrototypeMode.Deep) return;

            _mustUpdate = true;
            child.SnapshotChanging += ChildOnSnapshotChanging;
        }

        private void ChildOnSnapshotChanging(object sender, MonRuntimeObjectSnapshotChangingEventArgs e)
        {
            // A child about to change its snapshot forces this parent's next UpdateSnapshot to
            // rebuild.
            _mustUpdate = true;
        }

        public void BeforeUpdateSnapshot()
        {
            if (_mustUpdate)
            {
                // The changing event carries only the previous prototype, because the new one is
                // not built yet.
                SnapshotChanging?.Invoke(this, new MonRuntimeObjectSnapshotChangingEventArgs(_previousProt));
            }
        }
        public void AfterUpdateSnapshot()
        {
            if (_mustUpdate)
            {
                SnapshotChanged?.Invoke(this, new MonRuntimeObjectSnapshotChangedEventArgs(_previousProt, _currentProt));
                // The flag is cleared only after subscribers have seen both prototypes.
                _mustUpdate = false;
            }
        }
    }
}
