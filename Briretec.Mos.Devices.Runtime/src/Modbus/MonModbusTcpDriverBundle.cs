/*
 * Holds the settings a Modbus TCP driver is built from. The master, request timeout and retries go
 * to the base bundle. Transport, host, port, connection timeout, socket-closing flag, operation
 * mode and transaction threshold are stored here.
 */
using System;

using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;


namespace Briretec.Mos.Devices.Runtime.Modbus
{
    public sealed class MonModbusTcpDriverBundle : MonModbusDriverBundle
    {
        /// <summary>
        /// Only master is marked NotNull; none of the other arguments is checked here.
        /// </summary>
        public MonModbusTcpDriverBundle([NotNull]IModbusMaster master, MonNetworkTransportType transport, string host, Int32 port, Boolean closeTcpSocket, Int32 requestTimeout, Int32 retries, Int32 connectionTimeout, MonModbusOperationMode operationMode, Int32 transactionThreshold) : base(master, requestTimeout, retries)
        {
            ConnectionTimeout = connectionTimeout;
            CloseTcpSocket = closeTcpSocket;
            Transport = transport;
            Host = host;
            Port = port;
            OperationMode= operationMode;
            TransactionThreshold = transactionThreshold;
        }

        public MonNetworkTransportType Transport { get; private set; }

        public String Host { get; private set; }

        public Int32 Port { get; private set; }

        public Int32 ConnectionTimeout { get; private set; }

        public Boolean CloseTcpSocket { get; private set; }

        public MonModbusOperationMode OperationMode { get; private set; }

        /// <summary>
        /// Unlike the other settings, this one has a public setter, so it can change after
        /// construction.
        /// </summary>
        public Int32 TransactionThreshold { get; set; }
    }
}
