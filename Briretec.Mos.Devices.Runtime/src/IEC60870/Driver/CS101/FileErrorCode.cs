/*
 * Lists the outcome codes of a file operation, with SUCCESS as 0 followed by timeout, readiness,
 * unknown address, protocol and remote-abort cases.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public enum FileErrorCode {
		SUCCESS,
		TIMEOUT,
		FILE_NOT_READY,
		SECTION_NOT_READY,
		UNKNOWN_CA,
		UNKNOWN_IOA,
		UNKNOWN_SERVICE,
		PROTOCOL_ERROR,
		ABORTED_BY_REMOTE
	}
}
