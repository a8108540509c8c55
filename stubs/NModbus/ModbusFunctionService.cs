// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using System.Linq;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Message;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// Slave side of the public function codes 1 to 6, 15, 16 and 23 over an ISlaveDataStore.
    /// </summary>
    public class ModbusFunctionService : IModbusFunctionService
    {
        public ModbusFunctionService(byte functionCode)
        {
            switch (functionCode)
            {
                case 1: case 2: case 3: case 4: case 5: case 6: case 15: case 16: case 23:
                    FunctionCode = functionCode;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(functionCode), functionCode, "Function code not supported.");
            }
        }

        public byte FunctionCode { get; }

        public IModbusMessage CreateRequest(byte[] frame)
        {
            if (frame == null)
                throw new ArgumentNullException(nameof(frame));

            var length = RequestLength(frame);
            if (frame.Length < length)
                throw new FormatException($"Request of function {FunctionCode} needs {length} bytes, {frame.Length} were received.");

            var request = new ModbusMessage();
            request.Initialize(frame.Take(length).ToArray());
            return request;
        }

        public IModbusMessage HandleSlaveRequest(IModbusMessage request, ISlaveDataStore dataStore)
        {
            var message = request as ModbusMessage ?? ToMessage(request);
            var address = message.GetWord(0);
            byte[] data;

            switch (FunctionCode)
            {
                case 1:
                case 2:
                {
                    var count = CheckCount(message.GetWord(2), 2000);
                    var source = FunctionCode == 1 ? dataStore.CoilDiscretes : dataStore.CoilInputs;
                    var bits = ModbusMaster.PackBits(source.ReadPoints(address, count));
                    data = new[] { (byte)bits.Length }.Concat(bits).ToArray();
                    break;
                }
                case 3:
                case 4:
                {
                    var count = CheckCount(message.GetWord(2), 125);
                    var source = FunctionCode == 3 ? dataStore.HoldingRegisters : dataStore.InputRegisters;
                    data = RegisterBytes(source.ReadPoints(address, count));
                    break;
                }
                case 5:
                {
                    var value = message.GetWord(2);
                    if (value != 0xFF00 && value != 0x0000)
                        throw new FormatException("A single coil is written with 0xFF00 or 0x0000.");
                    dataStore.CoilDiscretes.WritePoints(address, new[] { value == 0xFF00 });
                    data = message.Data.Take(4).ToArray();
                    break;
                }
                case 6:
                    dataStore.HoldingRegisters.WritePoints(address, new[] { message.GetWord(2) });
                    data = message.Data.Take(4).ToArray();
                    break;
                case 15:
                {
                    var count = CheckCount(message.GetWord(2), 1968);
                    var bits = new bool[count];
                    for (var i = 0; i < count; i++)
                        bits[i] = (message.Data[5 + i / 8] & (1 << (i % 8))) != 0;
                    dataStore.CoilDiscretes.WritePoints(address, bits);
                    data = message.Data.Take(4).ToArray();
                    break;
                }
                case 16:
                {
                    var count = CheckCount(message.GetWord(2), 123);
                    dataStore.HoldingRegisters.WritePoints(address, ReadRegisters(message, 5, count));
                    data = message.Data.Take(4).ToArray();
                    break;
                }
                default:
                {
                    var readCount = CheckCount(message.GetWord(2), 125);
                    var writeAddress = message.GetWord(4);
                    var writeCount = CheckCount(message.GetWord(6), 121);
                    dataStore.HoldingRegisters.WritePoints(writeAddress, ReadRegisters(message, 9, writeCount));
                    data = RegisterBytes(dataStore.HoldingRegisters.ReadPoints(address, readCount));
                    break;
                }
            }

            return new ModbusMessage(message.SlaveAddress, FunctionCode, data) { TransactionId = message.TransactionId };
        }

        public int GetRtuRequestBytesToRead(byte[] frameStart)
        {
            switch (FunctionCode)
            {
                case 15:
                case 16:
                    return frameStart[6] + 2;
                case 23:
                    throw new NotSupportedException("Function 23 is not served over RTU framing.");
                default:
                    return 1;
            }
        }

        private int RequestLength(byte[] frame)
        {
            switch (FunctionCode)
            {
                case 15:
                case 16:
                    return frame.Length > 6 ? 7 + frame[6] : 7;
                case 23:
                    return frame.Length > 10 ? 11 + frame[10] : 11;
                default:
                    return 6;
            }
        }

        private static ushort CheckCount(ushort count, ushort max)
        {
            if (count < 1 || count > max)
                throw new FormatException($"Quantity {count} is out of 1 to {max}.");
            return count;
        }

        private static ushort[] ReadRegisters(ModbusMessage message, int offset, int count)
        {
            var values = new ushort[count];
            for (var i = 0; i < count; i++)
                values[i] = message.GetWord(offset + i * 2);
            return values;
        }

        private static byte[] RegisterBytes(ushort[] values)
        {
            var data = new byte[1 + values.Length * 2];
            data[0] = (byte)(values.Length * 2);
            for (var i = 0; i < values.Length; i++)
            {
                data[1 + i * 2] = (byte)(values[i] >> 8);
                data[2 + i * 2] = (byte)values[i];
            }

            return data;
        }

        private static ModbusMessage ToMessage(IModbusMessage request)
        {
            var message = new ModbusMessage();
            message.Initialize(request.MessageFrame);
            message.TransactionId = request.TransactionId;
            return message;
        }
    }
}
