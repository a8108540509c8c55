/*
 * Declares a callback that gets the remote IPAddress of a connection request and returns a bool.
 */
using System.Net;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    public delegate bool ConnectionRequestHandler(object parameter, IPAddress ipAddress);
}
