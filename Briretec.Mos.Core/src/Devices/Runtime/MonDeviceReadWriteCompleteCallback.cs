namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// Called when the read/write cycle complete.
    /// </summary>
    public delegate void MonDeviceReadWriteCompleteCallback(MonDeviceReadWriteCompleteArgs e);
}
