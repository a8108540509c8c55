// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Message;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// Modbus master: builds the requests of the public function codes, sends them through its
    /// transport and reads the values out of the answers.
    /// </summary>
    public class ModbusMaster : IModbusMaster
    {
        private const ushort MAX_BITS = 2000;
        private const ushort MAX_REGISTERS = 125;
        private const ushort MAX_WRITE_BITS = 1968;
        private const ushort MAX_WRITE_REGISTERS = 123;

        public ModbusMaster(IModbusTransport transport)
        {
            Transport = transport ?? throw new ArgumentNullException(nameof(transport));
        }

        public IModbusTransport Transport { get; }

        public Task<bool[]> ReadCoilsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints, int interRequestDelay, CancellationToken cancellationToken)
        {
            return ReadBitsAsync(1, slaveAddress, startAddress, numberOfPoints, interRequestDelay, cancellationToken);
        }

        public Task<bool[]> ReadInputsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints, int interRequestDelay, CancellationToken cancellationToken)
        {
            return ReadBitsAsync(2, slaveAddress, startAddress, numberOfPoints, interRequestDelay, cancellationToken);
        }

        public Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints, int interRequestDelay, CancellationToken cancellationToken)
        {
            return ReadRegistersAsync(3, slaveAddress, startAddress, numberOfPoints, interRequestDelay, cancellationToken);
        }

        public Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints, int interRequestDelay, CancellationToken cancellationToken)
        {
            return ReadRegistersAsync(4, slaveAddress, startAddress, numberOfPoints, interRequestDelay, cancellationToken);
        }

        public async Task WriteSingleCoilAsync(byte slaveAddress, ushort coilAddress, bool value, int interRequestDelay, CancellationToken cancellationToken)
        {
            var request = new ModbusMessage(slaveAddress, 5, Words(coilAddress, value ? (ushort)0xFF00 : (ushort)0x0000));
            var response = await SendAsync(request, interRequestDelay, cancellationToken).ConfigureAwait(false);
            CheckEcho(request, response);
        }

        public async Task WriteSingleRegisterAsync(byte slaveAddress, ushort registerAddress, ushort value, int interRequestDelay, CancellationToken cancellationToken)
        {
            var request = new ModbusMessage(slaveAddress, 6, Words(registerAddress, value));
            var response = await SendAsync(request, interRequestDelay, cancellationToken).ConfigureAwait(false);
            CheckEcho(request, response);
        }

        public async Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data, int interRequestDelay, CancellationToken cancellationToken)
        {
            CheckCount(data?.Length ?? 0, MAX_WRITE_REGISTERS, nameof(data));
            var request = new ModbusMessage(slaveAddress, 16, WriteRegistersData(startAddress, data));
            var response = await SendAsync(request, interRequestDelay, cancellationToken).ConfigureAwait(false);
            CheckWriteMultipleResponse(response, startAddress, data.Length);
        }

        public async Task WriteMultipleCoilsAsync(byte slaveAddress, ushort startAddress, bool[] data, int interRequestDelay, CancellationToken cancellationToken)
        {
            CheckCount(data?.Length ?? 0, MAX_WRITE_BITS, nameof(data));
            var packed = PackBits(data);
            var body = new byte[5 + packed.Length];
            Buffer.BlockCopy(Words(startAddress, (ushort)data.Length), 0, body, 0, 4);
            body[4] = (byte)packed.Length;
            Buffer.BlockCopy(packed, 0, body, 5, packed.Length);

            var request = new ModbusMessage(slaveAddress, 15, body);
            var response = await SendAsync(request, interRequestDelay, cancellationToken).ConfigureAwait(false);
            CheckWriteMultipleResponse(response, startAddress, data.Length);
        }

        public async Task<ushort[]> ReadWriteMultipleRegistersAsync(byte slaveAddress, ushort startReadAddress, ushort numberOfPointsToRead,
            ushort startWriteAddress, ushort[] writeData, int interRequestDelay, CancellationToken cancellationToken)
        {
            CheckCount(numberOfPointsToRead, MAX_REGISTERS, nameof(numberOfPointsToRead));
            CheckCount(writeData?.Length ?? 0, 121, nameof(writeData));
            var write = WriteRegistersData(startWriteAddress, writeData);
            var body = new byte[4 + write.Length];
            Buffer.BlockCopy(Words(startReadAddress, numberOfPointsToRead), 0, body, 0, 4);
            Buffer.BlockCopy(write, 0, body, 4, write.Length);

            var request = new ModbusMessage(slaveAddress, 23, body);
            var response = await SendAsync(request, interRequestDelay, cancellationToken).ConfigureAwait(false);
            return RegistersOf(response, numberOfPointsToRead);
        }

        public async Task<TResponse> ExecuteCustomMessageAsync<TResponse>(IModbusMessage request, int interRequestDelay, CancellationToken cancellationToken)
            where TResponse : IModbusMessage, new()
        {
            await DelayAsync(interRequestDelay, cancellationToken).ConfigureAwait(false);
            return await Transport.UnicastMessageAsync<TResponse>(request, cancellationToken).ConfigureAwait(false);
        }

        public async Task MaskWriteHoldingRegisterAsync(byte slaveAddress, ushort startAddress, ushort andMask, ushort orMask, int interRequestDelay, CancellationToken cancellationToken)
        {
            var body = new byte[6];
            Buffer.BlockCopy(Words(startAddress, andMask), 0, body, 0, 4);
            body[4] = (byte)(orMask >> 8);
            body[5] = (byte)orMask;

            var request = new ModbusMessage(slaveAddress, 22, body);
            var response = await SendAsync(request, interRequestDelay, cancellationToken).ConfigureAwait(false);
            CheckEcho(request, response);
        }

        public void Dispose()
        {
            Transport.Dispose();
        }

        protected async Task<ModbusMessage> SendAsync(ModbusMessage request, int interRequestDelay, CancellationToken cancellationToken)
        {
            await DelayAsync(interRequestDelay, cancellationToken).ConfigureAwait(false);
            return await Transport.UnicastMessageAsync<ModbusMessage>(request, cancellationToken).ConfigureAwait(false);
        }

        protected static void CheckEcho(ModbusMessage request, ModbusMessage response)
        {
            if (response.Data.Length != request.Data.Length)
                throw new IOException($"Response of function {request.FunctionCode} has {response.Data.Length} data bytes, expected {request.Data.Length}.");

            for (var i = 0; i < request.Data.Length; i++)
            {
                if (request.Data[i] != response.Data[i])
                    throw new IOException($"Response of function {request.FunctionCode} does not echo the request.");
            }
        }

        protected static byte[] Words(ushort first, ushort second)
        {
            return new[] { (byte)(first >> 8), (byte)first, (byte)(second >> 8), (byte)second };
        }

        private static Task DelayAsync(int interRequestDelay, CancellationToken cancellationToken)
        {
            return interRequestDelay > 0 ? Task.Delay(interRequestDelay, cancellationToken) : Task.CompletedTask;
        }

        private async Task<bool[]> ReadBitsAsync(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints,
            int interRequestDelay, CancellationToken cancellationToken)
        {
            CheckCount(numberOfPoints, MAX_BITS, nameof(numberOfPoints));
            var request = new ModbusMessage(slaveAddress, functionCode, Words(startAddress, numberOfPoints));
            var response = await SendAsync(request, interRequestDelay, cancellationToken).ConfigureAwait(false);

            var byteCount = (numberOfPoints + 7) / 8;
            if (response.Data.Length < 1 || response.Data[0] != byteCount || response.Data.Length != byteCount + 1)
                throw new IOException($"Response of function {functionCode} holds a wrong byte count.");

            var values = new bool[numberOfPoints];
            for (var i = 0; i < numberOfPoints; i++)
                values[i] = (response.Data[1 + i / 8] & (1 << (i % 8))) != 0;

            return values;
        }

        private async Task<ushort[]> ReadRegistersAsync(byte functionCode, byte slaveAddress, ushort startAddress, ushort numberOfPoints,
            int interRequestDelay, CancellationToken cancellationToken)
        {
            CheckCount(numberOfPoints, MAX_REGISTERS, nameof(numberOfPoints));
            var request = new ModbusMessage(slaveAddress, functionCode, Words(startAddress, numberOfPoints));
            var response = await SendAsync(request, interRequestDelay, cancellationToken).ConfigureAwait(false);
            return RegistersOf(response, numberOfPoints);
        }

        private static ushort[] RegistersOf(ModbusMessage response, ushort numberOfPoints)
        {
            if (response.Data.Length < 1 || response.Data[0] != numberOfPoints * 2 || response.Data.Length != numberOfPoints * 2 + 1)
                throw new IOException($"Response of function {response.FunctionCode} holds a wrong byte count.");

            var values = new ushort[numberOfPoints];
            for (var i = 0; i < numberOfPoints; i++)
                values[i] = (ushort)((response.Data[1 + i * 2] << 8) | response.Data[2 + i * 2]);

            return values;
        }

        private static byte[] WriteRegistersData(ushort startAddress, ushort[] data)
        {
            var body = new byte[5 + data.Length * 2];
            Buffer.BlockCopy(Words(startAddress, (ushort)data.Length), 0, body, 0, 4);
            body[4] = (byte)(data.Length * 2);
            for (var i = 0; i < data.Length; i++)
            {
                body[5 + i * 2] = (byte)(data[i] >> 8);
                body[6 + i * 2] = (byte)data[i];
            }

            return body;
        }

        private static void CheckWriteMultipleResponse(ModbusMessage response, ushort startAddress, int count)
        {
            if (response.GetWord(0) != startAddress || response.GetWord(2) != count)
                throw new IOException($"Response of function {response.FunctionCode} names another range than the request.");
        }

        private static void CheckCount(int count, ushort max, string name)
        {
            if (count < 1 || count > max)
                throw new ArgumentException($"Argument {name} must be between 1 and {max} inclusive.", name);
        }

        internal static byte[] PackBits(bool[] bits)
        {
            var packed = new byte[(bits.Length + 7) / 8];
            for (var i = 0; i < bits.Length; i++)
            {
                if (bits[i])
                    packed[i / 8] |= (byte)(1 << (i % 8));
            }

            return packed;
        }
    }
}
