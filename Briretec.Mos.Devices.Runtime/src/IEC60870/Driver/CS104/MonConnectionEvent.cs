/*
 * Lists connection events: open, close, confirmations of start and stop of data transfer, and a
 * failed connect.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    public enum MonConnectionEvent
    {
        Opened,
        Closed,
        StartDTConReceived,
        StopDTConReceived,
        ConnectFailed
    }
}
