namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A depth of object prototyping
    /// </summary>
    public enum MonPrototypeMode
    {
        /// <summary>
        /// Positional values. RuntimePrototyping reports which depth applies.
        /// </summary>
        Deep,
        Lite
    }
}
