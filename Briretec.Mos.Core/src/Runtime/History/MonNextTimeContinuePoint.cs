using System;

namespace Briretec.Mos.Core.Runtime.History
{
    /// <summary>
    /// A continue point that resumes at a time: at the left bound when firstChance is set, at the
    /// right bound when lastChance is set, otherwise in the data.
    /// </summary>
    public sealed class MonNextTimeContinuePoint : MonHistoryContinuePoint
    {
        public MonNextTimeContinuePoint(DateTime nextTime, bool firstChance, bool lastChance)
            : base(nextTime, firstChance
                ? MonReadHistoryStage.Left
                : lastChance ? MonReadHistoryStage.Right : MonReadHistoryStage.Data)
        {
        }
    }
}
