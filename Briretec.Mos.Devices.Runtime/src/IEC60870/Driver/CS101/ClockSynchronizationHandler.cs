/*
 * Declares a clock synchronization callback that gets the connection, the ASDU and the new time as
 * CP56Time2a, and returns a bool.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public delegate bool ClockSynchronizationHandler(object parameter, IMasterConnection connection, ASDU asdu, CP56Time2a newTime);
}
