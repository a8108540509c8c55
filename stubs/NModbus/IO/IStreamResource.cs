// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.IO
{
    /// <summary>
    /// The byte channel a transport talks over (a socket or a serial port behind an adapter).
    /// </summary>
    public interface IStreamResource : IDisposable
    {
        int ReadTimeout { get; }

        int WriteTimeout { get; }

        void DiscardInBuffer();

        /// <summary>
        /// Reads count bytes into buffer at offset and returns how many were read.
        /// </summary>
        Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        /// <summary>
        /// Reads one ASCII frame (from ':' to CR LF, both included) into buffer.
        /// </summary>
        Task<bool> ReadAsync(List<byte> buffer, CancellationToken cancellationToken);

        Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);
    }
}
