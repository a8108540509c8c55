// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.Message;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// Thrown when a slave answers a request with a Modbus exception response.
    /// </summary>
    public class SlaveException : Exception
    {
        private readonly SlaveExceptionResponse _response;

        public SlaveException(string message)
            : base(message)
        {
        }

        public SlaveException(SlaveExceptionResponse response)
            : base(response.ToString())
        {
            _response = response;
        }

        /// <summary>
        /// The exception code of the slave's answer, 0 when the exception was built from a text.
        /// </summary>
        public byte SlaveExceptionCode => _response?.SlaveExceptionCode ?? 0;

        public string SlaveExceptionMessage => _response != null ? _response.ToString() : Message;
    }
}
