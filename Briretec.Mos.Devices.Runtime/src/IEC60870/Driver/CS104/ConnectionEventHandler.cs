/*
 * Declares a callback that gets a caller-supplied parameter, the ClientConnection concerned and
 * the ClientConnectionEvent that occurred.
 */
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    public delegate void ConnectionEventHandler(object parameter, ClientConnection connection, ClientConnectionEvent eventType);
}
