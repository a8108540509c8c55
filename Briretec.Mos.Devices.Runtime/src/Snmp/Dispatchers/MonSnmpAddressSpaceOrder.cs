/*
 * Declares a single SNMP address space order, Default, which has value 0.
 */
namespace Briretec.Mos.Devices.Runtime.Snmp.Dispatchers
{
	public enum MonSnmpAddressSpaceOrder
	{
		Default
	}
}
