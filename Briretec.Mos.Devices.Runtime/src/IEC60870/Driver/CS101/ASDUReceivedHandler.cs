/*
 * Declares a callback that receives a caller-supplied parameter, the slave address as an int and
 * the ASDU, and returns a bool.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public delegate bool ASDUReceivedHandler(object parameter, int slaveAddress, ASDU asdu);
}
