/*
 * Declares a read callback that gets the connection, the ASDU and the requested ioa as an int, and
 * returns a bool.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public delegate bool ReadHandler(object parameter, IMasterConnection connection, ASDU asdu, int ioa);
}
