/*
 * Immutable options for one history read, built from the raw request by Create. Create turns two
 * possibly unspecified times and a value count into a direction, an ordered time range, bounds, a
 * per-node limit and a continuation flag.
 */
using System;
using System.Threading;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Runtime.History
{
    public sealed class MonReadHistoryParameters
    {
        /// <summary>
        /// Zero means no per-node limit; Create maps it to a null LimitPerNode.
        /// </summary>
        public const uint UnspecifiedNumOfValues = 0;
        public static readonly DateTime UnspecifiedTime = MonDateTimeUtils.UnspecifiedTime;

        public MonReadHistoryParameters(
            DateTime? startTime, 
            DateTime? endTime, 
            bool isForward,
            long? limitPerNode,
            bool canBeContinued,
            bool returnBounds,
            DateTime leftBoundTime,
            DateTime? rightBoundTime,
            double? processingInterval,
            CancellationToken cancellationToken
            )
        {
            // A null limit passes because a lifted comparison with null is false; only zero or
            // negative values throw.
            if (limitPerNode <= 0)
                throw new ArgumentOutOfRangeException(nameof(limitPerNode));

            StartTime = startTime;
            EndTime = endTime;
            IsForward = isForward;
            LimitPerNode = limitPerNode;
            CanBeContinued = canBeContinued;
            ReturnBounds = returnBounds;
            LeftBoundTime = leftBoundTime;
            RightBoundTime = rightBoundTime;
            ProcessingInterval = processingInterval;
            CancellationToken = cancellationToken;
        }

        public static MonReadHistoryParameters Create(
            DateTime pseudoStartTime,
            DateTime pseudoEndTime,
            uint numValuesPerNode,
            bool returnBounds,
            double? processingInterval,
            CancellationToken cancellationToken)
        {
            DateTime? startTime = null;
            DateTime? endTime = null;

            DateTime rightBoundTime;
            DateTime? leftBoundTime = null;

            bool isForward;

            // When both times are given, the direction follows their order and StartTime is always
            // the earlier one: start 12:00 and end 10:00 give a backward read with StartTime 10:00
            // and EndTime 12:00.
            if (pseudoStartTime != UnspecifiedTime && pseudoEndTime != UnspecifiedTime)
            {
                // both defined -> tricky
                if (pseudoStartTime <= pseudoEndTime)
                {
                    startTime = rightBoundTime = pseudoStartTime;
                    endTime = leftBoundTime = pseudoEndTime;
                    isForward = true;
                }
                else
                {
                    startTime = leftBoundTime = pseudoEndTime;
                    endTime = rightBoundTime = pseudoStartTime;
                    isForward = false;
                }
            }
            else if (pseudoStartTime != UnspecifiedTime)
            {
                // Only a start: forward read with no end time.
                startTime = rightBoundTime = pseudoStartTime;
                isForward = true;
            }
            else if (pseudoEndTime != UnspecifiedTime)
            {
                // Only an end: backward read with no start time.
                endTime = rightBoundTime = pseudoEndTime;
                isForward = false;
            }
            else
            {
                // At least one of the two times must be specified.
                throw new SomethingWentWrongException("Unexpected state (HistoryRead -> details)");
            }

            // Continuation needs both times, a value limit and distinct times; equal times with a
            // limit of 5 give false.
            bool canBeContinued = 
                pseudoStartTime != UnspecifiedTime &&
                pseudoEndTime != UnspecifiedTime &&
                numValuesPerNode != UnspecifiedNumOfValues &&
                pseudoStartTime != pseudoEndTime;
            
            long? limitPerNode = null;
            if (numValuesPerNode != UnspecifiedNumOfValues)
                limitPerNode = numValuesPerNode;

            // The locals cross over here, so LeftBoundTime is always the first specified request
            // time and RightBoundTime is the other one or null: start 12:00 and end 10:00 give
            // left 12:00 and right 10:00, while only an end of 10:00 gives left 10:00 and right
            // null.
            return new MonReadHistoryParameters(
                startTime: startTime,
                endTime: endTime,
                isForward: isForward,
                limitPerNode: limitPerNode,
                canBeContinued: canBeContinued,
                returnBounds: returnBounds,
                leftBoundTime: rightBoundTime,
                rightBoundTime: leftBoundTime,
                processingInterval: processingInterval,
                cancellationToken: cancellationToken
            );
        }

        public bool IsForward { get; }

        public bool CanBeContinued { get; }

        public bool ReturnBounds { get; }

        /// <summary>
        /// True only when both times are set and equal, which is the case Create never marks as
        /// continuable.
        /// </summary>
        public bool IsIdenticalTime => StartTime.HasValue && EndTime.HasValue && StartTime == EndTime;

        public long? LimitPerNode { get; }

        public double? ProcessingInterval { get; }

        public DateTime? StartTime { get; }

        public DateTime? EndTime { get; }

        public DateTime LeftBoundTime { get; }

        public DateTime? RightBoundTime { get; }

        public CancellationToken CancellationToken { get; }
    }
}
