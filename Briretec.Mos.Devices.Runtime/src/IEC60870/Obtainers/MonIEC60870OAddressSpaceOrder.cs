/*
 * Lists the two IEC 60870 address spaces, Control as 0 and Monitor as 1.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Obtainers
{
	public enum MonIEC60870OAddressSpaceOrder
	{
		Control,
		Monitor
	}
}
