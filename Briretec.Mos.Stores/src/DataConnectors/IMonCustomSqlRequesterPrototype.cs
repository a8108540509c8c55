namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a custom SQL requester.
    /// </summary>
    public interface IMonCustomSqlRequesterPrototype : IMonSqlRequesterPrototype, IMonCustomQueryTemplatePrototype
    {
    }
}
