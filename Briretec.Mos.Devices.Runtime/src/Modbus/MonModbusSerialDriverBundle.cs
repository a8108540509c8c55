/*
 * Holds the serial line settings of a Modbus master (port id, transmission mode, baud rate,
 * parity, data bits and stop bits) on top of the timeout and retry handling of the base bundle.
 * All settings are assigned once in the constructor.
 */
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Threading.Tasks;

using Briretec.Mos.Devices.Runtime.Modbus.Driver;

using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.Modbus.Underlying;

using SysTask = System.Threading.Tasks.Task;

namespace Briretec.Mos.Devices.Runtime.Modbus
{
    public sealed class MonModbusSerialDriverBundle : MonModbusDriverBundle
    {
        /// <summary>
        /// requestTimeout and retries go to the base bundle, which copies retries to
        /// Master.Transport unless the master is a MonModbusServer, in which case it routes the
        /// server's queued values into unsolicited data instead.
        /// </summary>
        public MonModbusSerialDriverBundle(IModbusMaster master, string comId,
            MonModbusSerialTransmissionMode transmissionMode,
            int baudRate, Parity parity, int numberOfDataBits, StopBits stopBits,
            int requestTimeout, int retries)
            : base(master, requestTimeout, retries)
        {
            BaudRate = baudRate;
            Parity = parity;
            NumberOfDataBits = numberOfDataBits;
            StopBits = stopBits;

            ComId = comId;
            TransmissionMode = transmissionMode;
        }

        public int BaudRate { get; private set; }

        public Parity Parity { get; private set; }

        public int NumberOfDataBits { get; private set; }

        public StopBits StopBits { get; private set; }

        public string ComId { get; private set; }

        public MonModbusSerialTransmissionMode TransmissionMode { get; private set; }
    }
}
