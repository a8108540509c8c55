namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// An origin of object initialization
    /// </summary>
    public enum MonInitializationOrigin
    {
        /// <summary>
        /// Positional values; passed to Initialized to tell new instances apart from deserialized
        /// ones.
        /// </summary>
        NewInstance,
        Deserialization
    }
}
