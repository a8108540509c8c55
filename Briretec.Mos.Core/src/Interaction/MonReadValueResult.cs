/*
 * One read value with its source and actual forms, its status, a UTC time and the actual data
 * type.
 */
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using System;

namespace Briretec.Mos.Core.Interaction
{
	public sealed class MonReadValueResult
	{
		/// <summary>
		/// Json.NET uses this full constructor when deserializing.
		/// </summary>
		[JsonConstructor]
		public MonReadValueResult(object sourceValue, object actualValue, MonRuntimeValueStatus status, DateTime utcTime, MonDataType actualType)
		{
			SourceValue = sourceValue;
			ActualValue = actualValue;
			Status = status;
			UtcTime = utcTime;
			ActualType = actualType;
		}

		/// <summary>
		/// Status-only result: both values stay null, ActualType keeps its default and UtcTime is
		/// set to MonDateTimeUtils.MinUtc.
		/// </summary>
		public MonReadValueResult(MonRuntimeValueStatus status)
		{
			Status = status;
			UtcTime = MonDateTimeUtils.MinUtc;
		}

		public object SourceValue { get; }
		public object ActualValue { get; }
		public MonRuntimeValueStatus Status { get; }
		public DateTime UtcTime { get; }
		public MonDataType ActualType { get; }
	}
}
