/*
 * Lists the S7 address spaces in order: Merkers 0, Inputs 1, Outputs 2 and DataBlocks 3.
 */
namespace Briretec.Mos.Devices.Runtime.S7.Dispatchers
{
	public enum MonS7AddressSpaceOrder
	{
		Merkers, Inputs, Outputs, DataBlocks
	}
}
