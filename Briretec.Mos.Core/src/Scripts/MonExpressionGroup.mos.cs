/*
 * Models a named node in a tree of expression groups that owns two child collections, one of
 * subgroups and one of expressions, and offers create, delete, clear, copy, move, group-action and
 * CSV-import operations on them. Most public methods turn the objects they receive into ids,
 * stamps, source paths, span indexes or concurrency checks. They then call a private counterpart
 * that carries the permission and caller-access attributes, and that counterpart does the work
 * through the collection or a shared helper. Both collections are readonly and are built in the
 * constructors with this group as owner. Change notifications from either collection come through
 * the base handler, which forwards each to its own typed event. The two array properties take a
 * snapshot under Context.SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    /// Represents Expressions Group
    /// </summary>
    [DisplayName("Group")]
    public sealed class MonExpressionGroup : MonTextIdObject<IMonExpressionGroup,
        Runtime.MonRuntimeExpressionGroup, MonExpressionGroupPrototype>, IMonExpressionGroupInternal
    {
        /// <summary>
        /// Subgroup collection, owned by this group; it is read through Groups and through the
        /// explicit IMonExpressionGroup-keyed Collection.
        /// </summary>
        private readonly MonExpressionGroupCollection _groupCollection;
        /// <summary>
        /// Expression collection, owned by this group; it is read through Expressions and through
        /// the explicit MonExpression-keyed Collection.
        /// </summary>
        private readonly MonExpressionCollection _expressionCollection;

        #region Overrides

        /// <summary>
        /// <see cref="MonTextIdObject.ID"/>
        /// </summary>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Expression group name")]
        [ Validation.MonExpressionGroupIdValidation ]
        public override MonTextId ID
        {
            // Both accessors defer to the base, so the override adds only the attributes above,
            // including the group-id validation, to the property.
            get { return base.ID; }
            set { base.ID = value; }
        }

        /// <summary>
        /// Fills the child items list.
        /// </summary>
        /// <param name="items">The items.</param>
        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            // Items are appended in a fixed order: inherited children first, then subgroups, then
            // expressions.
            base.FillChildItems(items);
            // The fields are set only in the constructor bodies, so a call made before that point
            // sees null here; the checks skip any collection that is not yet set.
            if (_groupCollection != null)
            {
                items.AddRange(_groupCollection);
            }
            if (_expressionCollection != null)
            {
                items.AddRange(_expressionCollection);
            }
        }

        /// <summary>
        /// Children items changed event handler.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">The event arguments.</param>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            // The sender is compared by reference to tell the two owned collections apart. The
            // args are then cast to the element type of that collection, which throws
            // InvalidCastException if the collection raised a different args type.
            if (_groupCollection == sender)
            {
                RaiseGroupsChanged((IMonCollectionChangedArgs<IMonExpressionGroup>)e);
            }
            else if (_expressionCollection == sender)
            {
                RaiseExpressionsChanged((IMonCollectionChangedArgs<MonExpression>)e);
            }
            else
            {
                // Any sender other than the two owned collections is rejected.
                throw new ArgumentException("e");
            }
        }

        /// <summary>
        /// Gets the prototype of the object to serialize.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// An instance of <see cref="IMonPrototypeCore" />.
        /// </returns>
        public override MonExpressionGroupPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Builds a new prototype from the current state of this group each time it is called;
            // copy operations below ask for MonPrototypeSettings.Deep.
            return new MonExpressionGroupPrototype(this, settings);
        }

        /// <summary>
        /// Gets the runtime instance
        /// </summary>
        /// <returns>An instance of MonRuntimeObject class.</returns>
        protected override Runtime.MonRuntimeExpressionGroup GetRuntimeInstanceImpl()
        {
            // A new runtime wrapper is created around this group on each call to this
            // implementation.
            return new Runtime.MonRuntimeExpressionGroup(this);
        }
        #endregion

        /// <summary>
        /// Explicit interface member that forwards path-change notices, with their updateSignal
        /// flag, to the inherited handler.
        /// </summary>
        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            PathChangedHandler(updateSignal);
        }

        #region Expressions
        /// <summary>
        /// Private backing event; outside code can subscribe only through the explicit
        /// IMonHierarchicalNode&lt;MonExpression&gt;.ChildItemsChanged below.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<MonExpression>> ExpressionsChanged;

        /// <summary>
        /// The class implements ChildItemsChanged for two element types, so each version is
        /// explicit and the caller picks one by casting to the matching interface.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<MonExpression>> IMonHierarchicalNode<MonExpression>.ChildItemsChanged
        {
            add { ExpressionsChanged += value; }
            remove { ExpressionsChanged -= value; }
        }

        private void RaiseExpressionsChanged(IMonCollectionChangedArgs<MonExpression> e)
        {
            // Fires only when a handler is attached; the sender reported is this group, not the
            // collection that changed.
            if (ExpressionsChanged != null)
            {
                ExpressionsChanged(this, e);
            }
        }
        #endregion

        #region Groups
        /// <summary>
        /// Private backing event for subgroup changes, reachable only through
        /// IMonHierarchicalNode&lt;IMonExpressionGroup&gt;.ChildItemsChanged.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonExpressionGroup>> GroupsChanged;

        event EventHandler<IMonCollectionChangedArgs<IMonExpressionGroup>> IMonHierarchicalNode<IMonExpressionGroup>.ChildItemsChanged
        {
            add { GroupsChanged += value; }
            remove { GroupsChanged -= value; }
        }

        /// <summary>
        /// Mirrors RaiseExpressionsChanged: nothing happens without subscribers, and the sender is
        /// this group.
        /// </summary>
        private void RaiseGroupsChanged(IMonCollectionChangedArgs<IMonExpressionGroup> e)
        {
            if (GroupsChanged != null)
            {
                GroupsChanged(this, e);
            }
        }
        #endregion

        #region Group collection

        /// <summary>
        /// Creates Expression group
        /// </summary>
        /// <param name="groupId">Group id</param>
        /// <returns>Expression group </returns>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.CreateExpression)]
        [DisplayName("Create group")]
        public MonExpressionGroup CreateGroup(MonTextId groupId)
        {
            // The public entry always creates with MonInstanceOptions.AsNew(); the internal
            // overload lets other code in the assembly pass its own options.
            return this.CreateGroupInternal(groupId, MonInstanceOptions.AsNew());
        }

        internal MonExpressionGroup CreateGroupInternal(MonTextId groupId, MonInstanceOptions options)
        {
            // The new group shares this group's Context. It is constructed before it is added, so
            // if AddItem throws, the caller gets no instance.
            var res = new MonExpressionGroup(this.Context, groupId, options);
            _groupCollection.AddItem(res);

            return res;
        }

        /// <summary>
        /// Deletes group
        /// </summary>
        /// <param name="group">Group to delete.</param>
        public void DeleteGroup([NotNull] IMonExpressionGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            // A single group is deleted by wrapping its ID and Stamp in one-element arrays and
            // using the batch path.
            DeleteGroups(new MonTextId[] { @group.ID }, new MonObjectStamp[] { group.Stamp });
        }

        /// <summary>
        /// Deletes group
        /// </summary>
        /// <param name="ids">Group ids.</param>
        /// <param name="stamps">Group stamps.</param>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.DeleteExpression)]
        [MonCallerAccess]
        [DisplayName("Delete group(s)")]
        private void DeleteGroups(IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            // If the collection is unset, nothing is removed and no error is raised.
            if (this._groupCollection != null)
            {
                // ids and stamps are parallel lists: element i of one describes the same group as
                // element i of the other.
                _groupCollection.RemoveItems(ids, stamps);
            }
        }

        /// <summary>
        /// Deletes group
        /// </summary>
        /// <param name="groups">Group.</param>
        public void DeleteGroups([NotNull] IList<IMonExpressionGroup> groups)
        {
            if (groups == null)
            {
                throw new ArgumentNullException("groups");
            }

            // Both arrays are built from groups in the same order so they stay parallel; a null
            // element throws NullReferenceException here.
            MonTextId[] ids = groups.Select(x => x.ID).ToArray();
            MonObjectStamp[] stamps = groups.Select(x => x.Stamp).ToArray();
            this.DeleteGroups(ids, stamps);
        }

        /// <summary>
        /// Clears groups
        /// </summary>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.DeleteExpression)]
        [MonCallerAccess]
        [DisplayName("Clear groups")]
        private void ClearGroupsPrivate(MonConcurrencyCheck check)
        {
            // The clear is handed to the shared utility together with the check taken by
            // ClearGroups.
            MonCollectionUtils.ClearUtils(_groupCollection, check);
        }

        /// <summary>
        /// Clears groups
        /// </summary>
        public void ClearGroups()
        {
            // The null-conditional yields null for an unset collection, and null > 0 is false, so
            // both an unset and an empty collection skip the clear entirely.
            if (_groupCollection?.Count > 0)
            {
                // The concurrency check is read from the collection just before the clear and
                // passed into the attributed private method.
                ClearGroupsPrivate(MonMosUtils.GetLastConcurrencyCheck(_groupCollection));
            }
        }

        /// <summary>
        /// Copies group.
        /// </summary>
        /// <param name="newId">New group id.</param>
        /// <param name="path">Source group path.</param>
        /// <returns>Copied group instance.</returns>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.CreateExpression | Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess]
        [DisplayName("Copy group")]
        public MonExpressionGroup CopyGroup(MonTextId newId, MonStrongPath path)
        {
            // Recreate is called with one id and one source path, and the single result is taken
            // from index 0 of the returned array.
            var res = this.Recreate<MonExpressionGroup, MonTextId>(new MonTextId[] { newId }, new MonStrongPath[] { path }, this.Context, MonPrototypeSettings.Deep)[0];
            return res;
        }

        /// <summary>
        /// Copies group.
        /// </summary>
        /// <param name="groupIds">Group ids.</param>
        /// <param name="paths">Source group path.</param>
        /// <returns>Copied group instances.</returns>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.CreateExpression | Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess]
        [DisplayName("Copy group(s)")]
        public MonExpressionGroup[] CopyGroups(IList<MonTextId> groupIds, IList<MonStrongPath> paths)
        {
            // groupIds and paths are passed as given; element i of each describes the same copy.
            var res = this.Recreate<MonExpressionGroup, MonTextId>(groupIds, paths, this.Context, MonPrototypeSettings.Deep);
            return res;
        }

        /// <summary>
        /// Moves group
        /// </summary>
        /// <param name="srcPath">Source group path</param>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move expression group")]
        private void MoveGroup([NotNull] MonStrongPath srcPath)
        {
            // The shared helper moves the group found at srcPath into this group as the target
            // node.
            MonMosUtils.MoveObjectHelper<MonTextId, IMonExpressionGroup, IMonExpressionGroupInternal>(srcPath, this);
        }

        /// <summary>
        /// Moves group
        /// </summary>
        /// <param name="group">Source group</param>
        public void MoveGroup(MonExpressionGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }
            // The group is turned into its object path so the move goes through the attributed
            // path-based overload.
            this.MoveGroup(group.GetObjectPath());
        }

        /// <summary>
        /// Moves groups
        /// </summary>
        /// <param name="srcPath">Source group path</param>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move expression group(s)")]
        private void MoveGroups([NotNull] MonStrongPath[] srcPath)
        {
            if (srcPath == null)
            {
                throw new ArgumentNullException("srcPath");
            }
            // Paths are moved one by one, in array order, through the single-path overload.
            foreach (var src in srcPath)
            {
                MoveGroup(src);
            }
        }

        /// <summary>
        /// Moves groups
        /// </summary>
        /// <param name="groups">Source groups</param>
        public void MoveGroups(MonExpressionGroup[] groups)
        {
            if (groups == null)
            {
                throw new ArgumentNullException("groups");
            }

            // Each group is turned into its path in input order; a null element throws
            // NullReferenceException.
            var paths = groups.Select(x => x.GetObjectPath()).ToArray();
            this.MoveGroups(paths);
        }

        /// <summary>
        /// Gets expression groups.
        /// </summary>
        [MonChildContainer]
        public MonExpressionGroup[] Groups
        {
            get
            {
                // The lock on the shared context root makes the snapshot consistent with other
                // code that holds the same lock; the caller gets a new array, not the live
                // collection.
                lock (Context.SyncRoot)
                {
                    // Items are cast to the concrete class; an item that implements only
                    // IMonExpressionGroup would throw InvalidCastException.
                    var res = this._groupCollection.Cast<MonExpressionGroup>().ToArray();
                    return res;
                }
            }
        }

        /// <summary>
        /// Exposes the live subgroup collection without locking or copying, for code that works
        /// through the internal interface.
        /// </summary>
        IMonObjectCollection<MonTextId, IMonExpressionGroup> IMonHierarchicalNodeInternal<MonTextId, IMonExpressionGroup>.Collection
        {
            get { return _groupCollection; }
        }

        #endregion

        #region Expression collection

        /// <summary>
        /// Creates expression
        /// </summary>
        /// <param name="id">Expression id.</param>
        /// <returns>Expression instance.</returns>
        [MonCallerAccess]
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.CreateExpression)]
        [DisplayName("Create expression")]
        public MonExpression CreateExpression(MonTextId id)
        {
            // Same pattern as CreateGroup: public creation uses AsNew options, and internal
            // callers may pass other options.
            return this.CreateExpressionInternal(id, MonInstanceOptions.AsNew());
        }

        internal MonExpression CreateExpressionInternal(MonTextId id, MonInstanceOptions options)
        {
            // The expression shares this group's Context and is added only after it is fully
            // constructed.
            var res = new MonExpression(this.Context, id, options);
            _expressionCollection.AddItem(res);

            return res;
        }

        /// <summary>
        /// Static check that throws if the id is already in use; a null collection is treated as
        /// having no ids to clash with.
        /// </summary>
        internal static void ThrowIfExpressionWithSameIdExists(MonTextId id, [CanBeNull] IMonObjectCollection<MonTextId, MonExpression> expressions)
        {
            // Casting to object makes this a plain reference check and bypasses any == operator
            // defined on MonTextId.
            if ((object)id == null)
            {
                throw new ArgumentNullException("id");
            }
            if (expressions == null)
            {
                return;
            }

            // The message is formatted with id.Text, and the id itself is attached to the
            // DuplicateIdException.
            if (expressions.ContainsId(id))
            {
                throw new DuplicateIdException(
                    string.Format(Properties.Resources.Error_MonExpressionGroup_ThrowIfExpressionWithSameIdExists_Expression_with_same_id___0___already_exists, id.Text), id);
            }
        }

        /// <summary>
        /// Deletes expression
        /// </summary>
        /// <param name="expr">Expression to delete.</param>
        public void DeleteExpression(MonExpression expr)
        {
            if (expr == null)
            {
                throw new ArgumentNullException("expr");
            }
            // A single expression is deleted by wrapping its ID and Stamp into the parallel lists
            // taken by the batch path.
            this.DeleteExpressions(new MonTextId[] { expr.ID }, new MonObjectStamp[] { expr.Stamp });
        }

        /// <summary>
        /// Deletes expression(s)
        /// </summary>
        /// <param name="ids">Expression ids.</param>
        /// <param name="stamps">Expression stamps.</param>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.DeleteExpression)]
        [MonCallerAccess]
        [DisplayName("Delete expression(s)")]
        private void DeleteExpressions(IList<MonTextId> ids, IList<MonObjectStamp> stamps)
        {
            // If the collection is unset, the deletion does nothing and raises no error.
            if (this._expressionCollection != null)
            {
                _expressionCollection.RemoveItems(ids, stamps);
            }
        }

        /// <summary>
        /// Deletes expression(s)
        /// </summary>
        /// <param name="expressions">Expressions.</param>
        public void DeleteExpressions(IList<MonExpression> expressions)
        {
            // Rejects a null list before any ids or stamps are read.
            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }
            // ids and stamps come from the same list in the same order; a null element throws
            // NullReferenceException.
            MonTextId[] ids = expressions.Select(x => x.ID).ToArray();
            MonObjectStamp[] stamps = expressions.Select(x => x.Stamp).ToArray();
            this.DeleteExpressions(ids, stamps);
        }

        /// <summary>
        /// Deletes expression(s).
        /// </summary>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.DeleteExpression)]
        [MonCallerAccess]
        [DisplayName("Delete expression(s)")]
        private void DeleteExpressionsPrivate(int index, int count, MonObjectStamp uid)
        {
            if (this._expressionCollection != null)
            {
                // Removes count expressions starting at index, passing uid to the collection along
                // with the span.
                _expressionCollection.RemoveSpan(index, count, uid);
            }
        }

        /// <summary>
        /// Deletes expression(s).
        /// </summary>
        public void DeleteExpressions(int index, int count)
        {
            // An unset or empty collection skips the deletion, so the index and count are not
            // checked in that case.
            if (_expressionCollection?.Count > 0)
            {
                // The Stamp of the item returned by GetItemByIndex(index, count) becomes the uid
                // passed with the same span.
                var uid = _expressionCollection.GetItemByIndex(index, count).Stamp;
                DeleteExpressionsPrivate(index, count, uid);
            }
        }

        /// <summary>
        /// Clears expressions
        /// </summary>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.DeleteExpression)]
        [MonCallerAccess]
        [DisplayName("Clear expressions")]
        private void ClearExpressionsPrivate(MonConcurrencyCheck check)
        {
            // Same shared clear utility as for groups, applied to the expression collection.
            MonCollectionUtils.ClearUtils(_expressionCollection, check);
        }

        /// <summary>
        /// Clears expressions
        /// </summary>
        public void ClearExpressions()
        {
            // As in ClearGroups, an unset or empty collection skips the clear and no check is
            // read.
            if (_expressionCollection?.Count > 0)
            {
                ClearExpressionsPrivate(MonMosUtils.GetLastConcurrencyCheck(_expressionCollection));
            }
        }

        /// <summary>
        /// Copies expression.
        /// </summary>
        /// <param name="id">Expression id.</param>
        /// <param name="path">Source expression path.</param>
        /// <returns>Copied expression instance.</returns>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.CreateExpression | Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess]
        [DisplayName("Copy expression")]
        public MonExpression CopyExpression(MonTextId id, MonStrongPath path)
        {
            // One id and one source path go in, and element 0 of the returned array is the copy.
            var res = this.Recreate<MonExpression, MonTextId>(new MonTextId[] { id }, new MonStrongPath[] { path }, this.Context, MonPrototypeSettings.Deep)[0];
            return res;
        }

        /// <summary>
        /// Copies expression.
        /// </summary>
        /// <param name="ids">Expression ids.</param>
        /// <param name="paths">Source expression path.</param>
        /// <returns>Copied expression instances.</returns>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.CreateExpression | Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess]
        [DisplayName("Copy expression(s)")]
        public MonExpression[] CopyExpressions([NotNull]IList<MonTextId> ids, [NotNull]IList<MonStrongPath> paths)
        {
            // ids and paths are parallel lists passed to Recreate unchanged.
            var res = this.Recreate<MonExpression, MonTextId>(ids, paths, this.Context, MonPrototypeSettings.Deep);
            return res;
        }

        /// <summary>
        /// Copies expression(s).
        /// </summary>
        /// <param name="ids">Expression ids.</param>
        /// <param name="sourcePath">Source expression path.</param>
        /// <param name="index">Expression start index.</param>
        /// <param name="count">Expression count.</param>
        /// <param name="checker">UID of copyied object.</param>
        /// <returns>Copied expression instances.</returns>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.CreateExpression | Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess]
        [DisplayName("Copy expression(s)")]
        private MonExpression[] CopyExpressionsPrivate(IList<MonTextId> ids, MonStrongPath sourcePath, int index, int count, MonObjectStamp checker)
        {
            // The span variant takes a factory that builds each MonExpression from the context, id
            // and options it is given. ids supplies the new ids for the span of count items
            // starting at index in sourcePath.
            var res = this.RecreateSpan<MonExpression, MonTextId>((ctx, id, opt) => new MonExpression(ctx, id, opt), ids, sourcePath, index, count, checker, MonPrototypeSettings.Deep);
            return res;
        }

        /// <summary>
        /// Copies expression instances.
        /// </summary>
        /// <param name="ids">Ids of expressions.</param>
        /// <param name="source">Source expression instance.</param>
        /// <param name="index">Expression start index.</param>
        /// <param name="count">Expression count.</param>
        /// <returns>Copied expression instances.</returns>
        public MonExpression[] CopyExpressions(IList<MonTextId> ids, IMonExpressionGroup source, int index, int count)
        {
            // Both arguments are checked here, before the source collection is read.
            if (ids == null)
            {
                throw new ArgumentNullException("ids");
            }
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // The source is cast to the internal interface to reach its collection; a source that
            // does not implement it throws InvalidCastException. Unlike MoveExpressions, there is
            // no emptiness check before GetItemByIndex.
            var uid = ((IMonHierarchicalNodeInternal<MonTextId, MonExpression>)source).Collection.GetItemByIndex(index, count).Stamp;
            // The source is passed on by path, together with the stamp read from its collection.
            var sourcePath = source.GetObjectPath();
            var res = CopyExpressionsPrivate(ids, sourcePath, index, count, uid);
            return res;
        }

        /// <summary>
        /// Moves expression
        /// </summary>
        /// <param name="srcPath">Source expression path</param>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move expression")]
        private void MoveExpression([NotNull] MonStrongPath srcPath)
        {
            // The same move helper as for groups, with MonExpression as the element type and this
            // group as the target.
            MonMosUtils.MoveObjectHelper<MonTextId, MonExpression, IMonExpressionGroupInternal>(srcPath, this);
        }

        /// <summary>
        /// Moves expression
        /// </summary>
        /// <param name="expression">Source expression</param>
        public void MoveExpression(MonExpression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }
            // The expression is turned into its path so the move goes through the attributed
            // path-based overload.
            this.MoveExpression(expression.GetObjectPath());
        }

        /// <summary>
        /// Moves expressions
        /// </summary>
        /// <param name="srcPaths">Source expression path</param>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move expression(s)")]
        private void MoveExpressions([NotNull] MonStrongPath[] srcPaths)
        {
            if (srcPaths == null)
            {
                throw new ArgumentNullException("srcPaths");
            }
            // Each path is moved in array order by the single-path overload.
            foreach (var src in srcPaths)
            {
                this.MoveExpression(src);
            }
        }

        /// <summary>
        /// Moves expressions
        /// </summary>
        /// <param name="expressions">Source expressions</param>
        public void MoveExpressions(IList<MonExpression> expressions)
        {
            if (expressions == null)
            {
                throw new ArgumentNullException("expressions");
            }
            // Paths are built in list order; a null element throws NullReferenceException.
            var paths = expressions.Select(x => x.GetObjectPath()).ToArray();
            this.MoveExpressions(paths);
        }

        /// <summary>
        /// Moves expressions
        /// </summary>
        /// <param name="sourcePath">Source expression path</param>
        /// <param name="index">Expression start index.</param>
        /// <param name="count">Expression count.</param>
        /// <param name="check">Check.</param>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move expression(s)")]
        private void MoveExpressionsPrivate([NotNull]MonStrongPath sourcePath, int index, int count, MonObjectStamp check)
        {
            // A null path is rejected here, before the span helper is called.
            if (sourcePath == null)
            {
                throw new ArgumentNullException("sourcePath");
            }
            // Moves count expressions starting at index from the group at sourcePath into this
            // group, passing check along with the span.
            MonMosUtils.MoveObjectSpanUtils<MonTextId, MonExpression, IMonExpressionGroupInternal>(sourcePath, this, index, count, check);
        }

        /// <summary>
        /// Moves expression(s)
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="index">Expression start index.</param>
        /// <param name="count">Expression count.</param>
        public void MoveExpressions(IMonExpressionGroup source, int index, int count)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // The source collection is reached through the internal interface, so a source without
            // it throws InvalidCastException.
            var ec = ((IMonHierarchicalNodeInternal<MonTextId, MonExpression>)source).Collection;
            // An unset or empty source collection turns the call into a no-op, so the index and
            // count are not checked.
            if (ec != null && ec.Count > 0)
            {
                // The Stamp of the item returned for this span becomes the check passed to the
                // private move.
                var check = ec.GetItemByIndex(index, count).Stamp;
                var sourcePath = source.GetObjectPath();
                MoveExpressionsPrivate(sourcePath, index, count, check);
            }
        }

        /// <summary>
        /// Exposes the live expression collection, without lock or copy, to code that works through
        /// the internal interface.
        /// </summary>
        IMonObjectCollection<MonTextId, MonExpression> IMonHierarchicalNodeInternal<MonTextId, MonExpression>.Collection
        {
            get { return _expressionCollection; }
        }
        #endregion

        /// <summary>
        /// Performs group action.
        /// </summary>
        /// <param name="settings">Action settings.</param>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.GroupAction)]
        [MonCallerAccess]
        [DisplayName("Group action")]
        private void PerformActionPrivate(GroupActions.MonExpressionGroupActionSettings settings, IList<MonConcurrencyCheck> concurrencyChecks)
        {
            // A new action object runs on each call, with the settings wrapped in their prepared
            // form and the checks gathered by PerformAction.
            new GroupActions.MonExpressionGroupAction().PerformGroupAction(this, new GroupActions.MonExpressionPreparedGroupActionSettings(settings), concurrencyChecks);
        }

        /// <summary>
        /// Performs group action.
        /// </summary>
        /// <param name="settings">Action settings.</param>
        public void PerformAction(GroupActions.MonExpressionGroupActionSettings settings)
        {
            // Checks are gathered across this group's hierarchy before the action, with
            // settings.ApplyToSubgroups passed to the helper; null settings throw
            // NullReferenceException here.
            var concurrencyChecks = MonMosUtils.GetHierarchyConcurrencyChecks<MonTextId, IMonExpressionGroup, MonTextId, MonExpression>(this, settings.ApplyToSubgroups);
            this.PerformActionPrivate(settings, concurrencyChecks);
        }

        /// <summary>
        /// Imports data from CSV.
        /// </summary>
        /// <param name="text">CSV text.</param>
        [MonPermission(Briretec.Mos.Core.Permissions.MonScriptPermissions.CreateExpression | Briretec.Mos.Core.Permissions.MonScriptPermissions.UpdateExpression)]
        [MonCallerAccess]
        [DisplayName("Import csv")]
        public void ImportCsv(string text)
        {
            // Parsing and applying the CSV text is left to the script manager, with this group as
            // the target.
            MonScriptManager.ImportCsv(this, text);
        }

        /// <summary>
        /// Gets expressions.
        /// </summary>
        [MonChildContainer]
        public MonExpression[] Expressions
        {
            get
            {
                lock (Context.SyncRoot)
                {
                    // Snapshot taken under the context lock; the cast to MonExpression throws if
                    // the collection holds any other element type.
                    var res = this._expressionCollection.Cast<MonExpression>().ToArray();
                    return res;
                }
            }
        }

        #region MonCreator logic

        /// <summary>
        /// Creation path used by CreateGroupInternal: the group starts with empty subgroup and
        /// expression collections.
        /// </summary>
        internal MonExpressionGroup(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            this._groupCollection = new MonExpressionGroupCollection(this, Array.Empty<MonExpressionGroup>());
            this._expressionCollection = new MonExpressionCollection(this, Array.Empty<MonExpression>());
        }

        /// <summary>
        /// Builds a group from existing children and a given stamp, with no context argument.
        /// </summary>
        protected MonExpressionGroup(MonTextId id, MonExpressionGroup[] groups, MonExpression[] expressions, MonObjectStamp stamp)
            : base(id, stamp)
        {
            // The given arrays seed the collections, which are owned by this group.
            this._groupCollection = new MonExpressionGroupCollection(this, groups);
            this._expressionCollection = new MonExpressionCollection(this, expressions);
        }
        #endregion
    }
}
