namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	/// <summary>
	/// Implicit values in declared order run 0 to 9; inserting a member shifts every one after it.
	/// </summary>
	internal enum FileServerState {
		UNSELECTED_IDLE, // not selected and no file service active
		WAITING_FOR_FILE_CALL, // waiting for next call
		WAITING_FOR_SECTION_CALL, // waiting for next section call
		TRANSMIT_SECTION, // waiting for section/segment transfer to be initiated
		WAITING_FOR_SECTION_ACK, // waiting for acknowledgement of section/segment    
		WAITING_FOR_FILE_ACK, // waiting for acknowledgement of file
		SEND_ABORT, // send abort message with next response
		TRANSFER_COMPLETED,
		/// <summary>
		/// Declared on one line but still separate values: WAITING_FOR_SECTION_READY is 8 and
		/// RECEIVE_SECTION is 9.
		/// </summary>
		WAITING_FOR_SECTION_READY, RECEIVE_SECTION
	}
}
