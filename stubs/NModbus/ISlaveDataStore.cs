// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// The four Modbus tables of one slave.
    /// </summary>
    public interface ISlaveDataStore
    {
        IPointSource<bool> CoilDiscretes { get; }

        IPointSource<bool> CoilInputs { get; }

        IPointSource<ushort> HoldingRegisters { get; }

        IPointSource<ushort> InputRegisters { get; }
    }
}
