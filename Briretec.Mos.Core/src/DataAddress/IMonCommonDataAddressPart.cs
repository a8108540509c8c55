namespace Briretec.Mos.Core.DataAddress
{
    /// <summary>
    /// Common properties of a part of a data address (for example one tag tuple of a connector
    /// address) and of its prototype.
    /// </summary>
    public interface IMonCommonDataAddressPart
    {
    }
}
