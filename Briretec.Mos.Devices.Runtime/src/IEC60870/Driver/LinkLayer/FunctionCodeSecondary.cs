namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.LinkLayer
{
	/* ASDU with FC = 0 or FC = 1 has no payload and is a short frame with a total length of six bytes */
	internal enum FunctionCodeSecondary {
		/// <summary>
		/// Codes are explicit and non-contiguous; casting an unlisted number yields an unnamed
		/// value, not an exception.
		/// </summary>
		ACK = 0,
		NACK = 1,
		RESP_USER_DATA = 8,
		RESP_NACK_NO_DATA = 9,
		STATUS_OF_LINK_OR_ACCESS_DEMAND = 11,
		LINK_SERVICE_NOT_FUNCTIONING = 14,
		LINK_SERVICE_NOT_IMPLEMENTED = 15
	}
}
