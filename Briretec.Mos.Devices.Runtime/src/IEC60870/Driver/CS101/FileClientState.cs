/*
 * Lists the internal states of the file client. Its states cover waiting for a file or section,
 * receiving sections, sending sections, and waiting for section and file acknowledgements.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	internal enum FileClientState  {
		IDLE, WAITING_FOR_FILE_READY, WAITING_FOR_SECTION_READY, RECEIVING_SECTION,
		WAITING_FOR_REQUEST_FILE, SECTION_READY, SEND_SECTION, WAITING_FOR_SECTION_ACK, WAITING_FOR_FILE_ACK
	};
}
