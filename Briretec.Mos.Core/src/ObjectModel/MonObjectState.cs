namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A tracking state of an object
    /// </summary>
    public enum MonObjectState : byte
    {
        /// <summary>
        /// Byte-backed, so there can be at most 256 states. Values are positional; append new
        /// states only.
        /// </summary>
        Unchanged,
        New,
        Attached,
        Detached,
        Modified,
        Deleted,
        Added,
        ChildAttached,
        ChildDetached
    }
}
