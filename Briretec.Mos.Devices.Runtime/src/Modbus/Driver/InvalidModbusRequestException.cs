using System;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// A modbus exception will be thrown when a client receives a response from 
    /// a slave which indicates that the original request was invalid.
    /// </summary>
    public class InvalidModbusRequestException : Exception
    {
        /// <summary>
        /// Holds the exception code from the device reply, kept as the raw byte.
        /// </summary>
        private readonly byte _exceptionCode;

        /// <summary>
        /// Constructs an instance of the class using the
        /// provided values. 
        /// </summary>
        public InvalidModbusRequestException(byte exceptionCode)
            :this(GetMessage(exceptionCode), exceptionCode)
        {
        }

        /// <summary>
        /// Constructs an instance of the class using the
        /// provided values. 
        /// </summary>
        public InvalidModbusRequestException(string message, byte exceptionCode)
            :this(message, exceptionCode, null)
        {
        }

        /// <summary>
        /// Constructs an instance of the class using the
        /// provided values. 
        /// </summary>
        public InvalidModbusRequestException(byte exceptionCode, Exception innerException)
            :this(GetMessage(exceptionCode), exceptionCode, innerException)
        {
        }

        /// <summary>
        /// Constructs an instance of the class using the
        /// provided values. 
        /// </summary>
        public InvalidModbusRequestException(string message, byte exceptionCode, Exception innerException)
            :base(message, innerException)
        {
            _exceptionCode = exceptionCode;
        }

        /// <summary>
        /// The Modbus Exception Code for this exception.
        /// </summary>
        public byte ExceptionCode
        {
            get { return _exceptionCode; }
        }

        /// <summary>
        /// Builds the default message from the code alone, e.g. code 2 gives "Modbus exception code
        /// 2.".
        /// </summary>
        private static string GetMessage(byte exceptionCode)
        {
            return string.Format("Modbus exception code {0}.", exceptionCode);
        }
    }
}
