/*
 * Declares an interrogation callback that gets the connection, the ASDU and the qoi byte, and
 * returns a bool.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public delegate bool InterrogationHandler(object parameter, IMasterConnection connection, ASDU asdu, byte qoi);
}
