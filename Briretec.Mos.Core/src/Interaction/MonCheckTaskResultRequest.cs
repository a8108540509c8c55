/*
 * Request holding just a task Guid, stored without validation.
 */
using System;

namespace Briretec.Mos.Core.Interaction
{
	public class MonCheckTaskResultRequest : MonActionRequest
	{
		public MonCheckTaskResultRequest(Guid taskUid)
		{
			TaskUid = taskUid;
		}

		public Guid TaskUid { get; }
	}
}
