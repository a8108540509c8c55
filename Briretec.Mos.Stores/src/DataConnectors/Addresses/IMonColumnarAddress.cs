namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A data set address that picks its rows by the values of a column set.
    /// </summary>
    public interface IMonColumnarAddress : IMonAbstractSetAddress, IMonCommonColumnarAddress
    {
    }
}
