/*
 * Carries event data for a changed range of Modbus points. The base class holds the start address
 * and point count. The generic subclass also holds the values and derives the count from their
 * array length.
 */
using System;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public class MonModbusValuesChangedEventArgs : EventArgs
    {
        private readonly ushort _numberOfPoints;
        private readonly ushort _startAddress;

        public MonModbusValuesChangedEventArgs(ushort startAddress, ushort numberOfPoints)
        {
            _startAddress = startAddress;
            _numberOfPoints = numberOfPoints;
        }

        public ushort NumberOfPoints => _numberOfPoints;

        public ushort StartAddress => _startAddress;
    }

    public class MonModbusValuesChangedEventArgs<T> : MonModbusValuesChangedEventArgs
        where T : struct
    {
        private readonly T[] _points;

        /// <summary>
        /// NumberOfPoints comes from points.Length: start 10 with three values gives 3, covering
        /// addresses 10–12. The array is stored by reference.
        /// </summary>
        public MonModbusValuesChangedEventArgs(ushort startAddress, T[] points)
            : base(startAddress, (ushort)points.Length)
        {
            _points = points;
        }

        public T[] Points => _points;
    }
}
