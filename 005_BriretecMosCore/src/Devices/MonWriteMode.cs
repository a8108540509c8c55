namespace Briretec.Mos.Core.Devices
{
    /// <summary>
    /// Chooses between writing items one at a time and writing them in batches.
    /// </summary>
    public enum MonWriteMode : long
    {
        Default,
        Batch
    }
}
