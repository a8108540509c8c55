namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Represents a dispatcher with keeping capacity.
    /// </summary>
    public interface IMonCapacityDispatcher
    {
        /// <summary>
        /// Upper limit of keys a dispatcher puts into one read block; settable, so blocks built
        /// later may use a different limit.
        /// </summary>
        int KeysPerBlock { get; set; }
    }
}
