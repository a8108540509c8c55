/*
 * Gives the Modbus driver a logging contract with two members: Log writes a message at a
 * LoggingLevel, and ShouldLog answers whether a level is enabled.
 */
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
	public interface IModbusLogger
	{
		void Log(LoggingLevel level, string message);

		bool ShouldLog(LoggingLevel level);
	}
}
