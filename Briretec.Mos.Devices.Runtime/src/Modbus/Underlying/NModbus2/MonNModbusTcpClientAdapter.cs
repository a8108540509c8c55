/*
 * Lets the Modbus stream layer work over an IMonConnector by forwarding each stream operation to
 * it. Disposing the adapter disconnects the connector.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.IO;
using Briretec.Mos.Devices.Runtime.Socket;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying.NModbus2
{
	public class MonNModbusTcpClientAdapter : IStreamResource
	{
		protected readonly IMonConnector Connector;

		public MonNModbusTcpClientAdapter([NotNull] IMonConnector connector)
		{
			// A null connector fails here rather than on first use.
			Connector = connector ?? throw new System.ArgumentNullException(nameof(connector));
		}

		public void Dispose()
		{
			Connector.Disconnect();
		}

		public void DiscardInBuffer()
		{
			Connector.SilentFlushRecvBuffer();
		}

		public async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
			await Connector.ReceiveAsync(false, buffer, offset, count, cancellationToken).ConfigureAwait(false);
			// Returns the requested count, not a figure reported by the connector.
			return count;
		}

		public async Task<bool> ReadAsync(List<byte> buffer, CancellationToken cancellationToken)
		{
			// Receives one frame, delimited by the ASCII adapter's start and end bytes, into the
			// list. It passes 1024 to the connector and returns the connector's result.
			return await Connector.ReceiveAsync(
			  false,
			  MonModbusAsciiAdapter.StartBytes,
			  MonModbusAsciiAdapter.EndBytes,
			  buffer,
			  1024,
			  cancellationToken).ConfigureAwait(false);
		}

		public virtual async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
			await Connector.SendAsync(buffer, count, cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Both timeouts are read from the connector on each access.
		/// </summary>
		public int ReadTimeout => Connector.ReadTimeout;

		public int WriteTimeout => Connector.WriteTimeout;
	}
}
