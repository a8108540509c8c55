/*
 * Response with a data byte array, the last record id pair and a server Guid, all stored without
 * checks.
 */
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonGetDataResponse : MonActionResponse
	{
		public MonGetDataResponse(byte[] data, (Guid, Guid) lastRecordId, Guid serverUid)
		{
			Data = data;
			LastRecordId = lastRecordId;
			ServerUid = serverUid;
		}

		public byte[] Data { get; }
		public (Guid, Guid) LastRecordId { get; }
		public Guid ServerUid { get; }
	}
}
