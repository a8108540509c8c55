/*
 * Extends the transport with serial-only members for clearing the input buffer, switching frame
 * checking on or off, comparing checksums against a frame, and consuming a response asynchronously
 * without returning it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
	public interface IModbusSerialTransport : IModbusTransport, IDisposable
	{
		void DiscardInBuffer();

		bool CheckFrame { get; set; }

		bool ChecksumsMatch(IModbusMessage message, byte[] messageFrame);

		Task IgnoreResponse(CancellationToken cancellationToken);
	}
}
