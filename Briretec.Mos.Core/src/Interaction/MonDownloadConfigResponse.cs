/*
 * Response carrying a byte array, stored as given, null included.
 */
namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonDownloadConfigResponse : MonActionResponse
	{
		public MonDownloadConfigResponse(byte[] data)
		{
			Data = data;
		}

		public byte[] Data { get; private set; }
	}
}
