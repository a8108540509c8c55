namespace Briretec.Mos.Devices.Modbus.Utils
{
    /// <summary>
    /// Sizes fixed by the Modbus specification.
    /// </summary>
    public static class MonModbusConstants
    {
        /// <summary>
        /// A register holds 16 bits, so a bit index runs from 0 to 15.
        /// </summary>
        public const uint HoldingRegisterBitsCount = 16;
    }
}
