namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a timestamped SQL requester.
    /// </summary>
    public interface IMonTimeStampedSqlPrototype : IMonSqlRequesterPrototype
    {
    }
}
