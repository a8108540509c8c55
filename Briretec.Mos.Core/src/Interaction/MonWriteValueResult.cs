/*
 * Result of one write: its runtime value status and a UTC time, both stored unchecked.
 */
using Briretec.Mos.Core.DataSources;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonWriteValueResult
	{
		public MonWriteValueResult(MonRuntimeValueStatus status, DateTime utcTime)
		{
			Status = status;
			UtcTime = utcTime;
		}

		public MonRuntimeValueStatus Status { get; private set; }
		public DateTime UtcTime { get; private set; }
	}
}
