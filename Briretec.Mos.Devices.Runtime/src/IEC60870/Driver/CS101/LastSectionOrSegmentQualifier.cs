/*
 * Lists byte-backed qualifiers 0 to 4 that mark the last section or segment, each with or without
 * deactivation, for files or for sections.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public enum LastSectionOrSegmentQualifier : byte  {
		NOT_USED,
		FILE_TRANSFER_WITHOUT_DEACT,
		FILE_TRANSFER_WITH_DEACT,
		SECTION_TRANSFER_WITHOUT_DEACT,
		SECTION_TRANSFER_WITH_DEACT
	}
}
