/*
 * Declares a single address space order for the OPC UA client, Default, which has value 0.
 */
namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Controllers
{
	public enum MonOpcUaClientAddressSpaceOrder
	{
        Default
	}
}
