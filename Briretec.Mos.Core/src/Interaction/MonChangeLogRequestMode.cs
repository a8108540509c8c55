namespace Briretec.Mos.Core.Interaction
{
    /// <summary>
    /// Sets the changes output mode
    /// </summary>
    public enum MonChangeLogRequestMode
    {
        /// <summary>
        /// Full changes output 
        /// </summary>
        Full,
        /// <summary>
        /// If possible, summarize all changes of the same type to reduce the change output
        /// </summary>
        Lightweight
    }
}
