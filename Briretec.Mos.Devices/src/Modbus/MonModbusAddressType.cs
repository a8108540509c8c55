/*
 * The four Modbus data areas, numbered 0 to 3 explicitly.
 */
namespace Briretec.Mos.Devices.Modbus
{
    public enum MonModbusAddressType
    {
        InputCoils = 0,
        OutputCoils = 1,
        InternalRegisters = 2,
        HoldingRegisters = 3
    }
}
