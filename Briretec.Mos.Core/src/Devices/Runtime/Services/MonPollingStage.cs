namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// A stage of device polling
    /// </summary>
    public enum MonPollingStage
    {
        /// <summary>
        /// Values are implicit and positional; appending keeps existing values stable, while
        /// reordering does not.
        /// </summary>
        Initial,
        DoNext,
        Completed,
        Failed
    }
}
