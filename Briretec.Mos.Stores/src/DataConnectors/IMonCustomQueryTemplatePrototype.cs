namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a requester whose query comes from a template.
    /// </summary>
    public interface IMonCustomQueryTemplatePrototype : IMonAbstractRequesterPrototype, IMonCommonCustomQueryTemplate
    {
    }
}
