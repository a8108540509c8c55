namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// An origin of an object
    /// </summary>
    public enum MonOriginType : byte
    {
        /// <summary>
        /// Byte-backed, with positional values.
        /// </summary>
        New,
        Based,
        Json
    }
}
