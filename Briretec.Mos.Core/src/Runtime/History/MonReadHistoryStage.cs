namespace Briretec.Mos.Core.Runtime.History {
    /// <summary>
    /// Starts at 1, so a zero byte matches no stage.
    /// </summary>
    public enum MonReadHistoryStage : byte {
        Left = 1,
        Data = 2,
        Right = 3,
        // The names Briretec.Mos.Stores.Runtime (stores runtime) uses: the left bound, the data between, the right bound.
        LeftBound = Left,
        Raw = Left,
        GeneralData = Data,
        Middle = Data,
        Bounded = Data,
        RightBound = Right
    }
}
