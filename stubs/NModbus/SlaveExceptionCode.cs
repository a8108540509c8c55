// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// Modbus exception codes a slave answers with.
    /// </summary>
    public static class SlaveExceptionCode
    {
        public const byte IllegalFunction = 1;

        public const byte IllegalDataAddress = 2;

        public const byte IllegalDataValue = 3;

        public const byte SlaveDeviceFailure = 4;
    }
}
