namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// Chooses between writing items one at a time and writing them in batches.
    /// </summary>
    public enum MonWriteMode : long
    {
        Default,
        Batch,

        /// <summary>
        /// The names the devices use for the two modes. One value per request (Default): the
        /// confirmed, atomic and on-change writes, and the channels that leave writing to others
        /// (Off, None, UnsolicitedOnly). Values gathered into blocks (Batch): the burst and fast
        /// writes.
        /// </summary>
        Confirm = Default,
        Atomic = Default,
        OnChange = Default,
        WriteAll = Default,
        UnsolicitedOnly = Default,
        Off = Default,
        None = Default,
        Burst = Batch,
        Fast = Batch
    }
}
