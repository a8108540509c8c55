namespace Briretec.Mos.Devices.Runtime.Modbus
{
    /// <summary>
    /// Modbus exception codes a slave answers with (the byte after the function code with its
    /// high bit set).
    /// </summary>
    public enum MonModbusExceptionCode : byte
    {
        IllegalDataAddress = 2,
        GatewayTargetDeviceFailedToRespond = 11
    }
}
