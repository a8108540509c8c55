/*
 * Lists the link layer states: IDLE, ERROR, BUSY and AVAILABLE.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.LinkLayer
{
	public enum LinkLayerState {
		IDLE,
		ERROR,
		BUSY,
		AVAILABLE
	}
}
