namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The licence level a store type needs.
    /// </summary>
    public enum MonStoreLicenseFlag : long
    {
        /// <summary>
        /// The store works under every licence, including the demo mode.
        /// </summary>
        Free = 0
    }
}
