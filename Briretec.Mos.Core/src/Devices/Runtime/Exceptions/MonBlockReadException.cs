/*
 * An exception that, besides a message and an inner exception, carries a MonRuntimeValueStatus and
 * a UTC time, both set at construction and fixed afterwards.
 */
using Briretec.Mos.Core.DataSources;
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Exceptions
{
	public class MonBlockReadException : Exception
	{
		public MonBlockReadException(string message, Exception innerException, MonRuntimeValueStatus status, DateTime utcTime) : base(message, innerException)
		{
			Status = status;
			UtcTime = utcTime;
		}

		public MonRuntimeValueStatus Status { get; private set; }
		public DateTime UtcTime { get; private set; }
	}
}
