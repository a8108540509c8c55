namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// Chooses between the default polling cycle and polling only on demand.
    /// </summary>
    public enum MonPollingMode : long
    {
        Default,
        OnDemand,

        /// <summary>
        /// The names the devices use for the same two modes: the default cycle keeps polling
        /// always, with demand polling off; on demand, automatic polling is disabled and demand
        /// polling is on.
        /// </summary>
        KeepPolling = Default,
        Always = Default,
        Off = Default,
        On = OnDemand,
        Disabled = OnDemand
    }
}
