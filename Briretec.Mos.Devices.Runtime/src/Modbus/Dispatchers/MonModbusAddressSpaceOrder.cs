/*
 * Lists the Modbus address spaces with values OutputCoils 0, InputCoils 1, InternalRegisters 3 and
 * HoldingRegisters 4, so 2 is unused.
 */
namespace Briretec.Mos.Devices.Runtime.Modbus.Dispatchers
{
	public enum MonModbusAddressSpaceOrder
	{
		OutputCoils, InputCoils, InternalRegisters = 3, HoldingRegisters
	}
}
