/*
 * Lists file error causes with explicit values 0 to 5, from DEFAULT through memory, checksum,
 * service, file-name and section-name mismatches.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public enum FileError {
		DEFAULT = 0,
		REQ_MEMORY_NOT_AVAILABLE = 1,
		CHECKSUM_FAILED = 2,
		UNEXPECTED_COMM_SERVICE = 3,
		UNEXPECTED_NAME_OF_FILE = 4,
		UNEXPECTED_NAME_OF_SECTION = 5
	}
}
