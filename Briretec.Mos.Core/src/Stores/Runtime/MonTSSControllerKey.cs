namespace Briretec.Mos.Core.Stores.Runtime
{
    /// <summary>
    /// What a store returns for a time series when it prepares it (its id in the store); a
    /// controller gets it on activation. Each store derives its own key.
    /// </summary>
    public abstract class MonTSSControllerKey
    {
    }
}
