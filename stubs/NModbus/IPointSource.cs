// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// One Modbus table: reads and writes a run of points from a start address.
    /// </summary>
    public interface IPointSource<T>
    {
        T[] ReadPoints(ushort startAddress, ushort numberOfPoints);

        void WritePoints(ushort startAddress, T[] points);
    }
}
