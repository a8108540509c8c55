/*
 * Names the two cases of a two-way union: A as 0 and B as 1.
 */
namespace Briretec.Mos.Devices.Runtime.Modbus.Driver.Utility
{
	public enum DiscriminatedUnionOption
	{
		A, B
	}
}
