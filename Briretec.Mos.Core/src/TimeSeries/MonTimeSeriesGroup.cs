/*
 * A node of the time series hierarchy, holding child groups and series in two collections. Those
 * collections are created empty or from given arrays, and are read as array snapshots taken under
 * the context's SyncRoot lock. Most public operations only check their arguments and collect
 * concurrency data. That data is either id and stamp lists, the stamp found at an index, the
 * collection's last concurrency check, or checks gathered over a hierarchy. The public operation
 * then calls a private method that carries the permission and caller-access attributes and does
 * the work through the collections or shared helpers. Changes in either collection are raised as
 * separate hierarchy events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.GroupActions;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.TimeSeries.Validation;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.TimeSeries
{
    /// <summary>
    /// A group of time series under the time series manager or another group; it holds child
    /// groups and series the way the manager does.
    /// </summary>
    [DisplayName("Group")]
    public class MonTimeSeriesGroup : MonTextIdObject<IMonTimeSeriesGroup, MonRuntimeTimeSeriesGroup, MonTimeSeriesGroupPrototype>,
        IMonTimeSeriesGroupInternal
    {
        /// <summary>
        /// Assigned in both constructors and never replaced, since both fields are readonly.
        /// </summary>
        private readonly MonTimeSeriesGroupCollection _groupCollection;
        private readonly MonTimeSeriesCollection _timeSeriesCollection;
        /// <summary>
        /// Private backing events behind the two explicit ChildItemsChanged implementations below.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonTimeSeriesGroup>> GroupsChanged;
        private event EventHandler<IMonCollectionChangedArgs<MonTimeSeries>> TimeSeriesChanged;

        /// <summary>
        /// Public construction starts with both collections empty.
        /// </summary>
        public MonTimeSeriesGroup(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            _groupCollection = new MonTimeSeriesGroupCollection(this, Array.Empty<IMonTimeSeriesGroup>());
            _timeSeriesCollection = new MonTimeSeriesCollection(this, Array.Empty<MonTimeSeries>());
        }

        /// <summary>
        /// Rebuilds a group from stored parts; a null array for either child list is treated as
        /// empty.
        /// </summary>
        internal MonTimeSeriesGroup([NotNull] MonTextId id, IMonTimeSeriesGroup[] groups, MonTimeSeries[] timeSeries, MonObjectStamp stamp)
            : base(id, stamp)
        {
            _groupCollection = new MonTimeSeriesGroupCollection(this, groups ?? Array.Empty<IMonTimeSeriesGroup>());
            _timeSeriesCollection = new MonTimeSeriesCollection(this, timeSeries ?? Array.Empty<MonTimeSeries>());
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Group name")]
        [MonTimeSeriesGroupIdValidation]
        public override MonTextId ID
        {
            get { return base.ID; }
            set { base.ID = value; }
        }

        #region Groups

        /// <summary>
        /// Returns a copy made under the context lock, so changing the array does not change the
        /// group.
        /// </summary>
        [MonChildContainer]
        public IMonTimeSeriesGroup[] Groups
        {
            get
            {
                lock (Context.SyncRoot)
                {
                    return _groupCollection.ToArray();
                }
            }
        }

        [MonPermission(MonTimeSeriesPermissions.CreateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Create group")]
        public MonTimeSeriesGroup CreateGroup(MonTextId groupId)
        {
            return ((IMonTimeSeriesGroupInternal)this).CreateGroupInternal(groupId, MonInstanceOptions.AsNew());
        }

        /// <summary>
        /// Builds the group in this group's context and adds it to the collection. The collection's
        /// AddItem decides what happens on a clashing id.
        /// </summary>
        MonTimeSeriesGroup IMonTimeSeriesGroupInternal.CreateGroupInternal(MonTextId groupId, MonInstanceOptions options)
        {
            var group = new MonTimeSeriesGroup(Context, groupId, options);
            _groupCollection.AddItem(group);
            return group;
        }

        /// <summary>
        /// Wraps the group's id and stamp in one-element arrays, so the removal is checked against
        /// the stamp the caller holds.
        /// </summary>
        public void DeleteGroup(IMonTimeSeriesGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            DeleteGroups(new[] { group.ID }, new[] { group.Stamp });
        }

        [MonPermission(MonTimeSeriesPermissions.DeleteTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Delete group(s)")]
        private void DeleteGroups(IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            _groupCollection?.RemoveItems(ids, stamps);
        }

        public void DeleteGroups(IList<IMonTimeSeriesGroup> groups)
        {
            if (groups == null)
            {
                throw new ArgumentNullException(nameof(groups));
            }

            // Every element is read for both ID and Stamp, so a null element throws
            // NullReferenceException before anything is removed.
            DeleteGroups(groups.Select(x => x.ID).ToArray(), groups.Select(x => x.Stamp).ToArray());
        }

        [MonPermission(MonTimeSeriesPermissions.DeleteTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Clear groups")]
        private void ClearGroupsPrivate(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils(_groupCollection, check);
        }

        /// <summary>
        /// On an empty collection nothing happens and the permission-attributed private method is
        /// never reached. Otherwise the collection's last concurrency check is taken and handed on.
        /// </summary>
        public void ClearGroups()
        {
            if ((_groupCollection?.Count ?? 0) > 0)
            {
                ClearGroupsPrivate(_groupCollection.GetLastConcurrencyCheck());
            }
        }

        [MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Copy group")]
        public MonTimeSeriesGroup CopyGroup(MonTextId newId, MonStrongPath prot)
        {
            // Recreates a single group from the prototype path with deep prototype settings and
            // returns the only element of the result.
            return this.Recreate<MonTimeSeriesGroup, MonTextId>(new[] { newId }, new[] { prot }, Context, MonPrototypeSettings.Deep)[0];
        }

        [MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Copy group(s)")]
        public MonTimeSeriesGroup[] CopyGroups(IList<MonTextId> groupIds, IList<MonStrongPath> prots)
        {
            // groupIds and prots are paired by position: each new id is created from the prototype
            // at the same index.
            return this.Recreate<MonTimeSeriesGroup, MonTextId>(groupIds, prots, Context, MonPrototypeSettings.Deep);
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move time series group")]
        private void MoveGroup([NotNull] MonStrongPath srcPath)
        {
            MonMosUtils.MoveObjectHelper<MonTextId, IMonTimeSeriesGroup, IMonTimeSeriesGroupInternal>(srcPath, this);
        }

        public void MoveGroup(MonTimeSeriesGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            // The group is moved by its object path, so the move reaches the helper as a path
            // rather than as an object reference.
            MoveGroup(group.GetObjectPath());
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move time series group(s)")]
        private void MoveGroups([NotNull] MonStrongPath[] srcPaths)
        {
            if (srcPaths == null)
            {
                throw new ArgumentNullException(nameof(srcPaths));
            }

            // Paths are moved one at a time. If one move throws, the moves before it stay done.
            foreach (var srcPath in srcPaths)
            {
                MoveGroup(srcPath);
            }
        }

        public void MoveGroups(MonTimeSeriesGroup[] groups)
        {
            if (groups == null)
            {
                throw new ArgumentNullException(nameof(groups));
            }

            MoveGroups(groups.Select(x => x.GetObjectPath()).ToArray());
        }

        #endregion

        #region Time series

        /// <summary>
        /// Series snapshot taken under the same lock as Groups.
        /// </summary>
        [MonChildContainer]
        public MonTimeSeries[] TimeSeries
        {
            get
            {
                lock (Context.SyncRoot)
                {
                    return _timeSeriesCollection.ToArray();
                }
            }
        }

        [MonPermission(MonTimeSeriesPermissions.CreateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Create time series")]
        public MonTimeSeries CreateSeries(MonTextId id)
        {
            // Same pattern as CreateGroup: fixed AsNew options, with the internal method open to
            // other options.
            return ((IMonTimeSeriesGroupInternal)this).CreateSeriesInternal(id, MonInstanceOptions.AsNew());
        }

        MonTimeSeries IMonTimeSeriesGroupInternal.CreateSeriesInternal(MonTextId id, MonInstanceOptions options)
        {
            var timeSeries = new MonTimeSeries(Context, id, options);
            _timeSeriesCollection.AddItem(timeSeries);
            return timeSeries;
        }

        /// <summary>
        /// Removes one series, checked against its current stamp, exactly as DeleteGroup does.
        /// </summary>
        public void DeleteSeries(MonTimeSeries series)
        {
            if (series == null)
            {
                throw new ArgumentNullException(nameof(series));
            }

            DeleteSeries(new[] { series.ID }, new[] { series.Stamp });
        }

        [MonPermission(MonTimeSeriesPermissions.DeleteTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Delete time series")]
        private void DeleteSeries(IList<MonTextId> ids, IList<MonObjectStamp> stamps)
        {
            _timeSeriesCollection?.RemoveItems(ids, stamps);
        }

        public void DeleteSeries(IList<MonTimeSeries> series)
        {
            if (series == null)
            {
                throw new ArgumentNullException(nameof(series));
            }

            DeleteSeries(series.Select(x => x.ID).ToArray(), series.Select(x => x.Stamp).ToArray());
        }

        [MonPermission(MonTimeSeriesPermissions.DeleteTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Delete time series")]
        private void DeleteSeriesPrivate(int index, int count, MonObjectStamp uid)
        {
            _timeSeriesCollection?.RemoveSpan(index, count, uid);
        }

        /// <summary>
        /// Skipped on an empty collection. Otherwise the stamp comes from GetItemByIndex(index,
        /// count) on this collection and is passed on as the check.
        /// </summary>
        public void DeleteSeries(int index, int count)
        {
            if ((_timeSeriesCollection?.Count ?? 0) > 0)
            {
                var uid = _timeSeriesCollection.GetItemByIndex(index, count).Stamp;
                DeleteSeriesPrivate(index, count, uid);
            }
        }

        [MonPermission(MonTimeSeriesPermissions.DeleteTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Clear time series")]
        private void ClearSeriesPrivate(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils(_timeSeriesCollection, check);
        }

        public void ClearSeries()
        {
            if ((_timeSeriesCollection?.Count ?? 0) > 0)
            {
                ClearSeriesPrivate(_timeSeriesCollection.GetLastConcurrencyCheck());
            }
        }

        [MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Copy time series")]
        public MonTimeSeries CopySeries(MonTextId newId, MonStrongPath path)
        {
            return this.Recreate<MonTimeSeries, MonTextId>(new[] { newId }, new[] { path }, Context, MonPrototypeSettings.Deep)[0];
        }

        [MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Copy time series")]
        public MonTimeSeries[] CopySeries(IList<MonTextId> ids, IList<MonStrongPath> paths)
        {
            return this.Recreate<MonTimeSeries, MonTextId>(ids, paths, Context, MonPrototypeSettings.Deep);
        }

        [MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Copy time series")]
        private MonTimeSeries[] CopySeriesPrivate(IList<MonTextId> ids, MonStrongPath sourcePath, int index, int count, MonObjectStamp checker)
        {
            return this.RecreateSpan<MonTimeSeries, MonTextId>((ctx, id, opt) => new MonTimeSeries(ctx, id, opt), ids, sourcePath, index, count, checker, MonPrototypeSettings.Deep);
        }

        /// <summary>
        /// Copies a span of series from the source group under new ids. The check stamp is read
        /// from the source's collection, not from this group's.
        /// </summary>
        public MonTimeSeries[] CopySeries(IList<MonTextId> ids, IMonTimeSeriesGroup source, int index, int count)
        {
            if (ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }

            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // The source is reached through its internal hierarchy interface to get its series
            // collection.
            var checker = ((IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>)source).Collection.GetItemByIndex(index, count).Stamp;
            return CopySeriesPrivate(ids, source.GetObjectPath(), index, count, checker);
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move time series")]
        private void MoveSeries([NotNull] MonStrongPath srcPath)
        {
            MonMosUtils.MoveObjectHelper<MonTextId, MonTimeSeries, IMonTimeSeriesGroupInternal>(srcPath, this);
        }

        public void MoveSeries(MonTimeSeries series)
        {
            if (series == null)
            {
                throw new ArgumentNullException(nameof(series));
            }

            MoveSeries(series.GetObjectPath());
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move time series")]
        private void MoveSeries([NotNull] MonStrongPath[] srcPaths)
        {
            if (srcPaths == null)
            {
                throw new ArgumentNullException(nameof(srcPaths));
            }

            foreach (var srcPath in srcPaths)
            {
                MoveSeries(srcPath);
            }
        }

        public void MoveSeries(IList<MonTimeSeries> series)
        {
            if (series == null)
            {
                throw new ArgumentNullException(nameof(series));
            }

            MoveSeries(series.Select(x => x.GetObjectPath()).ToArray());
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move time series")]
        private void MoveSeriesPrivate(MonStrongPath sourcePath, int index, int count, MonObjectStamp check)
        {
            if (sourcePath == null)
            {
                throw new ArgumentNullException(nameof(sourcePath));
            }

            // The span helper moves count series from position index in the source group into this
            // group, guarded by the check stamp.
            MonMosUtils.MoveObjectSpanUtils<MonTextId, MonTimeSeries, IMonTimeSeriesGroupInternal>(sourcePath, this, index, count, check);
        }

        /// <summary>
        /// Returns quietly when the source has no series collection or it is empty. Otherwise it
        /// reads the stamp at index and moves the span.
        /// </summary>
        public void MoveSeries(IMonTimeSeriesGroup source, int index, int count)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            var collection = ((IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>)source).Collection;
            if (collection == null || collection.Count <= 0)
            {
                return;
            }

            var checker = collection.GetItemByIndex(index, count).Stamp;
            MoveSeriesPrivate(source.GetObjectPath(), index, count, checker);
        }

        #endregion

        #region Group action, import

        [MonPermission(MonTimeSeriesPermissions.GroupAction)]
        [MonCallerAccess]
        [DisplayName("Group action")]
        private void PerformActionPrivate(MonTimeSeriesGroupActionSettings settings, IList<MonConcurrencyCheck> concurrencyChecks)
        {
            // A new action object is made for each call, and the raw settings are wrapped in
            // prepared settings first.
            var action = new MonTimeSeriesGroupAction();
            action.PerformGroupAction(this, new MonTimeSeriesPreparedGroupActionSettings(settings), concurrencyChecks);
        }

        /// <summary>
        /// Concurrency checks are gathered over this group's hierarchy, with
        /// settings.ApplyToSubgroups passed to the gatherer.
        /// </summary>
        public void PerformAction(MonTimeSeriesGroupActionSettings settings)
        {
            var checks = this.GetHierarchyConcurrencyChecks<MonTextId, IMonTimeSeriesGroup, MonTextId, MonTimeSeries>(settings.ApplyToSubgroups);
            PerformActionPrivate(settings, checks);
        }

        [MonPermission(MonTimeSeriesPermissions.CreateTimeSeries | MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Import csv")]
        public void ImportCsv(string text, MonTimeSeriesCsvImportArgs args)
        {
            // Passes the text and args to the manager's static import, with this group as the
            // target.
            MonTimeSeriesManager.ImportCsv(this, text, args);
        }

        [MonPermission(MonTimeSeriesPermissions.CreateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Import from tags")]
        private void ImportFromTagsPrivate(MonTimeSeriesImportSettings settings, IList<MonConcurrencyCheck> concurrencyCheck)
        {
            MonTimeSeriesHelper.ImportFromTags(this, settings, concurrencyCheck);
        }

        /// <summary>
        /// Concurrency checks are gathered from the source tag group's hierarchy rather than from
        /// this group, with settings.UseForSubgroups passed on.
        /// </summary>
        public void ImportFromTags(MonTimeSeriesImportSettings settings, IMonTagGroup tagGroup)
        {
            if (tagGroup == null)
            {
                throw new ArgumentNullException(nameof(tagGroup));
            }

            var concurrencyCheck = tagGroup.GetHierarchyConcurrencyChecks<MonTextId, IMonTagGroup, MonTextId, MonTag>(settings.UseForSubgroups);
            ImportFromTagsPrivate(settings, concurrencyCheck);
        }

        [MonPermission(MonTimeSeriesPermissions.CreateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Import from expressions")]
        private void ImportFromExpressionsPrivate(MonTimeSeriesImportSettings settings, IList<MonConcurrencyCheck> concurrencyCheck)
        {
            MonTimeSeriesHelper.ImportFromExpressions(this, settings, concurrencyCheck);
        }

        /// <summary>
        /// Same flow as ImportFromTags, but the checks are gathered over the source expression
        /// group and its expressions.
        /// </summary>
        public void ImportFromExpressions(MonTimeSeriesImportSettings settings, IMonExpressionGroup expressionGroup)
        {
            if (expressionGroup == null)
            {
                throw new ArgumentNullException(nameof(expressionGroup));
            }

            var concurrencyCheck = expressionGroup.GetHierarchyConcurrencyChecks<MonTextId, IMonExpressionGroup, MonTextId, MonExpression>(settings.UseForSubgroups);
            ImportFromExpressionsPrivate(settings, concurrencyCheck);
        }

        #endregion

        #region Hierarchy

        /// <summary>
        /// These explicit interface members expose the private events and collections, giving
        /// hierarchy code one typed view of groups and another of series.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonTimeSeriesGroup>> IMonHierarchicalNode<IMonTimeSeriesGroup>.ChildItemsChanged
        {
            add { GroupsChanged += value; }
            remove { GroupsChanged -= value; }
        }

        IMonObjectCollection<MonTextId, IMonTimeSeriesGroup> IMonHierarchicalNodeInternal<MonTextId, IMonTimeSeriesGroup>.Collection => _groupCollection;

        event EventHandler<IMonCollectionChangedArgs<MonTimeSeries>> IMonHierarchicalNode<MonTimeSeries>.ChildItemsChanged
        {
            add { TimeSeriesChanged += value; }
            remove { TimeSeriesChanged -= value; }
        }

        IMonObjectCollection<MonTextId, MonTimeSeries> IMonHierarchicalNodeInternal<MonTextId, MonTimeSeries>.Collection => _timeSeriesCollection;

        /// <summary>
        /// Child order is base items, then groups, then series.
        /// </summary>
        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);
            if (_groupCollection != null)
            {
                items.AddRange(_groupCollection);
            }
            if (_timeSeriesCollection != null)
            {
                items.AddRange(_timeSeriesCollection);
            }
        }

        /// <summary>
        /// Collection changes are raised as typed events. Unlike MonTimeSeries, this handler throws
        /// on an unknown sender instead of passing it to the base.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            if (ReferenceEquals(sender, _groupCollection))
            {
                GroupsChanged?.Invoke(this, (IMonCollectionChangedArgs<IMonTimeSeriesGroup>)e);
            }
            else if (ReferenceEquals(sender, _timeSeriesCollection))
            {
                TimeSeriesChanged?.Invoke(this, (IMonCollectionChangedArgs<MonTimeSeries>)e);
            }
            else
            {
                throw new ArgumentException(nameof(e));
            }
        }

        #endregion

        public override MonTimeSeriesGroupPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonTimeSeriesGroupPrototype(this, settings);
        }

        protected override MonRuntimeTimeSeriesGroup GetRuntimeInstanceImpl()
        {
            return new MonRuntimeTimeSeriesGroup(this);
        }

        /// <summary>
        /// Explicit implementation so path changes reach the shared base handler.
        /// </summary>
        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            PathChangedHandler(updateSignal);
        }
    }
}
