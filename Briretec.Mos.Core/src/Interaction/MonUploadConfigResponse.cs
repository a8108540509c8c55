/*
 * Response carrying the last record id pair and a byte array, both stored without checks.
 */
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonUploadConfigResponse : MonActionResponse
	{
		public MonUploadConfigResponse((Guid, Guid) lastRecordId, byte[] data)
		{
			LastRecordId = lastRecordId;
			Data = data;
		}

		public (Guid, Guid) LastRecordId { get; }
		public byte[] Data { get; }
	}
}
