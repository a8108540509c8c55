/*
 * Lists step command values, where only 1 (LOWER) and 2 (HIGHER) are valid and 0 and 3 are named
 * invalid.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public enum StepCommandValue {
		INVALID_0 = 0,
		LOWER = 1,
		HIGHER = 2,
		INVALID_3 = 3
	}
}
