using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;

using Opc.Ua;
using Opc.Ua.Client;

using SysTask = System.Threading.Tasks.Task;

namespace Briretec.Mos.Devices.Runtime.Modbus
{
    /// <summary>
    /// Provides the low level functions and scan of the Modbus driver.
    /// </summary>
    public abstract class MonModbusDriverBundle : MonDriverBundle<MonModbusScanItem>, IMonModbusDriverBundle
    {
        /// <summary>
        /// The master must not be null; a server master gets a callback for incoming values instead
        /// of a retry count.
        /// </summary>
        protected MonModbusDriverBundle(Driver.IModbusMaster master,
            int requestTimeout, int retries)
        {
            Master = master ?? throw new ArgumentNullException(nameof(master));

            RequestTimeout = requestTimeout;

            Retries = retries;

            if (!IsServer)
            {
                // Only a client master sends requests, so the retry count is set on its transport.
                Master.Transport.Retries = retries;
            }
            else
            {
                //Is already checked in IsServer
                // ReSharper disable once PossibleNullReferenceException
                Server.EnqueuValue = (item, value) => AddUnsolicitedData(item, value);
            }
        }

        /// <summary>
        /// Provides the modbus master instance.
        /// </summary>
        public Driver.IModbusMaster Master { get; }

        /// <summary>
        /// Gets the default timeout in ms of the Modbus reading operation.
        /// </summary>
        public int RequestTimeout { get; }

        /// <summary>
        /// Gets the number of attempts to deliver messages over the Modbus network.
        /// </summary>
        public int Retries { get; }

        /// <summary>
        /// A master of type MonModbusServer means this bundle accepts requests instead of sending
        /// them.
        /// </summary>
        public bool IsServer => Master is Underlying.MonModbusServer;

        public Underlying.MonModbusServer Server => Master as Underlying.MonModbusServer;
    }
}
