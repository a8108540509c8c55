/*
 * Response holding change log transaction descriptors and the last record id pair; a null log
 * throws ArgumentNullException, while an empty array is accepted.
 */
using Briretec.Mos.Core.Transactions;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonGetChangeLogActionResponse : MonActionResponse
	{
		public MonGetChangeLogActionResponse((Guid, Guid) lastRecordId, MonTransactionDescriptor[] changeLog)
		{
			if (changeLog == null)
				throw new ArgumentNullException(nameof(changeLog));

			LastRecordId = lastRecordId;
			ChangeLog = changeLog;
		}

		public (Guid, Guid) LastRecordId { get; }
		public MonTransactionDescriptor[] ChangeLog { get; private set; }
	}
}
