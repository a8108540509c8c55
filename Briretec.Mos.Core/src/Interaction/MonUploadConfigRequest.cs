/*
 * Long-action request carrying a byte array; a null array throws ArgumentNullException.
 */
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonUploadConfigRequest : MonLongActionRequest
	{
		public MonUploadConfigRequest(byte[] data)
		{
			Data = data ?? throw new ArgumentNullException(nameof(data));
		}

		public byte[] Data { get; private set; }
	}
}
