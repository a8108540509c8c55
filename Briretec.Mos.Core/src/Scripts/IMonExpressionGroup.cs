/*
 * Contract for a tree node that owns child expression groups and expressions. Both kinds can be
 * created by id, deleted singly, by list, by index range or all at once, copied to new ids and
 * paths, and moved in. Groups and Expressions expose the current children as arrays. PerformAction
 * takes group-action settings, and ImportCsv takes raw CSV text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.GroupActions;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Scripts
{
    public interface IMonExpressionGroup : IMonSummaryTrackingObject, IMonProvideObjectMetaInfo, IMonContextDependent,
            IMonTrackingHelper, IMonTrackingObject, INotifyPropertyChanged, IMonHierarchicalNode<IMonTrackingObject>,
            IMonHierarchicalNode<IMonPropertyReferenceInfo>, IMonSlotIndexHolder, IMonTextIdObject,
            IMonUniqueObject<MonTextId>, IMonNotifyPropertyChanging, IMonHierarchicalNode<MonExpression>,
            IMonHierarchicalNode<IMonExpressionGroup>, IMonIndexInfoProvider, IMonPathPublisher, IMonPathObserver
    {
        MonExpressionGroup CreateGroup(MonTextId groupId);
        void DeleteGroup(IMonExpressionGroup group);
        void DeleteGroups(IList<IMonExpressionGroup> groups);

        void ClearGroups();

        MonExpressionGroup CopyGroup(MonTextId newId, MonStrongPath path);
        /// <summary>
        /// Both lists are annotated NotNull; CopyGroup is the single-id, single-path form.
        /// </summary>
        MonExpressionGroup[] CopyGroups([NotNull] IList<MonTextId> groupIds, [NotNull] IList<MonStrongPath> paths);
        void MoveGroup([NotNull] MonExpressionGroup group);
        void MoveGroups([NotNull] MonExpressionGroup[] groups);

        MonExpressionGroup[] Groups { get; }

        MonExpression CreateExpression(MonTextId id);
        void DeleteExpression([NotNull] MonExpression expr);
        void DeleteExpressions([NotNull] IList<MonExpression> expressions);
        /// <summary>
        /// This overload addresses expressions by a start index and a count instead of by
        /// reference.
        /// </summary>
        void DeleteExpressions(int index, int count);

        void ClearExpressions();

        MonExpression CopyExpression(MonTextId id, MonStrongPath path);
        MonExpression[] CopyExpressions(IList<MonTextId> ids, IList<MonStrongPath> paths);
        /// <summary>
        /// Copies a range, given by index and count, from the source group, taking the new ids from
        /// ids; both reference arguments are annotated NotNull.
        /// </summary>
        MonExpression[] CopyExpressions([Annotations.NotNull] IList<MonTextId> ids, [Annotations.NotNull] IMonExpressionGroup source, int index, int count);
        void MoveExpression([NotNull] MonExpression expression);
        void MoveExpressions([NotNull] IList<MonExpression> expressions);
        /// <summary>
        /// The range form of MoveExpressions, taking expressions from source by index and count.
        /// </summary>
        void MoveExpressions([Annotations.NotNull] IMonExpressionGroup source, int index, int count);

        MonExpression[] Expressions { get; }

        void PerformAction(MonExpressionGroupActionSettings settings);
        void ImportCsv(string text);
    }
}
