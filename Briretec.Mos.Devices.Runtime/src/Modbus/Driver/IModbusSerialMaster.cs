/*
 * Narrows the master to a serial transport: the new Transport hides the base property with
 * IModbusSerialTransport, and ReturnQueryDataAsync sends a ushort and returns a bool.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
	public interface IModbusSerialMaster : IModbusMaster, IDisposable
	{
		new IModbusSerialTransport Transport { get; }

		Task<bool> ReturnQueryDataAsync(byte slaveAddress, ushort data, int interRequestDelay, CancellationToken cancellationToken);
	}
}
