/*
 * Lists the two link layer modes, UNBALANCED as 0 and BALANCED as 1.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.LinkLayer
{
	public enum LinkLayerMode {
		UNBALANCED,
		BALANCED
	}
}
