using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Runtime.History;
using System;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Describes one stage of a history read (left bound, right bound or data), including its
    /// limit, sort order and the time range for the next request.
    /// </summary>
    public class MonReadHistoryStageInfo : MonStageInfo
    {
        private readonly MonReadHistoryParameters _params;

        public MonReadHistoryStageInfo(MonReadHistoryStage stage, MonReadHistoryParameters @params,
            MonHistoryContinuePoint continuePoint) : base(null)
        {
            // @params is required because most properties read from it directly.
            _params = @params ?? throw new ArgumentNullException(nameof(@params));

            Stage = stage;

            NextStartTime = @params.StartTime;
            NextEndTime = @params.EndTime;

            // ContinuePoint может быть null при первом обращении
            if (continuePoint != null)
            {
                // A continue point moves the edge in the read direction. A forward read resumes
                // from NextTime; a backward read ends at NextTime.
                if (@params.IsForward)
                    NextStartTime = continuePoint.NextTime;
                else
                    NextEndTime = continuePoint.NextTime;
            }
        }

        public override string Label
        {
            get
            {
                switch (Stage)
                {
                    case MonReadHistoryStage.LeftBound:
                        return "left-bound";
                    case MonReadHistoryStage.RightBound:
                        return "right-bound";
                    case MonReadHistoryStage.Data:
                        return "data";
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public bool IsForward => _params.IsForward;
        public bool CanBeContinued => _params.CanBeContinued;
        public bool ReturnBounds => _params.ReturnBounds;

        /// <summary>
        /// StartTime и EndTime определены, но равны. Таким образом мы можем узнать состояние (= GOOD) в моменте, для этого
        /// нам достаточно 1 записи.
        /// </summary>
        public bool IsIdenticalTime => StartTime != null && EndTime != null && StartTime == EndTime;

        public long? Limit
        {
            get
            {
                // A bound read, or a read at a single moment, needs only one row.
                if (Stage == MonReadHistoryStage.LeftBound || Stage == MonReadHistoryStage.RightBound || IsIdenticalTime)
                    return 1;

                // One extra row is fetched when the read can be continued, so it is possible to
                // tell that more data exists. With LimitPerNode 100 the query asks for 101 rows.
                if (LimitPerNode != null)
                    return CanBeContinued ? LimitPerNode.Value + 1 : LimitPerNode.Value;

                // Null means the query has no row limit.
                return null;
            }
        }

        /// <summary>
        /// LimitPerNode влияет на SQL запрос только когда заполнено.
        /// LimitPerNode было введено для History.Read, далее концепция LimitPerNode расширилась и "размазалась" по коду
        /// Как пример, от него теперь зависит IsIdenticalTime. Так же и NextStartTime/NextEndTime определяется внешним
        /// приложением через анализ того, что к нам вернулось. А оно понимает LimitPerNode более широко (если LimitPerNode
        /// не заполнен - тогда NextStartTime/NextEndTime определяется через анализ StartTime/EndTime).
        /// </summary>
        public long? LimitPerNode => _params.LimitPerNode;

        public bool IsProcessing => ProcessingInterval != null;
        public double? ProcessingInterval => _params.ProcessingInterval;

        /// <summary>
        /// Left bound searches away from the data: forward reads take the latest row before the
        /// start (Desc), backward reads take the earliest (Asc).
        /// </summary>
        public MonSortOrder SortOrder
        {
            get
            {
                if (Stage == MonReadHistoryStage.LeftBound)
                    return IsForward ? MonSortOrder.Desc : MonSortOrder.Asc;
                else
                    return IsForward ? MonSortOrder.Asc : MonSortOrder.Desc;
            }
        }

        public DateTime? StartTime => _params.StartTime;
        public DateTime? EndTime => _params.EndTime;
        public DateTime LeftBoundTime => _params.LeftBoundTime;
        public DateTime? RightBoundTime => _params.RightBoundTime;

        public DateTime? NextStartTime { get; }
        public DateTime? NextEndTime { get; }
        public MonReadHistoryStage Stage { get; }
    }
}
