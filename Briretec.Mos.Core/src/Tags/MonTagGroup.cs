/*
 * Represents a node in a tag hierarchy that owns two child collections, one of subgroups and one
 * of tags. It creates, deletes, clears, copies and moves those children, and it also runs group
 * actions and CSV import on them. Most public overloads check their arguments and derive ids,
 * stamps or concurrency checks from the current collections. They then call a private,
 * permission-attributed method that hands the work to a collection or utility helper. Change
 * notifications from the two collections arrive in ChildItemsChangedCoreHandler, which routes them
 * by sender to GroupsChanged or TagsChanged. Those two events are exposed as explicit
 * ChildItemsChanged implementations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.GroupActions;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Tags.Validation;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Tags
{
    [DisplayName("Group")]
    public class MonTagGroup : MonTextIdObject<IMonTagGroup, MonRuntimeTagGroup, MonTagGroupPrototype>, IMonTagGroupInternal
    {
        #region fields
        /// <summary>
        /// Both collections are created in either constructor with this group as owner, and the
        /// internal Collection properties return them.
        /// </summary>
        private readonly MonTagGroupCollection _groupCollection;
        private readonly MonTagCollection _tagCollection;
        /// <summary>
        /// These private events back the two explicit ChildItemsChanged implementations and are
        /// raised only through RaiseGroupsChanged and RaiseTagsChanged.
        /// </summary>
        private event EventHandler<IMonCollectionChangedArgs<IMonTagGroup>> GroupsChanged;
        private event EventHandler<IMonCollectionChangedArgs<MonTag>> TagsChanged;
        #endregion fields

        [MonChildContainer]
        public MonTagGroup[] Groups
        {
            get
            {
                // In default data file mode the snapshot is taken without locking. Each read
                // builds a new array, so changing the array does not change the collection.
                if (MonMosUtils.IsDefaultDataFileMode)
                {
                    // ReSharper disable once InconsistentlySynchronizedField
                    return _groupCollection.Cast<MonTagGroup>().ToArray();
                }
                // Outside default data file mode, the copy is made while holding Context.SyncRoot.
                lock (Context.SyncRoot)
                {
                    return _groupCollection
                        .Cast<MonTagGroup>()
                        .ToArray();
                }
            }
        }

        [MonPermission(MonTagPermissions.CreateTag)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Create group")]
        public MonTagGroup CreateGroup(MonTextId id)
        {
            // The public entry always uses MonInstanceOptions.AsNew(), while CreateGroupInternal
            // lets internal callers pass other options.
            return CreateGroupInternal(id, MonInstanceOptions.AsNew());
        }

        internal MonTagGroup CreateGroupInternal(MonTextId id, MonInstanceOptions options)
        {
            // The new group shares this group's Context and is returned only after AddItem has
            // accepted it.
            MonTagGroup group = new MonTagGroup(Context, id, options);
            _groupCollection.AddItem(group);
            return group;
        }

        public void DeleteGroup([NotNull] IMonTagGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            // The single group becomes one-element id and stamp arrays, so it goes through the
            // same path as a batch delete.
            DeleteGroups(new[] { group.ID }, new[] { group.Stamp });
        }

        [MonPermission(MonTagPermissions.DeleteTag)]
        [MonCallerAccess]
        [DisplayName("Delete group(s)")]
        private void DeleteGroups(IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            // ids and stamps are parallel lists: entry i of each describes the same group. If the
            // collection is null, nothing happens.
            _groupCollection?.RemoveItems(ids, stamps);
        }

        public void DeleteGroups([NotNull] IList<IMonTagGroup> groups)
        {
            if (groups == null)
            {
                throw new ArgumentNullException("groups");
            }
            // Both projections walk groups in the same order, which keeps ids[i] paired with
            // stamps[i]. A null element throws inside the lambda.
            MonTextId[] ids = groups.Select(x => x.ID).ToArray();
            MonObjectStamp[] stamps = groups.Select(x => x.Stamp).ToArray();
            this.DeleteGroups(ids, stamps);
        }

        [MonPermission(MonTagPermissions.DeleteTag)]
        [MonCallerAccess]
        [DisplayName("Clear groups")]
        private void ClearGroupsPrivate(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils(_groupCollection, check);
        }

        public void ClearGroups()
        {
            // An empty or null collection is a no-op, so no check is computed and the private
            // permission-attributed method is not reached.
            if (_groupCollection?.Count > 0)
            {
                // The check is taken from the collection's state right before clearing and passed
                // to ClearUtils with it.
                var check = MonMosUtils.GetLastConcurrencyCheck<MonTextId, IMonTagGroup>(_groupCollection);
                ClearGroupsPrivate(check);
            }
        }

        [MonPermission(MonTagPermissions.CreateTag)]
        [MonCallerAccess]
        [DisplayName("Create tag")]
        public MonTag CreateTag(MonTextId id)
        {
            // As with groups, the public entry fixes the options to AsNew.
            return CreateTag(id, MonInstanceOptions.AsNew());
        }

        internal MonTag CreateTag(MonTextId id, MonInstanceOptions options)
        {
            MonTag tag = new MonTag(Context, id, options);
            _tagCollection.AddItem(tag);
            return tag;
        }

        public void DeleteTag(MonTag tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }
            // One tag is wrapped into one-element arrays, as DeleteGroup does, and sent to the
            // id-and-stamp overload.
            DeleteTags(new[] { tag.ID }, new[] { tag.Stamp });
        }

        [MonPermission(MonTagPermissions.DeleteTag)]
        [MonCallerAccess]
        [DisplayName("Delete tag(s)")]
        private void DeleteTags(IList<MonTextId> ids, IList<MonObjectStamp> stamps)
        {
            _tagCollection?.RemoveItems(ids, stamps);
        }

        public void DeleteTags(IList<MonTag> tags)
        {
            if (tags == null)
            {
                throw new ArgumentNullException("tags");
            }
            // Both projections use the same order, so ids and stamps stay paired by index.
            var ids = tags.Select(x => x.ID).ToArray();
            var stamps = tags.Select(x => x.Stamp).ToArray();
            this.DeleteTags(ids, stamps);
        }

        [MonPermission(MonTagPermissions.DeleteTag)]
        [MonCallerAccess]
        [DisplayName("Delete tag(s)")]
        private void DeleteTagsPrivate(int index, int count, MonObjectStamp uid)
        {
            // RemoveSpan receives the index, the count and the stamp that the public overload read
            // from the collection.
            _tagCollection?.RemoveSpan(index, count, uid);
        }


        public void DeleteTags(int index, int count)
        {
            // With an empty collection nothing is looked up or removed, so no index check happens
            // there. For DeleteTags(2, 3), the stamp returned by GetItemByIndex(2, 3) goes to
            // RemoveSpan together with index 2 and count 3.
            if (_tagCollection?.Count > 0)
            {
                var stamp = _tagCollection.GetItemByIndex(index, count).Stamp;
                DeleteTagsPrivate(index, count, stamp);
            }
        }

        [MonPermission(MonTagPermissions.DeleteTag)]
        [MonCallerAccess]
        [DisplayName("Clear tags")]
        private void ClearTags(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils(_tagCollection, check);
        }

        public void ClearTags()
        {
            if (_tagCollection?.Count > 0)
            {
                // This follows the same pattern as ClearGroups, but the generic arguments are
                // typed for the tag collection.
                var check = MonMosUtils.GetLastConcurrencyCheck<MonTextId, MonTag>(_tagCollection);
                ClearTags(check);
            }
        }

        private void RaiseGroupsChanged(IMonCollectionChangedArgs<IMonTagGroup> e)
        {
            // With no subscribers, the null-conditional call does nothing.
            GroupsChanged?.Invoke(this, e);
        }

        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        [DisplayName("Copy group")]
        public MonTagGroup CopyGroup(MonTextId newId, MonStrongPath path)
        {
            // Recreate takes parallel id and path lists and returns an array. With one id and one
            // path, arr[0] is the single deep copy.
            var arr = MonPathUtils.Recreate<MonTagGroup, MonTextId>(this, new[] { newId }, new[] { path }, this.Context, MonPrototypeSettings.Deep);
            return arr[0];
        }

        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        [DisplayName("Copy group(s)")]
        public MonTagGroup[] CopyGroups(IList<MonTextId> groupIds,IList<MonStrongPath> paths)
        {
            // groupIds[i] becomes the id of the copy made from paths[i]. MonPrototypeSettings.Deep
            // is passed, as in every copy method here.
            MonTagGroup[] res = MonPathUtils.Recreate<MonTagGroup, MonTextId>(this, groupIds, paths, this.Context, MonPrototypeSettings.Deep);
            return res;
        }

        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        [DisplayName("Copy tag")]
        public MonTag CopyTag(MonTextId tagId, MonStrongPath tagPath)
        {
            // This is the single-tag form of CopyTags, using one-element arrays and returning the
            // first result.
            var arr = MonPathUtils.Recreate<MonTag, MonTextId>(this, new[] { tagId }, new[] { tagPath }, this.Context, MonPrototypeSettings.Deep);
            return arr[0];
        }

        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        [DisplayName("Copy tag(s)")]
        public MonTag[] CopyTags([NotNull] IList<MonTextId> tagIds, [NotNull] IList<MonStrongPath> tagPaths)
        {
            MonTag[] res = MonPathUtils.Recreate<MonTag, MonTextId>(this, tagIds, tagPaths, this.Context, MonPrototypeSettings.Deep);
            return res;
        }

        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        [DisplayName("Copy tag(s)")]
        private MonTag[] CopyTagsPrivate(IList<MonTextId> ids, MonStrongPath sourcePath, int index, int count, MonObjectStamp checker)
        {
            // The lambda is the factory that RecreateSpan uses to build each new MonTag from a
            // context, an id and options. The ids are given for the span selected by index and
            // count.
            MonTag[] res = MonPathUtils.RecreateSpan<MonTag, MonTextId>(this, (ctx, id, opt) => new MonTag(ctx, id, opt), ids, sourcePath, index, count, checker, MonPrototypeSettings.Deep);
            return res;
        }

        public MonTag[] CopyTags(IList<MonTextId> ids, IMonTagGroup source, int index, int count)
        {
            if (ids == null)
            {
                throw new ArgumentNullException("ids");
            }
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // The stamp comes from the source group's tag collection, not this one. The cast
            // requires source to implement IMonHierarchicalNodeInternal<MonTextId, MonTag>;
            // otherwise it throws InvalidCastException.
            MonObjectStamp uid = ((IMonHierarchicalNodeInternal<MonTextId, MonTag>)source).Collection.GetItemByIndex(index, count).Stamp;
            // The source is passed on as its path, which is how the private copy method identifies
            // where the span lives.
            MonStrongPath srcPath = MonPathUtils.GetObjectPath(source);
            return CopyTagsPrivate(ids, srcPath, index, count, uid);
        }

        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move tag")]
        private void MoveTag([NotNull] MonStrongPath tagSrcPath)
        {
            // MoveObjectHelper receives the source path and this group as the destination.
            MonMosUtils.MoveObjectHelper<MonTextId, MonTag, IMonTagGroupInternal>(tagSrcPath, this);
        }

        public void MoveTag(MonTag tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }
            // The tag is turned into its path, so both move overloads take the same route.
            this.MoveTag(MonPathUtils.GetObjectPath(tag));
        }

        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move tag(s)")]
        private void MoveTags([NotNull] MonStrongPath[] tagSrcPaths)
        {
            if (tagSrcPaths == null)
            {
                throw new ArgumentNullException("tagSrcPaths");
            }
            // Paths are moved one by one in array order through the single-path MoveTag.
            foreach (var tagSrcPath in tagSrcPaths)
            {
                this.MoveTag(tagSrcPath);
            }
        }

        public void MoveTags(IList<MonTag> tags)
        {
            if (tags == null)
            {
                throw new ArgumentNullException("tags");
            }
            // Every tag is resolved to its path before any move starts.
            this.MoveTags(tags.Select(x => MonPathUtils.GetObjectPath(x)).ToArray());
        }

        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move tag(s)")]
        private void MoveTagsPrivate(MonStrongPath sourcePath, int index, int count, MonObjectStamp check)
        {
            if (sourcePath == null)
            {
                throw new ArgumentNullException("sourcePath");
            }
            // The span is identified by the source path, index and count, plus the stamp read by
            // the public overload.
            MonMosUtils.MoveObjectSpanUtils<MonTextId, MonTag, IMonTagGroupInternal>(sourcePath, this, index, count, check);
        }

        public void MoveTags(IMonTagGroup source, int index, int count)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // The collection read here belongs to the source group. When it is null or empty, the
            // move is skipped without reading a stamp.
            var collection = ((IMonHierarchicalNodeInternal<MonTextId, MonTag>)source).Collection;
            if (collection?.Count > 0)
            {
                var stamp = collection.GetItemByIndex(index, count).Stamp;
                MonStrongPath srcPath = MonPathUtils.GetObjectPath(source);
                MoveTagsPrivate(srcPath, index, count, stamp);
            }
        }

        [MonPermission(MonTagPermissions.GroupAction)]
        [MonCallerAccess]
        [DisplayName("Group action")]
        private void PerformActionPrivate(MonTagGroupActionSettings settings,IList<MonConcurrencyCheck> concurrencyChecks)
        {
            // The caller's settings are wrapped in MonTagPreparedGroupActionSettings before the
            // action runs on this group with the given checks.
            MonTagGroupAction gAction = new MonTagGroupAction();
            MonTagPreparedGroupActionSettings internalSettings = new MonTagPreparedGroupActionSettings(settings);
            gAction.PerformGroupAction(this, internalSettings, concurrencyChecks);
        }

        public void PerformAction(MonTagGroupActionSettings settings)
        {
            // settings.ApplyToSubgroups goes to GetHierarchyConcurrencyChecks as part of choosing
            // which checks to collect. A null settings throws NullReferenceException here.
            var concurrencyChecks = MonMosUtils.GetHierarchyConcurrencyChecks<MonTextId, IMonTagGroup, MonTextId, MonTag>(this, settings.ApplyToSubgroups);

            PerformActionPrivate(settings, concurrencyChecks);
        }

        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [MonCallerAccess]
        [DisplayName("Import csv")]
        public void ImportCsv(string text, MonTagsCsvImportArgs args)
        {
            // The import is delegated to MonTagManager with this group as the target.
            MonTagManager.ImportCsv(this, text, args);
        }

        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move tag group")]
        private void MoveGroup([NotNull] MonStrongPath tagGroupSrcPath)
        {
            // This is the same helper that MoveTag uses, but typed for IMonTagGroup children, so
            // the move lands in the subgroup collection.
            MonMosUtils.MoveObjectHelper<MonTextId, IMonTagGroup, IMonTagGroupInternal>(tagGroupSrcPath, this);
        }

        public void MoveGroup(MonTagGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }
            this.MoveGroup(MonPathUtils.GetObjectPath(group));
        }

        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Move tag group(s)")]

        private void MoveGroups([NotNull] MonStrongPath[] tagGroupSrcPath)
        {
            if (tagGroupSrcPath == null)
            {
                throw new ArgumentNullException("tagGroupSrcPath");
            }
            // Groups are moved in array order, one path at a time.
            foreach (var srcPath in tagGroupSrcPath)
            {
                this.MoveGroup(srcPath);
            }

        }

        public void MoveGroups(MonTagGroup[] groups)
        {
            if (groups == null)
            {
                throw new ArgumentNullException("groups");
            }
            // Every group is resolved to its path first, as in MoveTags.
            this.MoveGroups(groups.Select(x => MonPathUtils.GetObjectPath(x)).ToArray());
        }

        /// <summary>
        /// This constructor is for live instances. Context and options go to the base class, and
        /// both collections start empty, owned by this group.
        /// </summary>
        public MonTagGroup(IMonContext context, MonTextId id, MonInstanceOptions options)
            : base(context, id, options)
        {
            _groupCollection = new MonTagGroupCollection(this);
            _tagCollection = new MonTagCollection(this);
        }

        /// <summary>
        /// This internal constructor builds a group from existing child arrays and a stamp, with no
        /// context passed to the base class.
        /// </summary>
        internal MonTagGroup([NotNull] MonTextId id, MonTagGroup[] groups, MonTag[] tags, MonObjectStamp stamp)
            : base(id, stamp)
        {
            _groupCollection = new MonTagGroupCollection(this, groups);
            _tagCollection = new MonTagCollection(this, tags);
        }



        [MonPermission(MonTagPermissions.UpdateTag)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName("Group name")]
        [MonTagGroupIdValidation]
        public override MonTextId ID
        {
            get { return base.ID; }
            set { base.ID = value; }
        }

        /// <summary>
        /// Subscribing through the interface adds the handler to GroupsChanged, which is what the
        /// core handler raises for the group collection.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonTagGroup>> IMonHierarchicalNode<IMonTagGroup>.ChildItemsChanged
        {
            add { GroupsChanged += value; }
            remove { GroupsChanged -= value; }
        }

        IMonObjectCollection<MonTextId, IMonTagGroup> IMonHierarchicalNodeInternal<MonTextId, IMonTagGroup>.Collection
        {
            get { return _groupCollection; }
        }

        /// <summary>
        /// The tag-side equivalent forwards handlers to TagsChanged.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<MonTag>> IMonHierarchicalNode<MonTag>.ChildItemsChanged
        {
            add { TagsChanged += value; }
            remove { TagsChanged -= value; }
        }

        [MonChildContainer]
        public MonTag[] Tags
        {
            get
            {
                if (MonMosUtils.IsDefaultDataFileMode)
                {
                    // ReSharper disable once InconsistentlySynchronizedField
                    return _tagCollection.ToArray();
                }
                lock (Context.SyncRoot)
                {
                    return _tagCollection.ToArray();
                }
            }
        }

        IMonObjectCollection<MonTextId, MonTag> IMonHierarchicalNodeInternal<MonTextId, MonTag>.Collection
        {
            get { return _tagCollection; }
        }

        private void RaiseTagsChanged(IMonCollectionChangedArgs<MonTag> e)
        {
            TagsChanged?.Invoke(this, e);
        }

        protected override MonRuntimeTagGroup GetRuntimeInstanceImpl()
        {
            return new MonRuntimeTagGroup(this);
        }

        /// <summary>
        /// The base items come first, then subgroups, then tags. A null collection adds nothing.
        /// </summary>
        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);
            if (this._groupCollection != null)
            {
                items.AddRange(_groupCollection);
            }
            if (this._tagCollection != null)
            {
                items.AddRange(_tagCollection);
            }
        }

        /// <summary>
        /// The sender is matched by reference against each collection, so the cast matches the
        /// collection's item type. Any other sender throws ArgumentException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            if (this._groupCollection == sender)
            {
                this.RaiseGroupsChanged((IMonCollectionChangedArgs<IMonTagGroup>)e);
            }
            else if (this._tagCollection == sender)
            {
                this.RaiseTagsChanged((IMonCollectionChangedArgs<MonTag>)e);
            }
            else
            {
                throw new ArgumentException("e");
            }
        }

        /// <summary>
        /// A new prototype is built from this group with the given settings, which copy operations
        /// pass as Deep.
        /// </summary>
        public override MonTagGroupPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonTagGroupPrototype(this, settings);
        }

        /// <summary>
        /// The explicit interface member forwards to PathChangedHandler with the same flag.
        /// </summary>
        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            this.PathChangedHandler(updateSignal);
        }

        /// <summary>
        /// A null id throws. A null collection counts as having no tags, so the check passes. An id
        /// already present throws DuplicateIdException, whose message includes id.Text.
        /// </summary>
        internal static void ThrowIfTagWithSameIdExists(MonTextId id, [CanBeNull] IMonObjectCollection<MonTextId, MonTag> tags)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            
            if (tags == null)
            {
                return;
            }
            if (tags.ContainsId(id))
            {
                throw new DuplicateIdException(string.Format(Resources.Error_MonTagGroup_ThrowIfGroupWithSameIdExists_Tag_with_same_id___0___already_exists, id.Text), id);
            }
        }
    }
}
