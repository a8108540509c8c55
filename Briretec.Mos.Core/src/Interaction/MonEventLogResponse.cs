/*
 * Response holding event log items; a null array is replaced with an empty one, so Events is never
 * null.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonEventLogResponse : MonActionResponse
	{
		public MonEventLogResponse([CanBeNull] EventLogItem[] events)
		{
			Events = events ?? new EventLogItem[0];
		}

		public EventLogItem[] Events { get; private set; }
	}
}
