/*
 * Declares file name codes as a ushort-backed enum with explicit values 0 to 4.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public enum NameOfFile : ushort {
		DEFAULT = 0,
		TRANSPARENT_FILE = 1,
		DISTURBANCE_DATA = 2,
		SEQUENCES_OF_EVENTS = 3,
		SEQUENCES_OF_ANALOGUE_VALUES = 4
	}
}
