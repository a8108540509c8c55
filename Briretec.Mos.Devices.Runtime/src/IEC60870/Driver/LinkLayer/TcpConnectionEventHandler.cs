/*
 * Declares a callback that gets a remote IPAddress and a connect flag, and returns a bool.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.LinkLayer
{
    public delegate bool TcpConnectionEventHandler(object parameter, System.Net.IPAddress ipAddress, bool connect);
}
