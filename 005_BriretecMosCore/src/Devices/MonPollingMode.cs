namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// Chooses between the default polling cycle and polling only on demand.
    /// </summary>
    public enum MonPollingMode : long
    {
        Default,
        OnDemand
    }
}
