namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// Whether a change takes part in the undo and redo of its transaction.
    /// </summary>
    public enum MonTransactionBehaviors
    {
        Required = 0,
        Optional = 1,
        None = 2
    }
}
