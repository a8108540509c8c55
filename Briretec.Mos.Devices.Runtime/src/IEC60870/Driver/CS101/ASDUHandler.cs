/*
 * Declares the callback signature that receives a caller-supplied parameter, a master connection
 * and an ASDU, and returns a bool.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public delegate bool ASDUHandler(object parameter, IMasterConnection connection, ASDU asdu);
}
