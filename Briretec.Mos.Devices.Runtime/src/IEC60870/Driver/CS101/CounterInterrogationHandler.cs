/*
 * Declares the counter interrogation callback, which passes the qoi byte along with the connection
 * and ASDU. The same file also declares an internal DebugLogger delegate that takes a message
 * string.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public delegate bool CounterInterrogationHandler(object parameter, IMasterConnection connection, ASDU asdu, byte qoi);

	internal delegate void DebugLogger(string message);
}
