/*
 * Declares a Modbus block contract whose single method, RefreshDataWhenServer, takes no arguments
 * and returns nothing.
 */
namespace Briretec.Mos.Devices.Runtime.Modbus.Blocks
{
	public interface IMonModbusBlock
	{
		 void RefreshDataWhenServer();
	}
}
