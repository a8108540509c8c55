/*
 * Lists four connection lifecycle events: OPENED, ACTIVE, INACTIVE and CLOSED.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    public enum ClientConnectionEvent
    {
        OPENED,
        ACTIVE,
        INACTIVE,
        CLOSED
    }
}
