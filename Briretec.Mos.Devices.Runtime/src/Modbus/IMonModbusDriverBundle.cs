using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Devices.Runtime.Modbus
{
    /// <summary>
    /// The Modbus driver of a channel: the master it polls with, or the server it answers with.
    /// </summary>
    public interface IMonModbusDriverBundle : IMonDriverBundle<MonModbusScanItem>
    {
        Driver.IModbusMaster Master { get; }

        bool IsServer { get; }

        Underlying.MonModbusServer Server { get; }
    }
}
