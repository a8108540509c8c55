/*
 * Response pairing a task Guid with a status message; neither value is validated, so the message
 * may be null.
 */
using System;

namespace Briretec.Mos.Core.Interaction
{
	public class MonCheckTaskResultResponse : MonActionResponse
	{
		public MonCheckTaskResultResponse(string statusMessage, Guid taskUid)
		{
			StatusMessage = statusMessage;
			TaskUid = taskUid;
		}

		public string StatusMessage { get; }
		public Guid TaskUid { get; }
	}
}
