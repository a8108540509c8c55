// Small working replacement for the NModbus library (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Modbus/Driver, Modbus/Underlying).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
    /// <summary>
    /// Sends one request and returns the matching response. A request that times out is sent again
    /// up to Retries times.
    /// </summary>
    public interface IModbusTransport : IDisposable
    {
        int Retries { get; set; }

        Task<T> UnicastMessageAsync<T>(IModbusMessage message, CancellationToken cancellationToken)
            where T : IModbusMessage, new();
    }
}
