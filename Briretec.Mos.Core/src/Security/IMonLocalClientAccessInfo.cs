namespace Briretec.Mos.Core.Security
{
    /// <summary>
    /// The client permissions that one role has on the object that holds this entry.
    /// </summary>
    public interface IMonLocalClientAccessInfo : IMonCommonLocalClientAccessInfo
    {
        MonRole Role { get; }
    }
}
