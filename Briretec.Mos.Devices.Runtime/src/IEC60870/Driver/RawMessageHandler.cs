/*
 * Declares a callback that gets a raw message buffer and its size, and returns a bool.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver
{
    public delegate bool RawMessageHandler(object parameter, byte[] message, int messageSize);
}
