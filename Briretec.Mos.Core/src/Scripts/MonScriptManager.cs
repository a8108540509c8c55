using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.GroupActions;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.License;

namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    ///   Root element of the script object's tree.
    /// </summary>
    public sealed class MonScriptManager : MonManagerBase<MonRuntimeScriptManager, MonManagerPrototype<MonScriptManager>>,
        IMonExpressionGroupInternal, IMonHierarchicalNodeInternal<MonTextId, MonModule>, IMonHierarchicalNode<MonModule>
    {
        #region Statements

        /// <summary>
        ///   Identifier of the <see cref="MonScriptManager" /> singleton in a system.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
        public static readonly MonTextId ScriptManagerId = new MonTextId(@"ScriptManager");

        /// <summary>
        /// Prefix that marks a data trigger entry in a trigger string.
        /// </summary>
        public const string DATA_TRIGGER_STRING_PREFIX = "dt=";

        /// <summary>
        /// Prefix that marks a periodic trigger entry in a trigger string.
        /// </summary>
        public const string PERIODIC_TRIGGER_STRING_PREFIX = "pt=";

        /// <summary>
        /// Separates a trigger's properties within one trigger entry.
        /// </summary>
        public const string TRIGGER_PROPERTY_SEPARATOR = ":";

        /// <summary>
        /// Separates one trigger entry from the next.
        /// </summary>
        public const string TRIGGER_SEPARATOR = ";";

        #endregion

        #region Private fields

        /// <summary>
        ///   A list of modules instances that belongs to this script manager object.
        /// </summary>
        private MonModuleCollection _moduleCollection;

        /// <summary>
        ///   A list of groups instances that belongs to this script manager object.
        /// </summary>
        private MonExpressionGroupCollection _groupCollection;

        /// <summary>
        ///   A list of expression instances that belongs to this script manager object.
        /// </summary>
        private MonExpressionCollection _expressionCollection;

        #endregion

        #region Events

        private event EventHandler<IMonCollectionChangedArgs<MonModule>> ChildItemsChanged;

        private void RaiseModulesChanged(IMonCollectionChangedArgs<MonModule> e)
        {
            ChildItemsChanged?.Invoke(this, e);
        }

        event EventHandler<IMonCollectionChangedArgs<MonModule>> IMonHierarchicalNode<MonModule>.
            ChildItemsChanged
        {
            add { ChildItemsChanged += value; }
            remove { ChildItemsChanged -= value; }
        }

        IMonObjectCollection<MonTextId, MonModule> IMonHierarchicalNodeInternal<MonTextId, MonModule>.Collection => _moduleCollection;

        private event EventHandler<IMonCollectionChangedArgs<MonExpression>> ExpressionsChanged;

        private void RaiseExpressionChanged(IMonCollectionChangedArgs<MonExpression> e)
        {
            ExpressionsChanged?.Invoke(this, e);
        }

        event EventHandler<IMonCollectionChangedArgs<MonExpression>> IMonHierarchicalNode<MonExpression>.
            ChildItemsChanged
        {
            add { ExpressionsChanged += value; }
            remove { ExpressionsChanged -= value; }
        }

        private event EventHandler<IMonCollectionChangedArgs<IMonExpressionGroup>> GroupsChanged;

        private void RaiseGroupChanged(IMonCollectionChangedArgs<IMonExpressionGroup> e)
        {
            GroupsChanged?.Invoke(this, e);
        }

        event EventHandler<IMonCollectionChangedArgs<IMonExpressionGroup>> IMonHierarchicalNode
            <IMonExpressionGroup>.ChildItemsChanged
        {
            add { GroupsChanged += value; }
            remove { GroupsChanged -= value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The context holds one script manager, always under ScriptManagerId; its collections come
        /// from FillCore.
        /// </summary>
        internal MonScriptManager([NotNull] IMonContext context, MonInstanceOptions options)
            : base(context, ScriptManagerId, options)
        {
        }

        #endregion

        #region Object Management

        /// <summary>
        /// The three collections are rebuilt from the object tree snapshot. Until this runs they
        /// are null, which is why the delete, clear and fill helpers guard with a null check.
        /// </summary>
        protected override void FillCore(IMonObjectTreeInfo objectTree)
        {
            SlotNumber = objectTree.Scripts.SlotNumber;
            _moduleCollection = new MonModuleCollection(this, objectTree.Scripts.Modules);
            _groupCollection = new MonExpressionGroupCollection(this, objectTree.Scripts.Groups);
            _expressionCollection = new MonExpressionCollection(this, objectTree.Scripts.Expressions);
        }

        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            // Base items come first, then modules, groups and expressions. A null collection
            // contributes nothing, so a manager that has not been filled yields only the base
            // items.
            base.FillChildItems(items);
            if (_moduleCollection != null)
            {
                items.AddRange(_moduleCollection);
            }
            if (_groupCollection != null)
            {
                items.AddRange(_groupCollection);
            }
            if (_expressionCollection != null)
            {
                items.AddRange(_expressionCollection);
            }
        }

        protected override void ChildItemsChangedCoreHandler(object sender,
            IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            // The sender decides which typed event is raised. Each collection raises with args
            // typed to its own item type, so the cast is valid only when the sender matches the
            // collection.
            if (ReferenceEquals(_moduleCollection, sender))
            {
                RaiseModulesChanged((IMonCollectionChangedArgs<MonModule>)e);
            }
            else if (ReferenceEquals(_groupCollection, sender))
            {
                RaiseGroupChanged((IMonCollectionChangedArgs<IMonExpressionGroup>)e);
            }
            else if (ReferenceEquals(_expressionCollection, sender))
            {
                RaiseExpressionChanged((IMonCollectionChangedArgs<MonExpression>)e);
            }
            else
            {
                // Only the three collections created in FillCore are expected to report here. Any
                // other sender means the handler was attached to a foreign collection, so it fails
                // instead of dropping the change silently.
                throw new ArgumentException("e");
            }
        }

        #endregion

        public override MonManagerPrototype<MonScriptManager>
            GetKnownPrototype(MonPrototypeSettings settings)
        {
            // The prototype reflects only this manager and the requested mode. The rest of the
            // settings are not passed on.
            return new MonManagerPrototype<MonScriptManager>(this, settings.Mode);
        }

        /// <inheritdoc />
        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            // This manager is the root of the script tree and has no parent path to follow, so
            // path change notifications are rejected.
            throw new NotSupportedException();
        }

        protected override MonRuntimeScriptManager GetRuntimeInstanceImpl()
        {
            return new MonRuntimeScriptManager(this);
        }

        #region Module Hierarchy

        /// <summary>
        ///   Gets the list of all modules from this container.
        /// </summary>
        /// <value>Collection of modules.</value>
        [MonChildContainer]
        public MonModule[] Modules
        {
            get
            {
                // The array is copied while holding the context lock. Later changes to the
                // collection do not affect the returned array.
                lock (Context.SyncRoot)
                {
                    return _moduleCollection.ToArray();
                }
            }
        }

        /// <summary>
        /// Adds a new module instance to this collection.
        /// </summary>
        /// <param name="moduleId">A unique identifier of the module.</param>
        /// <exception cref="InvalidOperationException">if <paramref name="moduleId"/> already exists in the collection.</exception>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateModule)]
        [DisplayName("Create module")]
        public MonModule CreateModule([NotNull] MonTextId moduleId)
        {
            return CreateModuleInternal(moduleId, MonInstanceOptions.AsNew());
        }

        internal MonModule CreateModuleInternal([NotNull] MonTextId moduleId,
            MonInstanceOptions options)
        {
            // Null is rejected before the module is constructed, so nothing is added to the
            // collection for a null id.
            if (moduleId == null)
                throw new ArgumentNullException(nameof(moduleId));

            var module = new MonModule(Context, moduleId, options);
            // AddItem is given the module only after it is fully constructed. The documented
            // duplicate-id failure therefore leaves no half-added module.
            _moduleCollection.AddItem(module);
            return module;
        }

        /// <summary>
        ///   Deletes a module.
        /// </summary>
        /// <param name="ids">A collection of the module IDs.</param>
        /// <param name="stamps">A collection of the module concurrency stamps. Must be not <c>null</c>.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="stamps" /> is <c>null</c>.</exception>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.DeleteModule)]
        [DisplayName("Delete module(s)")]
        void DeleteModules(IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            // Stamps are required because every removal is checked against the stamp the caller
            // last saw. Ids are passed on unchecked.
            if (stamps == null)
                throw new ArgumentNullException(nameof(stamps));

            _moduleCollection.RemoveItems(ids, stamps);
        }

        /// <summary>
        ///   Initiates module deleting. The call can be initiated by external system to remove the module.
        /// </summary>
        /// <param name="module">Module to delete. Must be not <c>null</c>.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="module" /> is <c>null</c>.</exception>
        public void DeleteModule([NotNull] MonModule module)
        {
            if (module == null)
                throw new ArgumentNullException(nameof(module));

            // A single module is wrapped as one-element id and stamp arrays so it goes through the
            // same permission-checked, stamp-checked path as a batch delete.
            DeleteModules(new[] { module.ID }, new[] { module.Stamp });
        }

        /// <summary>
        ///   Initiates modules deleting. The call can be initiated by external system to remove the <paramref name="modules" />.
        /// </summary>
        /// <param name="modules">A list of modules to delete. Must be not <c>null</c>.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="modules" /> is <c>null</c>.</exception>
        public void DeleteModules([NotNull] IList<MonModule> modules)
        {
            if (modules == null)
                throw new ArgumentNullException(nameof(modules));

            // Ids and stamps are projected in the same order, so index i of both arrays describes
            // the same module. RemoveItems pairs them positionally.
            var ids = modules.Select(x => x.ID).ToArray();
            var stamps = modules.Select(x => x.Stamp).ToArray();
            DeleteModules(ids, stamps);
        }

        /// <summary>
        /// Deletes all modules with optimistic concurrency turned off.
        /// </summary>
        /// <param name="index">The index of the first element.</param>
        /// <param name="count">The count of the elements.</param>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.DeleteModule)]
        [DisplayName("Delete module(s)")]
        void DeleteModulesPrivate(int index, int count, MonObjectStamp uid)
        {
            _moduleCollection?.RemoveSpan(index, count, uid);
        }

        /// <summary>
        /// Deletes all modules and obtains data to delete with optimistic concurrency turned off.
        /// </summary>
        /// <param name="index">The index of the first element.</param>
        /// <param name="count">The count of the elements.</param>
        public void DeleteModules(int index, int count)
        {
            // With an empty or unfilled collection nothing is deleted and no stamp is read.
            // GetItemByIndex is only asked for a stamp when there is at least one item.
            if (_moduleCollection?.Count > 0)
            {
                // The stamp is read from the span at the moment of the call and passed through.
                // RemoveSpan then compares against the state the caller saw, not a caller-supplied
                // stamp.
                var uid = _moduleCollection.GetItemByIndex(index, count).Stamp;
                DeleteModulesPrivate(index, count, uid);
            }
        }

        /// <summary>
        ///   Copies module.
        /// </summary>
        /// <param name="moduleId">The source. Must not be <c>null</c>.</param>
        /// <param name="modulePath">Destination folder identifier.</param>
        /// <returns>A copy of <paramref name="moduleId"/>.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="moduleId" /> is <c>null</c>.</exception>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateModule | MonScriptPermissions.UpdateModule)]
        [DisplayName("Copy module")]
        public MonModule CopyModule(MonTextId moduleId, MonStrongPath modulePath)
        {
            // Recreate works on arrays, so the single id and path are wrapped and the one result
            // is unwrapped with [0]. The copy is deep, so children are recreated as well.
            return MonPathUtils.Recreate<MonModule, MonTextId>(
                this, new[] { moduleId }, new[] { modulePath }, Context, MonPrototypeSettings.Deep)[0];
        }

        /// <summary>
        ///   Copies an array of modules.
        /// </summary>
        /// <param name="moduleIds">The source. Must not be <c>null</c>.</param>
        /// <param name="modulePaths">Destination groups path.</param>
        /// <returns>A copy of <paramref name="moduleIds"/>.</returns>
        /// <exception cref="ArgumentNullException">
        /// If any of the <paramref name="moduleIds" /> <paramref name="modulePaths"/> is <c>null</c>.
        /// </exception>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateModule | MonScriptPermissions.UpdateModule)]
        [DisplayName("Copy module(s)")]
        public MonModule[] CopyModules([NotNull] MonTextId[] moduleIds, [NotNull] MonStrongPath[] modulePaths)
        {
            return MonPathUtils.Recreate<MonModule, MonTextId>(
               this, moduleIds, modulePaths, Context, MonPrototypeSettings.Deep);
        }

        /// <summary>
        ///   Inner copy implementation.
        /// </summary>
        /// <param name="ids">The collection of source.</param>
        /// <param name="sourcePath">The identifier of source folder.</param>
        /// <param name="index">The index of the first element.</param>
        /// <param name="count">The count of element to copy.</param>
        /// <param name="checker">The concurrency checker.</param>
        /// <returns>A copy of <paramref name="ids"/>.</returns>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateModule | MonScriptPermissions.UpdateModule)]
        [DisplayName("Copy module(s)")]
        MonModule[] CopyModulesPrivate(IList<MonTextId> ids, MonStrongPath sourcePath, int index, int count, MonObjectStamp checker)
        {
            return MonPathUtils.RecreateSpan<MonModule, MonTextId>(this,
                (ctx, id, opt) => new MonModule(ctx, id, opt),
                ids, sourcePath, index, count, checker, MonPrototypeSettings.Deep);
        }

        public MonModule[] CopyModules(IList<MonTextId> ids, int index, int count)
        {
            if (ids == null)
                throw new ArgumentNullException(nameof(ids));

            // The concurrency stamp is taken from this manager's own module collection. The span
            // index and count therefore refer to the modules held here.
            var checker = ((IMonHierarchicalNodeInternal<MonTextId, MonModule>)this).Collection.GetItemByIndex(index, count).Stamp;
            // The source path is this manager itself. Copied modules are recreated from the
            // modules it already holds.
            var sourcePath = MonPathUtils.GetObjectPath(this);
            return CopyModulesPrivate(ids, sourcePath, index, count, checker);
        }

        /// <summary>
        ///   Imports script object strings into collection.
        /// </summary>
        /// <param name="moduleIds">An identifier collection.</param>
        /// <param name="strings">The collection of the source scripts. Must not be <c>null</c>.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="strings" /> is <c>null</c>.</exception>
        /// <remarks>
        ///   If a pair 'key-value' is missing in this collection a target object with the pair's key will be created.
        ///   All the found target objects will be updated.
        /// </remarks>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateModule | MonScriptPermissions.UpdateModule)]
        [DisplayName("Import Module(s)")]
        public void ImportModules([NotNull] MonTextId[] moduleIds, [NotNull] string[] strings)
        {
            // Ids and code strings are paired by position. For example, 3 ids with 2 strings are
            // rejected before any module is created or changed.
            if (moduleIds.Length != strings.Length)
                throw new ArgumentException(Properties.Resources.Error_Common_InvalidArrayLength);

            for (var i = 0; i < moduleIds.Length; i++)
            {
                var moduleId = moduleIds[i];
                // An existing module is updated in place. A missing one is created through
                // CreateModule, which applies its own permission check. With no module collection
                // every id goes to creation.
                var module = _moduleCollection?.GetItemById(moduleId) ??
                             CreateModule(moduleId);
                // Code is assigned one module at a time. A failure partway leaves the earlier
                // modules already updated.
                MonPropertyCallerInfo.Set(module, nameof(MonModule.Code), strings[i]);
            }
        }

        #endregion

        #region Expression Group Hierarchy

        /// <summary>
        ///   Creates a new group.
        /// </summary>
        /// <param name="groupId">Identifier for a group.</param>
        /// <returns>A <see cref="MonExpressionGroup" />.</returns>
        /// <exception cref="InvalidOperationException">Another group with the same ID already exists.</exception>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonScriptPermissions.CreateExpression)]
        [DisplayName("Create group")]
        public MonExpressionGroup CreateGroup(MonTextId groupId)
        {
            return CreateGroupInternal(groupId, MonInstanceOptions.AsNew());
        }

        internal MonExpressionGroup CreateGroupInternal(MonTextId groupId, MonInstanceOptions options)
        {
            var group = new MonExpressionGroup(Context, groupId, options);
            _groupCollection.AddItem(group);
            return group;
        }

        /// <summary>
        /// Deletes a group.
        /// </summary>
        /// <param name="group">A group to delete.</param>
        public void DeleteGroup([NotNull] IMonExpressionGroup group)
        {
            if (group == null)
                throw new ArgumentNullException(nameof(group));

            DeleteGroups(new[] { group.ID }, new[] { group.Stamp });
        }

        /// <summary>
        ///   Deletes a group.
        /// </summary>
        /// <param name="ids">A collection of group IDs.</param>
        /// <param name="stamps">A collection of group concurrency stamps. Must be not <c>null</c>.</param>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.DeleteExpression)]
        [DisplayName("Delete group(s)")]
        void DeleteGroups(IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            _groupCollection?.RemoveItems(ids, stamps);
        }

        /// <summary>
        ///   Initiates groups deleting. The call can be initiated by external system to remove the <paramref name="groups" />.
        /// </summary>
        /// <param name="groups">A list of groups to delete. Must be not <c>null</c>.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="groups" /> is <c>null</c>.</exception>
        public void DeleteGroups([NotNull] IList<IMonExpressionGroup> groups)
        {
            if (groups == null)
                throw new ArgumentNullException(nameof(groups));

            var ids = groups.Select(x => x.ID).ToArray();
            var stamps = groups.Select(x => x.Stamp).ToArray();
            DeleteGroups(ids, stamps);
        }

        /// <summary>
        /// Clear groups action with the specified concurrency check.
        /// </summary>
        /// <param name="check">A concurrency check object.</param>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.DeleteExpression)]
        [DisplayName("Clear groups")]
        void ClearGroupsPrivate(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils<MonTextId, IMonExpressionGroup>(_groupCollection, check);
        }

        /// <summary>
        ///   Deletes all the groups
        /// </summary>
        public void ClearGroups()
        {
            // Clearing an empty or unfilled group collection does nothing and takes no concurrency
            // check.
            if (_groupCollection?.Count > 0)
            {
                // The check is captured from the current last item just before clearing.
                // ClearUtils can then detect a change made after this call began.
                ClearGroupsPrivate(MonMosUtils.GetLastConcurrencyCheck<MonTextId, IMonExpressionGroup>(_groupCollection));
            }
        }

        /// <summary>
        ///   Copies group.
        /// </summary>
        /// <param name="newId">A new group identifier. Must be <c>null</c> if the <paramref name="path" /> is <c>null</c>.</param>
        /// <param name="path">Destination groups path.</param>        
        /// <returns>An instance of the copied <see cref="MonExpressionGroup" />.</returns>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateExpression | MonScriptPermissions.UpdateExpression)]
        [DisplayName("Copy group")]
        public MonExpressionGroup CopyGroup(MonTextId newId, MonStrongPath path)
        {
            return MonPathUtils.Recreate<MonExpressionGroup, MonTextId>(
                this, new[] { newId }, new[] { path }, Context, MonPrototypeSettings.Deep)[0];
        }

        /// <summary>
        ///   Copies an array of groups.
        /// </summary>
        /// <param name="groupIds">The identifier of source groups. Must not be <c>null</c>.</param>
        /// <param name="paths">Destination groups path.</param>
        /// <returns>An instance of the copied <see cref="MonExpressionGroup" />.</returns>
        /// <exception cref="ArgumentNullException">
        /// If any of the <paramref name="groupIds" /> <paramref name="paths"/> is <c>null</c>.
        /// </exception>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateExpression | MonScriptPermissions.UpdateExpression)]
        [DisplayName("Copy group(s)")]
        public MonExpressionGroup[] CopyGroups(IList<MonTextId> groupIds, IList<MonStrongPath> paths)
        {
            return MonPathUtils.Recreate<MonExpressionGroup, MonTextId>(
                this, groupIds, paths, Context, MonPrototypeSettings.Deep);
        }

        /// <summary>
        ///   Inner move action.
        /// </summary>
        /// <param name="srcPath">A path of group to move.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Move expression group")]
        void MoveGroup([NotNull] MonStrongPath srcPath)
        {
            // This manager is the move target. The helper locates the object by its path and
            // re-parents it here.
            MonMosUtils.MoveObjectHelper<MonTextId, IMonExpressionGroup, IMonExpressionGroupInternal>(srcPath, this);
        }

        /// <summary>
        /// Moves one group to this one.
        /// </summary>
        /// <param name="group">A group to move.</param>
        public void MoveGroup(MonExpressionGroup group)
        {
            if (group == null)
                throw new ArgumentNullException(nameof(group));

            MoveGroup(MonPathUtils.GetObjectPath(group));
        }

        /// <summary>
        ///   Inner move action.
        /// </summary>
        /// <param name="srcPath">The collection of paths to move.</param>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Move expression group(s)")]
        void MoveGroups([NotNull] MonStrongPath[] srcPath)
        {
            if (srcPath == null)
                throw new ArgumentNullException(nameof(srcPath));

            // Each path is moved as its own call. A failure on one path leaves the earlier paths
            // already moved.
            foreach (var path in srcPath)
            {
                MoveGroup(path);
            }
        }

        /// <summary>
        /// Moves a collection of <see cref="MonExpressionGroup"/> to this one.
        /// </summary>
        /// <param name="groups">Groups to move.</param>
        public void MoveGroups(MonExpressionGroup[] groups)
        {
            if (groups == null)
                throw new ArgumentNullException(nameof(groups));

            // Paths are resolved from the objects before any move starts, so moving one group
            // cannot change the path computed for another.
            MoveGroups(groups.Select(x => MonPathUtils.GetObjectPath(x)).ToArray());
        }

        /// <summary>
        ///   Gets the collection of groups from this container.
        /// </summary>
        /// <value>Collection of groups.</value>
        [MonChildContainer]
        public MonExpressionGroup[] Groups
        {
            get
            {
                // The snapshot is taken under the context lock, so callers get a stable array
                // rather than a live view of a collection that may be changing.
                lock (Context.SyncRoot)
                {
                    // Every item in the group collection is assumed to be a MonExpressionGroup.
                    // Any other IMonExpressionGroup implementation would make the cast throw.
                    return _groupCollection.Cast<MonExpressionGroup>().ToArray();
                }
            }
        }

        IMonObjectCollection<MonTextId, IMonExpressionGroup> IMonHierarchicalNodeInternal<MonTextId, IMonExpressionGroup>.Collection => _groupCollection;

        #endregion

        #region Expression Hierarchy

        /// <summary>
        ///   Creates a new expression.
        /// </summary>
        /// <param name="id">Identifier for an expression.</param>
        /// <returns>Expression instance.</returns>
        /// <exception cref="MonSecurityException">The caller doesn't have expected permission.</exception>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateExpression)]
        [DisplayName("Create expression")]
        public MonExpression CreateExpression(MonTextId id)
        {
            return CreateExpressionInternal(id, MonInstanceOptions.AsNew());
        }

        internal MonExpression CreateExpressionInternal(MonTextId id, MonInstanceOptions options)
        {
            var expr = new MonExpression(Context, id, options);
            _expressionCollection.AddItem(expr);
            return expr;
        }

        /// <summary>
        /// Deletes an expression.
        /// </summary>
        /// <param name="expr">An expression to delete.</param>
        public void DeleteExpression(MonExpression expr)
        {
            if (expr == null)
                throw new ArgumentNullException(nameof(expr));

            DeleteExpressions(new[] { expr.ID }, new[] { expr.Stamp });
        }

        /// <summary>
        ///   Deletes an expression.
        /// </summary>
        /// <param name="ids">Collection of expression IDs.</param>
        /// <param name="stamps">Collection of expression concurrency stamps. Must be not <c>null</c>.</param>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.DeleteExpression)]
        [DisplayName("Delete expression(s)")]
        void DeleteExpressions(IList<MonTextId> ids, IList<MonObjectStamp> stamps)
        {
            _expressionCollection?.RemoveItems(ids, stamps);
        }

        /// <summary>
        ///   Initiates expressions deleting. The call can be initiated by external system to remove the expressions.
        /// </summary>
        /// <param name="expressions">A list of expressions to delete. Must be not <c>null</c>.</param>
        public void DeleteExpressions([NotNull] IList<MonExpression> expressions)
        {
            if (expressions == null)
                throw new ArgumentNullException(nameof(expressions));

            var ids = expressions.Select(x => x.ID).ToArray();
            var stamps = expressions.Select(x => x.Stamp).ToArray();
            DeleteExpressions(ids, stamps);
        }

        /// <summary>
        /// Deletes all expression with optimistic concurrency turned off.
        /// </summary>
        /// <param name="index">The index of the first element.</param>
        /// <param name="count">The count of the elements.</param>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.DeleteExpression)]
        [DisplayName("Delete expression(s)")]
        void DeleteExpressionsPrivate(int index, int count, MonObjectStamp uid)
        {
            _expressionCollection?.RemoveSpan(index, count, uid);
        }

        /// <summary>
        /// Deletes all expressions and obtains data to delete with optimistic concurrency turned off.
        /// </summary>
        /// <param name="index">The index of the first element.</param>
        /// <param name="count">The count of the elements.</param>
        public void DeleteExpressions(int index, int count)
        {
            if (_expressionCollection?.Count > 0)
            {
                // The stamp is read only when expressions exist. An empty span is never asked for
                // a stamp.
                var uid = _expressionCollection.GetItemByIndex(index, count).Stamp;
                DeleteExpressionsPrivate(index, count, uid);
            }
        }

        /// <summary>
        /// Clears expressions with the specified concurrency check.
        /// </summary>
        /// <param name="check">A concurrency check object.</param>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.DeleteExpression)]
        [DisplayName("Clear expressions")]
        void ClearExpressionsPrivate(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils<MonTextId, MonExpression>(_expressionCollection, check);
        }

        /// <summary>
        ///   Clears expressions.
        /// </summary>
        public void ClearExpressions()
        {
            if (_expressionCollection?.Count > 0)
            {
                // The check is computed from the current last expression just before clearing, so
                // a concurrent change can be detected.
                ClearExpressionsPrivate(MonMosUtils.GetLastConcurrencyCheck<MonTextId, MonExpression>(_expressionCollection));
            }
        }

        /// <summary>
        ///   Copies expression.
        /// </summary>
        /// <param name="id">The source of for the copy. Must be not <c>null</c>.</param>
        /// <param name="path">Destination groups path.</param>        
        /// <returns>A copy of <paramref name="id"/>.</returns>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="id" /> is <c>null</c>.
        /// </exception>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateExpression | MonScriptPermissions.UpdateExpression)]
        [DisplayName("Copy expression")]
        public MonExpression CopyExpression(MonTextId id, MonStrongPath path)
        {
            return MonPathUtils.Recreate<MonExpression, MonTextId>(
                this, new[] { id }, new[] { path }, Context, MonPrototypeSettings.Deep)[0];
        }

        /// <summary>
        ///   Copies an array of expressions.
        /// </summary>
        /// <param name="ids">The collection of source. Must not be <c>null</c>.</param>
        /// <param name="paths">Destination groups path.</param>
        /// <returns>A copy of <paramref name="ids"/>.</returns>
        /// <exception cref="ArgumentNullException">
        /// If any of the <paramref name="ids" /> <paramref name="paths" />is <c>null</c>.
        /// </exception>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateExpression | MonScriptPermissions.UpdateExpression)]
        [DisplayName("Copy expression(s)")]
        public MonExpression[] CopyExpressions([NotNull] IList<MonTextId> ids, [NotNull] IList<MonStrongPath> paths)
        {
            return MonPathUtils.Recreate<MonExpression, MonTextId>(
                 this, ids, paths, Context, MonPrototypeSettings.Deep);
        }

        /// <summary>
        ///   Inner copy implementation.
        /// </summary>
        /// <param name="ids">The collection of source.</param>
        /// <param name="sourcePath">The identifier of source folder.</param>
        /// <param name="index">The index of the first element.</param>
        /// <param name="count">The count of element to copy.</param>
        /// <param name="checker">The concurrency checker.</param>
        /// <returns>A copy of <paramref name="ids"/>.</returns>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateExpression | MonScriptPermissions.UpdateExpression)]
        [DisplayName("Copy expression(s)")]
        MonExpression[] CopyExpressionsPrivate(IList<MonTextId> ids, MonStrongPath sourcePath, int index, int count, MonObjectStamp checker)
        {
            return MonPathUtils.RecreateSpan<MonExpression, MonTextId>(this,
                (ctx, id, opt) => new MonExpression(ctx, id, opt),
                ids, sourcePath, index, count, checker, MonPrototypeSettings.Deep);
        }

        public MonExpression[] CopyExpressions(IList<MonTextId> ids, IMonExpressionGroup source, int index, int count)
        {
            if (ids == null)
                throw new ArgumentNullException(nameof(ids));
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // The checker stamp is read from the source group's own expression collection, not
            // this manager's. Index and count therefore address expressions in the source.
            var checker = ((IMonHierarchicalNodeInternal<MonTextId, MonExpression>)source).Collection.GetItemByIndex(index, count).Stamp;
            var sourcePath = MonPathUtils.GetObjectPath(source);
            return CopyExpressionsPrivate(ids, sourcePath, index, count, checker);
        }

        /// <summary>
        /// The inner move implementation.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="InvalidOperationException"></exception>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Move expression")]
        void MoveExpression([NotNull] MonStrongPath srcPath)
        {
            MonMosUtils.MoveObjectHelper<MonTextId, MonExpression, IMonExpressionGroupInternal>(srcPath, this);
        }

        /// <summary>
        /// Moves one expression to this one.
        /// </summary>
        /// <param name="expression">An expression to move.</param>
        public void MoveExpression(MonExpression expression)
        {
            if (expression == null)
                throw new ArgumentNullException(nameof(expression));

            MoveExpression(MonPathUtils.GetObjectPath(expression));
        }

        /// <summary>
        ///   The inner move implementation.
        /// </summary>
        /// <param name="srcPaths">The collection of paths to move.</param>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Move expression(s)")]
        void MoveExpressions([NotNull] MonStrongPath[] srcPaths)
        {
            if (srcPaths == null)
                throw new ArgumentNullException(nameof(srcPaths));

            foreach (var path in srcPaths)
            {
                MoveExpression(path);
            }
        }

        /// <summary>
        /// Moves all expressions.
        /// </summary>
        /// <param name="expressions">Expressions to move.</param>
        public void MoveExpressions(IList<MonExpression> expressions)
        {
            if (expressions == null)
                throw new ArgumentNullException(nameof(expressions));

            MoveExpressions(expressions.Select(x => MonPathUtils.GetObjectPath(x)).ToArray());
        }

        /// <summary>
        ///   Moves expression span.
        /// </summary>
        /// <param name="sourcePath">Path to move.</param>
        /// <param name="index">The start of the span.</param>
        /// <param name="count">The numbers of elements to move.</param>
        /// <param name="check">A concurrency check object.</param>
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonScriptPermissions.UpdateExpression)]
        [DisplayName("Move expression(s)")]
        void MoveExpressionsPrivate(MonStrongPath sourcePath, int index, int count, MonObjectStamp check)
        {
            if (sourcePath == null)
                throw new ArgumentNullException(nameof(sourcePath));

            MonMosUtils.MoveObjectSpanUtils<MonTextId, MonExpression, IMonExpressionGroupInternal>(sourcePath, this, index, count, check);
        }

        /// <summary>
        /// Moves an expression span.
        /// </summary>
        /// <param name="source">Source to move from.</param>
        /// <param name="index">The start of the span.</param>
        /// <param name="count">The numbers of elements to move.</param>
        public void MoveExpressions(IMonExpressionGroup source, int index, int count)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // The source's collection may be null or empty. In that case nothing moves and no
            // stamp is taken.
            var collection = ((IMonHierarchicalNodeInternal<MonTextId, MonExpression>)source).Collection;
            if (collection != null && collection.Count > 0)
            {
                // The stamp of the span in the source is captured before moving, so a change to
                // the source in between is detected.
                var check = collection.GetItemByIndex(index, count).Stamp;
                var sourcePath = MonPathUtils.GetObjectPath(source);
                MoveExpressionsPrivate(sourcePath, index, count, check);
            }
        }

        #endregion

        #region Group Actions

        /// <summary>
        /// Inner perform action implementation.
        /// </summary>
        /// <param name="settings">The action settings.</param>
        /// <param name="concurrencyChecks">A collection of concurrency stamps</param>
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.GroupAction)]
        [DisplayName("Group action")]
        void PerformActionPrivate(MonExpressionGroupActionSettings settings, IList<MonConcurrencyCheck> concurrencyChecks)
        {
            var action = new MonExpressionGroupAction();
            // The raw settings are wrapped in prepared settings before the action runs. The checks
            // are applied to the same hierarchy they were collected from.
            action.PerformGroupAction(this, new MonExpressionPreparedGroupActionSettings(settings), concurrencyChecks);
        }

        /// <summary>
        /// Performs an action on expressions.
        /// </summary>
        /// <param name="settings">The action settings.</param>
        public void PerformAction(MonExpressionGroupActionSettings settings)
        {
            // Checks are gathered from the hierarchy of groups and expressions. Subgroups are
            // included only when ApplyToSubgroups is set, so the action is guarded against changes
            // in exactly the part it touches.
            var checks = MonMosUtils.GetHierarchyConcurrencyChecks<MonTextId, IMonExpressionGroup, MonTextId, MonExpression>(this, settings.ApplyToSubgroups);
            PerformActionPrivate(settings, checks);
        }

        #endregion

        #region Expression Hierarchy

        /// <summary>
        ///   Gets the list of expressions for this container.
        /// </summary>
        /// <value>Collection of the expressions.</value>
        [MonChildContainer]
        public MonExpression[] Expressions
        {
            get
            {
                lock (Context.SyncRoot)
                {
                    return _expressionCollection.ToArray();
                }
            }
        }

        IMonObjectCollection<MonTextId, MonExpression> IMonHierarchicalNodeInternal<MonTextId, MonExpression>.Collection => _expressionCollection;

        #endregion

        #region CSV

        public static string ExportCsv(IMonExpressionGroup group)
        {
            var action = new MonExpressionCsvAction();
            return action.ExportCsv(group);
        }

        internal static void ImportCsv(IMonExpressionGroup target, string text)
        {
            var action = new MonExpressionCsvAction();
            // Import runs with default import arguments. Per-call options cannot be given through
            // this entry point.
            action.Import(text, target, new MonExpressionCsvImportArgs());
        }

        /// <inheritdoc />
        [MonCallerAccess]
        [MonPermission(MonScriptPermissions.CreateExpression | MonScriptPermissions.UpdateExpression)]
        [DisplayName("Import csv")]
        public void ImportCsv(string text)
        {
            // The cast selects the static overload with this manager as the import target, rather
            // than calling this method again.
            ImportCsv((IMonExpressionGroup)this, text);
        }

        #endregion
    }
}
