/*
 * Keeps the single tag manager of a context, the root node of a tag hierarchy that owns one
 * collection of tag groups and one collection of tags, both built by FillCore from an object-tree
 * snapshot. Public methods collect identifiers, stamps, paths or concurrency checks from the
 * current collections and hand them to private methods that carry the permission and caller-access
 * attributes, which then call the collections or the path and move utilities. Change events from
 * both collections arrive in one handler and are raised again as separate tag and group events
 * through explicit interface members. Several members use the collection fields without a null
 * check, so FillCore must run before them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using MoreLinq;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.GroupActions;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Tags
{
    /// <summary>
    /// Tag manager instance.
    /// </summary>
    public sealed class MonTagManager : MonManagerBase<MonRuntimeTagManager, MonManagerPrototype<MonTagManager>>, IMonTagGroupInternal
    {
        /// <summary>
        /// Parameter name in inspector
        /// </summary>
        public static readonly MonTextId TagsManagerId = new MonTextId("TagsManager");

        /// <summary>
        /// The context holds one such manager, always under TagsManagerId.
        /// </summary>
        internal MonTagManager([NotNull] IMonContext context, MonInstanceOptions options)
            : base(context, TagsManagerId, options)
        {
        }

        /// <summary>
        /// Default csv serializer column delimiter.
        /// </summary>
        public const string DEFAULT_CSV_COLUMN_DELIMITER = ",";

        /// <summary>
        /// Child groups of the manager, created in FillCore and null until then, which is why
        /// FillChildItems and the delete and clear paths test it first.
        /// </summary>
        private MonTagGroupCollection _groupCollection;

        /// <summary>
        /// Top-level tags of the manager, created in FillCore and null until then, like the group
        /// collection above.
        /// </summary>
        private MonTagCollection _tagCollection;

        /// <summary>
        /// Adds groups and then tags after whatever the base class adds; a collection that has not
        /// been created yet is skipped, so a call before FillCore yields only the base items.
        /// </summary>
        protected override void FillChildItems(List<IMonTrackingObject> items)
        {
            base.FillChildItems(items);

            if (_groupCollection != null)
            {
                items.AddRange(_groupCollection);
            }

            if (_tagCollection != null)
            {
                items.AddRange(_tagCollection);
            }
        }

        /// <summary>
        /// Takes the slot number and both child lists from the Tags section of the object tree; the
        /// collections made here are the instances that ChildItemsChangedCoreHandler compares
        /// senders against.
        /// </summary>
        protected override void FillCore(IMonObjectTreeInfo objectTree)
        {
            SlotNumber = objectTree.Tags.SlotNumber;
            _groupCollection = new MonTagGroupCollection(this, objectTree.Tags.Groups);
            _tagCollection = new MonTagCollection(this, objectTree.Tags.Tags);
        }

        /// <summary>
        /// Routes by the identity of the sender, not by the argument type; each cast assumes a
        /// collection raises arguments typed by its own items, and a sender that is neither
        /// collection throws ArgumentException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender,
            IMonCollectionChangedArgs<IMonTrackingObject> e)
        {
            if (ReferenceEquals(_groupCollection, sender))
            {
                RaiseGroupChanged((IMonCollectionChangedArgs<IMonTagGroup>)e);
            }
            else if (ReferenceEquals(_tagCollection, sender))
            {
                RaiseTagsChanged((IMonCollectionChangedArgs<MonTag>)e);
            }
            else
            {
                throw new ArgumentException("e");
            }
        }

        /// <summary>
        /// The prototype wraps this manager together with the mode taken from the settings.
        /// </summary>
        public override MonManagerPrototype<MonTagManager> GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonManagerPrototype<MonTagManager>(this, settings.Mode);
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.CreateTag)]
        [DisplayName("Create group")]
        public MonTagGroup CreateGroup(MonTextId id)
        {
            // Marks the group as new; the internal overload lets other code supply different
            // instance options.
            return CreateGroupInternal(id, MonInstanceOptions.AsNew());
        }

        /// <summary>
        /// Builds the group in the manager's context and appends it to the group collection; unlike
        /// the internal CreateTag, the id is not checked for null here.
        /// </summary>
        internal MonTagGroup CreateGroupInternal(MonTextId id, MonInstanceOptions options)
        {
            var tag = new MonTagGroup(Context, id, options);

            _groupCollection.AddItem(tag);

            return tag;
        }


        public void DeleteGroup([NotNull] IMonTagGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("group");
            }

            // Wraps one group into one-element id and stamp arrays, so single deletes go through
            // the same attributed private method as batch deletes.
            DeleteGroups(new[] { group.ID }, new[] { group.Stamp });
        }

        /// <summary>
        /// The ids and stamps are parallel lists, so entry i of each describes the same group; when
        /// the collection has not been created yet, nothing happens.
        /// </summary>
        [MonCallerAccess]
        [MonPermission(MonTagPermissions.DeleteTag)]
        [DisplayName("Delete group(s)")]
        private void DeleteGroups(IList<MonTextId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            _groupCollection?.RemoveItems(ids, stamps);
        }

        public void DeleteGroups([NotNull] IList<IMonTagGroup> groups)
        {
            if (groups == null)
            {
                throw new ArgumentNullException("groups");
            }

            // Both arrays are built from the same list in the same order, which keeps each id
            // paired with its stamp.
            var ids = groups.Select(x => x.ID).ToArray();
            var stamps = groups.Select(x => x.Stamp).ToArray();

            DeleteGroups(ids, stamps);
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.DeleteTag)]
        [DisplayName("Clear groups")]
        private void ClearGroupsPrivate(MonConcurrencyCheck check)
        {
            // The concurrency check comes from the caller and is taken from the collection just
            // before this call.
            MonCollectionUtils.ClearUtils(_groupCollection, check);
        }

        /// <summary>
        /// Clear all groups.
        /// </summary>
        public void ClearGroups()
        {
            // A null Count compared with 0 is false, so a missing collection and an empty one both
            // skip the clear; the check is read from the collection's current state right before
            // clearing.
            if (_groupCollection?.Count > 0)
            {
                var check = _groupCollection.GetLastConcurrencyCheck();
                ClearGroupsPrivate(check);
            }
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [DisplayName("Copy group")]
        public MonTagGroup CopyGroup(MonTextId newId, MonStrongPath path)
        {
            // Deep-recreates the group found at the path under the new id and returns the single
            // element of the result.
            return MonPathUtils.Recreate<MonTagGroup, MonTextId>(this, new[] { newId }, new[] { path }, Context,
                MonPrototypeSettings.Deep)[0];
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [DisplayName("Copy group(s)")]
        public MonTagGroup[] CopyGroups(IList<MonTextId> groupIds, IList<MonStrongPath> paths)
        {
            // The ids and paths are parallel lists: the object at paths[i] is recreated as
            // groupIds[i], with deep settings.
            return MonPathUtils.Recreate<MonTagGroup, MonTextId>(this, groupIds, paths, Context, MonPrototypeSettings.Deep);
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.CreateTag)]
        [DisplayName("Create tag")]
        public MonTag CreateTag([NotNull] MonTextId id)
        {
            // Marks the tag as new; the internal overload lets other code supply other instance
            // options.
            return CreateTag(id, MonInstanceOptions.AsNew());
        }

        internal MonTag CreateTag([NotNull] MonTextId id, MonInstanceOptions options)
        {
            // A null id throws before any tag is built or added.
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }

            var tag = new MonTag(Context, id, options);

            _tagCollection.AddItem(tag);

            return tag;
        }

        public void DeleteTag(MonTag tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            // Wraps one tag into one-element id and stamp arrays and reuses the attributed batch
            // delete.
            DeleteTags(new[] { tag.ID }, new[] { tag.Stamp });
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.DeleteTag)]
        [DisplayName("Delete tag(s)")]
        private void DeleteTags(IList<MonTextId> ids, IList<MonObjectStamp> stamps)
        {
            // Ids and stamps are parallel lists; nothing happens when the tag collection has not
            // been created yet.
            _tagCollection?.RemoveItems(ids, stamps);
        }

        public void DeleteTags(IList<MonTag> tags)
        {
            // No explicit null check here; a null list makes Enumerable.Select throw
            // ArgumentNullException.
            var ids = tags.Select(x => x.ID).ToArray();
            var stamps = tags.Select(x => x.Stamp).ToArray();

            DeleteTags(ids, stamps);
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.DeleteTag)]
        [DisplayName("Delete tag(s)")]
        private void DeleteTagsPrivate(int index, int count, MonObjectStamp uid)
        {
            // Removes count tags starting at index, passing along the stamp read by the public
            // caller.
            _tagCollection?.RemoveSpan(index, count, uid);
        }

        /// <summary>
        /// Remove sub-collection by index (tags).
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="count">Quantity of items</param>
        public void DeleteTags(int index, int count)
        {
            // A missing or empty tag collection makes this a no-op; otherwise the stamp of the
            // item returned for the span is read before removal, so for index 2 and count 3 the
            // span covers tags at positions 2, 3 and 4.
            if (_tagCollection?.Count > 0)
            {
                var uid = _tagCollection.GetItemByIndex(index, count).Stamp;

                DeleteTagsPrivate(index, count, uid);
            }
        }


        [MonCallerAccess]
        [MonPermission(MonTagPermissions.DeleteTag)]
        [DisplayName("Clear tags")]
        private void ClearTagsPrivate(MonConcurrencyCheck check)
        {
            MonCollectionUtils.ClearUtils(_tagCollection, check);
        }

        /// <summary>
        /// Clear all tags.
        /// </summary>
        public void ClearTags()
        {
            if (_tagCollection?.Count > 0)
            {
                var check = _tagCollection.GetLastConcurrencyCheck();
                ClearTagsPrivate(check);
            }
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [DisplayName("Copy tag")]
        public MonTag CopyTag(MonTextId tagId, MonStrongPath tagPath)
        {
            // Deep-recreates the tag at the path under the new id and returns the single element
            // of the result.
            return MonPathUtils.Recreate<MonTag, MonTextId>(this, new[] { tagId }, new[] { tagPath }, Context,
                MonPrototypeSettings.Deep)[0];
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [DisplayName("Copy tag(s)")]
        public MonTag[] CopyTags([NotNull] IList<MonTextId> tagIds, [NotNull] IList<MonStrongPath> tagPaths)
        {
            // The ids and paths are parallel lists: the tag at tagPaths[i] is recreated as
            // tagIds[i].
            return MonPathUtils.Recreate<MonTag, MonTextId>(this, tagIds, tagPaths, Context,
                MonPrototypeSettings.Deep);
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [DisplayName("Copy tag(s)")]
        private MonTag[] CopyTagsPrivate(IList<MonTextId> ids, MonStrongPath sourcePath,
            int index, int count, MonObjectStamp checker)
        {
            // The delegate tells the span utility how to build each new tag; it receives the
            // source path, the span, the checker stamp and deep prototype settings.
            return MonPathUtils.RecreateSpan<MonTag, MonTextId>(this,
                delegate(IMonContext ctx, MonTextId id, MonInstanceOptions opt) { return new MonTag(ctx, id, opt); }, ids,
                sourcePath, index, count, checker, MonPrototypeSettings.Deep);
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

            // The source is cast to the internal node interface to reach its tag collection, and
            // the cast throws when the source does not implement it; unlike MoveTags, an empty
            // collection is not tested first.
            var uid = ((IMonHierarchicalNodeInternal<MonTextId, MonTag>)source).Collection.GetItemByIndex(index, count)
                .Stamp;
            var path = MonPathUtils.GetObjectPath(source);

            return CopyTagsPrivate(ids, path, index, count, uid);
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.GroupAction)]
        [DisplayName("Group action")]
        private void PerformActionPrivate(MonTagGroupActionSettings settings, IList<MonConcurrencyCheck> concurrencyChecks)
        {
            // The raw settings are wrapped into prepared settings before the group action runs
            // over this manager with the collected checks.
            var groupAction = new MonTagGroupAction();

            var preparedSettings = new MonTagPreparedGroupActionSettings(settings);

            groupAction.PerformGroupAction(this, preparedSettings, concurrencyChecks);
        }

        public void PerformAction(MonTagGroupActionSettings settings)
        {
            // Collects concurrency checks from this node's hierarchy, passing ApplyToSubgroups so
            // that setting decides whether nested groups are covered.
            var concurrencyChecks = this.GetHierarchyConcurrencyChecks<MonTextId, IMonTagGroup, MonTextId, MonTag>(settings.ApplyToSubgroups);

            PerformActionPrivate(settings, concurrencyChecks);
        }


        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Move tag")]
        private void MoveTag([NotNull] MonStrongPath tagSrcPath)
        {
            // Moves the tag found at the source path into this manager.
            MonMosUtils.MoveObjectHelper<MonTextId, MonTag, IMonTagGroupInternal>(tagSrcPath, this);
        }

        public void MoveTag(MonTag tag)
        {
            if (tag == null)
            {
                throw new ArgumentNullException("tag");
            }

            // The tag is turned into its object path, and the path is what the private move uses.
            MoveTag(tag.GetObjectPath());
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Move tag group")]
        private void MoveGroup([NotNull] MonStrongPath tagGroupSrcPath)
        {
            // Moves the group found at the source path into this manager.
            MonMosUtils.MoveObjectHelper<MonTextId, IMonTagGroup, IMonTagGroupInternal>(tagGroupSrcPath, this);
        }

        public void MoveGroup(MonTagGroup targetTag)
        {
            if (targetTag == null)
            {
                throw new ArgumentNullException("targetTag");
            }

            MoveGroup(targetTag.GetObjectPath());
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Move tag(s)")]
        private void MoveTags([NotNull] MonStrongPath[] tagSrcPaths)
        {
            if (tagSrcPaths == null)
            {
                throw new ArgumentNullException("tagSrcPaths");
            }

            // Moves the tags one by one in array order, each through the single-tag move.
            foreach (var tagPath in tagSrcPaths)
            {
                MoveTag(tagPath);
            }
        }

        public void MoveTags(IList<MonTag> targetTags)
        {
            if (targetTags == null)
            {
                throw new ArgumentNullException("targetTags");
            }

            // Each tag becomes its object path first; a null element throws while the paths are
            // being built, before any move starts.
            MoveTags(targetTags.Select(x => x.GetObjectPath()).ToArray());
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Move tag(s)")]
        private void MoveTagsPrivate(MonStrongPath sourcePath, int index, int count, MonObjectStamp check)
        {
            if (sourcePath == null)
            {
                throw new ArgumentNullException("sourcePath");
            }

            // Moves count tags starting at index from the group at sourcePath into this manager,
            // passing the stamp read by the public caller.
            MonMosUtils.MoveObjectSpanUtils<MonTextId, MonTag, IMonTagGroupInternal>(sourcePath, this,
                index, count,
                check);
        }

        public void MoveTags(IMonTagGroup source, int index, int count)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            var tags = ((IMonHierarchicalNodeInternal<MonTextId, MonTag>)source).Collection;

            // A null or empty collection in the source group makes the call a no-op; otherwise the
            // span's stamp and the group's path are read before moving.
            if ((tags != null) && (tags.Count > 0))
            {
                var uid = tags.GetItemByIndex(index, count).Stamp;
                var path = source.GetObjectPath();

                MoveTagsPrivate(path, index, count, uid);
            }
        }

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonTagPermissions.UpdateTag)]
        [DisplayName("Move tag group(s)")]
        private void MoveGroups([NotNull] MonStrongPath[] tagGroupSrcPath)
        {
            if (tagGroupSrcPath == null)
            {
                throw new ArgumentNullException("tagGroupSrcPath");
            }

            // Moves the groups one by one in array order, each through the single-group move.
            foreach (var groupPath in tagGroupSrcPath)
            {
                MoveGroup(groupPath);
            }
        }

        public void MoveGroups(MonTagGroup[] targetTags)
        {
            if (targetTags == null)
            {
                throw new ArgumentNullException("targetTags");
            }

            MoveGroups(targetTags.Select(x => x.GetObjectPath()).ToArray());
        }

        #region CSV

        public static string ExportCsv(IMonTagGroup group)
        {
            // A new CSV action is created for each export and serializes the given group.
            var exporter = new MonTagCsvAction();

            return exporter.ExportCsv(group);
        }

        /// <summary>
        /// Imports CSV text into any target group; the public instance overload uses it with the
        /// manager as target.
        /// </summary>
        internal static void ImportCsv(IMonTagGroup target, string text, MonTagsCsvImportArgs args)
        {
            var importer = new MonTagCsvAction();

            importer.Import(text, target, args);
        }

        [MonCallerAccess]
        [MonPermission(MonTagPermissions.CreateTag | MonTagPermissions.UpdateTag)]
        [DisplayName("Import csv")]
        public void ImportCsv(string text, MonTagsCsvImportArgs args)
        {
            // Passes the manager itself as the target group, which works because the manager
            // implements IMonTagGroupInternal.
            ImportCsv(this, text, args);
        }

        #endregion

        #region IMonHierarchicalNode<MonTag>

        /// <summary>
        /// Forwards interface subscriptions to the private TagsChanged event, so subscribers who go
        /// through the interface receive what RaiseTagsChanged raises.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<MonTag>> IMonHierarchicalNode<MonTag>.ChildItemsChanged
        {
            add { TagsChanged += value; }
            remove { TagsChanged -= value; }
        }

        private event EventHandler<IMonCollectionChangedArgs<MonTag>> TagsChanged;

        private void RaiseTagsChanged(IMonCollectionChangedArgs<MonTag> e)
        {
            // Copying the delegate to a local before invoking means a subscriber removed between
            // the null test and the call does not cause a null dereference.
            var handler = TagsChanged;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Exposes the tag collection through the internal interface; CopyTags and MoveTags read a
        /// source group's tags this way.
        /// </summary>
        IMonObjectCollection<MonTextId, MonTag> IMonHierarchicalNodeInternal<MonTextId, MonTag>.Collection =>
            _tagCollection;

        #endregion

        #region IMonHierarchicalNode<IMonTagGroup>

        /// <summary>
        /// Forwards interface subscriptions to the private GroupsChanged event raised by
        /// RaiseGroupChanged.
        /// </summary>
        event EventHandler<IMonCollectionChangedArgs<IMonTagGroup>> IMonHierarchicalNode<IMonTagGroup>.ChildItemsChanged
        {
            add { GroupsChanged += value; }
            remove { GroupsChanged -= value; }
        }

        private event EventHandler<IMonCollectionChangedArgs<IMonTagGroup>> GroupsChanged;

        private void RaiseGroupChanged(IMonCollectionChangedArgs<IMonTagGroup> e)
        {
            // Same local-copy pattern as RaiseTagsChanged, for group events.
            var handler = GroupsChanged;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Exposes the group collection through the internal interface, in the same way as the tag
        /// collection.
        /// </summary>
        IMonObjectCollection<MonTextId, IMonTagGroup> IMonHierarchicalNodeInternal<MonTextId, IMonTagGroup>.
            Collection => _groupCollection;

        #endregion

        #region IMonPathObserver

        void IMonPathObserver.PathChanged(bool updateSignal)
        {
            // Path changes are not supported for the manager, and any call throws.
            throw new NotSupportedException();
        }

        #endregion

        #region object properties

        [MonChildContainer]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public MonTagGroup[] Groups
        {
            get
            {
                // Returns a snapshot array built under the context lock, so later changes to the
                // array do not affect the collection; Cast throws when a stored group is not a
                // MonTagGroup.
                lock (Context.SyncRoot)
                {
                    return _groupCollection.Cast<MonTagGroup>().ToArray();
                }
            }
        }

        [MonChildContainer]
        public MonTag[] Tags
        {
            get
            {
                // Returns a snapshot array of the tags, built under the same context lock.
                lock (Context.SyncRoot)
                {
                    return _tagCollection.ToArray();
                }
            }
        }

        #endregion

        #region Overrides of MonManagerBase<MonRuntimeTagManager,MonManagerPrototype<MonTagManager>>

        protected override MonRuntimeTagManager GetRuntimeInstanceImpl()
        {
            // Each call builds a new runtime manager that wraps this instance.
            return new MonRuntimeTagManager(this);
        }

        #endregion
    }
}
