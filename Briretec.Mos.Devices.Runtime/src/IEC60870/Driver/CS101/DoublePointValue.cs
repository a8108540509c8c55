/*
 * Lists the double point states 0 to 3, which fit in two bits: 1 is OFF, 2 is ON, and 0 and 3 are
 * the intermediate and indeterminate states.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public enum DoublePointValue {
		INTERMEDIATE = 0,
		OFF = 1,
		ON = 2,
		INDETERMINATE = 3
	}
}
