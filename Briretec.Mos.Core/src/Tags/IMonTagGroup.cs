/*
 * A tree node that holds child tag groups and tags and edits both through matching create, delete,
 * clear, copy and move calls in single, list and index-range forms. Copies take new ids together
 * with paths. Bulk actions run from a settings object, and CSV text can be imported into the
 * group.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.CsvAction;
using Briretec.Mos.Core.GroupActions;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Tags
{
    public interface IMonTagGroup :
        IMonHierarchicalNode<IMonTagGroup>, IMonHierarchicalNode<MonTag>,
        IMonTextIdObject, IMonSummaryTrackingObject, IMonNotifyPropertyChanging, IMonIndexInfoProvider,
        IMonPathPublisher, IMonPathObserver
    {
        MonTagGroup CreateGroup(MonTextId id);

        void DeleteGroup(IMonTagGroup group);

        void DeleteGroups(IList<IMonTagGroup> groups);

        void ClearGroups();

        MonTagGroup CopyGroup(MonTextId newId, MonStrongPath path);

        MonTagGroup[] CopyGroups([NotNull] IList<MonTextId> groupIds, [NotNull] IList<MonStrongPath> paths);

        void MoveGroup([NotNull] MonTagGroup group);

        void MoveGroups([NotNull] MonTagGroup[] groups);

        MonTagGroup[] Groups { get; }

        MonTag CreateTag(MonTextId id);

        void DeleteTag([NotNull] MonTag tag);

        void DeleteTags([NotNull] IList<MonTag> tags);

        /// <summary>
        /// Positional overload: picks tags by start index and count rather than by reference.
        /// </summary>
        void DeleteTags(int index, int count);

        void ClearTags();

        MonTag CopyTag(MonTextId tagId, MonStrongPath tagPath);

        MonTag[] CopyTags(IList<MonTextId> tagIds, IList<MonStrongPath> tagPaths);

        /// <summary>
        /// Range overload that takes count tags from index in source and uses ids for the copies;
        /// its non-null markers are the qualified Annotations attribute, not the unqualified one.
        /// </summary>
        MonTag[] CopyTags(
            [Annotations.NotNull] IList<MonTextId> ids, [Annotations.NotNull] IMonTagGroup source, int index, int count);

        void MoveTag([NotNull] MonTag tag);

        void MoveTags([NotNull] IList<MonTag> tags);

        void MoveTags([Annotations.NotNull] IMonTagGroup source, int index, int count);

        void PerformAction(MonTagGroupActionSettings settings);

        void ImportCsv(string text, MonTagsCsvImportArgs args);

        MonTag[] Tags { get; }
    }
}
