/*
 * Describes a disposable slave network. ListenAsync runs with an optional CancellationToken, and
 * slaves are added, found and removed by their byte unit id.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
	public interface IModbusSlaveNetwork : IDisposable
	{
		Task ListenAsync(CancellationToken cancellationToken = default);

		void AddSlave(IModbusSlave slave);
		IModbusSlave GetSlave(byte unitId);
		void RemoveSlave(byte unitId);
	}
}
