/*
 * Describes a slave with a byte UnitId and a data store, whose ApplyRequest maps each request
 * message to a response message.
 */
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
	public interface IModbusSlave
	{
		byte UnitId { get; }

		ISlaveDataStore DataStore { get; }

		IModbusMessage ApplyRequest(IModbusMessage request);
	}
}
