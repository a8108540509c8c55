/*
 * Describes a factory for private information objects: Decode reads one object from msg starting
 * at startIndex, and GetEncodedSize reports its encoded size.
 */
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
	public interface IPrivateIOFactory
	{
		InformationObject Decode(ApplicationLayerParameters parameters, byte[] msg, int startIndex, bool isSequence);

		int GetEncodedSize();
	}
}
