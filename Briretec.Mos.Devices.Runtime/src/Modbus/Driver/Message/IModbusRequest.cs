/*
 * Adds ValidateResponse to a Modbus message, which checks a response message against this request.
 */
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.Message
{
	public interface IModbusRequest : IModbusMessage
	{
		void ValidateResponse(IModbusMessage response);
	}
}
