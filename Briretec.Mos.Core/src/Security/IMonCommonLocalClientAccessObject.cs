namespace Briretec.Mos.Core.Security
{
    /// <summary>
    /// Settings that an object with local client permissions shares with its prototype.
    /// </summary>
    public interface IMonCommonLocalClientAccessObject
    {
    }
}
