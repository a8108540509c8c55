namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A mode of object validation
    /// </summary>
    public enum MonValidationMode : byte
    {
        /// <summary>
        /// Byte-backed, with positional values. ValidationMode reports which mode applies.
        /// </summary>
        Immediately,
        Deferred,
        Ignored
    }
}
