/*
 * Long-action request for change log records, holding LastRecordId (a pair of Guids), a context
 * Guid, a mode and LightweightIds. All four values are stored unchecked, so LightweightIds may be
 * null.
 */
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonGetChangeLogActionRequest : MonLongActionRequest
	{
		public MonGetChangeLogActionRequest((Guid, Guid) lastRecordId, Guid contextUid, MonChangeLogRequestMode mode, Guid[] lightweightIds)
		{
			LastRecordId = lastRecordId;
			ContextUid = contextUid;
			Mode = mode;
			LightweightIds = lightweightIds;
		}

		public MonChangeLogRequestMode Mode { get; }
		public (Guid, Guid) LastRecordId { get; }
		public Guid ContextUid { get; }
		public Guid[] LightweightIds { get; }
	}
}
