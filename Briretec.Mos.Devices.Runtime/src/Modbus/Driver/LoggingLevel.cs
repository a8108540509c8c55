/*
 * Lists log levels in ascending order, from Trace as 0 to Critical as 5.
 */
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver
{
	public enum LoggingLevel
	{
		Trace,
		Debug,
		Information,
		Warning,
		Error,
		Critical
	}
}
