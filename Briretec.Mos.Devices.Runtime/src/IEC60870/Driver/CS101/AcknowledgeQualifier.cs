/*
 * Lists the file-transfer acknowledge qualifiers, with positive and negative variants for whole
 * files and for sections.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public enum AcknowledgeQualifier {
		NOT_USED,
		POS_ACK_FILE,
		NEG_ACK_FILE,
		POS_ACK_SECTION,
		NEG_ACK_SECTION
	}
}
