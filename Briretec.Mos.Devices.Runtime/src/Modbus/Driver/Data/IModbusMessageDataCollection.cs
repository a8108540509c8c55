/*
 * Exposes message data as network bytes together with a ByteCount typed as byte, so the count can
 * be at most 255.
 */
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.Data
{
	public interface IModbusMessageDataCollection
	{
		byte[] NetworkBytes { get; }
		byte ByteCount { get; }
	}
}
