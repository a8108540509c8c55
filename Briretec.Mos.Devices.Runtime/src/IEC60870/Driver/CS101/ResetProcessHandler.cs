/*
 * Declares a reset process callback that gets the connection, the ASDU and the qrp byte, and
 * returns a bool.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public delegate bool ResetProcessHandler(object parameter, IMasterConnection connection, ASDU asdu, byte qrp);
}
