// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using System.Collections.Generic;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.IO;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// Creates masters and transports over a stream resource, and holds the slave-side function
    /// services by function code.
    /// </summary>
    public class ModbusFactory
    {
        private static readonly byte[] SupportedFunctionCodes = { 1, 2, 3, 4, 5, 6, 15, 16, 23 };

        private readonly Dictionary<byte, IModbusFunctionService> _functionServices = new Dictionary<byte, IModbusFunctionService>();

        public ModbusFactory()
        {
            foreach (var code in SupportedFunctionCodes)
                _functionServices[code] = new ModbusFunctionService(code);
        }

        /// <summary>
        /// A master with Modbus TCP framing (MBAP header), for a TCP or UDP stream resource.
        /// </summary>
        public IModbusMaster CreateMaster(IStreamResource streamResource)
        {
            return new ModbusMaster(new ModbusIpTransport(streamResource));
        }

        public IModbusSerialMaster CreateMaster(IModbusSerialTransport transport)
        {
            return new ModbusSerialMaster(transport);
        }

        /// <summary>
        /// A master with RTU framing (CRC, no MBAP header) over a TCP stream resource.
        /// </summary>
        public IModbusSerialMaster CreateRtuOverTcp(IStreamResource streamResource)
        {
            return new ModbusSerialMaster(new ModbusRtuTransport(streamResource));
        }

        public IModbusSerialTransport CreateRtuTransport(IStreamResource impl)
        {
            return new ModbusRtuTransport(impl);
        }

        public IModbusSerialTransport CreateAsciiTransport(IStreamResource impl)
        {
            return new ModbusAsciiTransport(impl);
        }

        /// <summary>
        /// The service of a function code, or null when the code is not served.
        /// </summary>
        public IModbusFunctionService GetFunctionService(byte functionCode)
        {
            return _functionServices.TryGetValue(functionCode, out var service) ? service : null;
        }

        public IModbusFunctionService GetFunctionServiceOrThrow(byte functionCode)
        {
            return GetFunctionService(functionCode)
                   ?? throw new KeyNotFoundException($"Function code {functionCode} is not supported.");
        }
    }
}
