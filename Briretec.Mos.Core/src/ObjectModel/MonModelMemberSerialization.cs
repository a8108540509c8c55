namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Which members of a class the object model stores.
    /// </summary>
    public enum MonModelMemberSerialization
    {
        None = 0,
        OptIn = 1,
        All = 2
    }
}
