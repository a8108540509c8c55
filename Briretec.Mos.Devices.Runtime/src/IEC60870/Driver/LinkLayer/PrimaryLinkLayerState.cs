/*
 * Lists the internal states of the primary link layer. They run from IDLE through link status and
 * reset requests to available, then the send/confirm and request/respond services, plus a busy
 * secondary.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.LinkLayer
{
	internal enum PrimaryLinkLayerState {
		IDLE,
		EXECUTE_REQUEST_STATUS_OF_LINK,
		EXECUTE_RESET_REMOTE_LINK,
		LINK_LAYERS_AVAILABLE,
		EXECUTE_SERVICE_SEND_CONFIRM,
		EXECUTE_SERVICE_REQUEST_RESPOND,
		SECONDARY_LINK_LAYER_BUSY
	}
}
