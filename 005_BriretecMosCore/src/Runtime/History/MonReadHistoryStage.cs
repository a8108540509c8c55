namespace Briretec.Mos.Core.Runtime.History {
    /// <summary>
    /// Starts at 1, so a zero byte matches no stage.
    /// </summary>
    public enum MonReadHistoryStage : byte {
        Left = 1,
        Data = 2,
        Right = 3
    }
}
