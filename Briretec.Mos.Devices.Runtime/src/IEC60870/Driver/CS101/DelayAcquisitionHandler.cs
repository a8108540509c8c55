/*
 * Declares a delay acquisition callback that receives the connection, the ASDU and a CP16Time2a
 * delay time, and returns a bool.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public delegate bool DelayAcquisitionHandler(object parameter, IMasterConnection connection, ASDU asdu, CP16Time2a delayTime);
}
