/*
 * Runtime design property that shows a time series' store address as text and writes it back.
 * ConvertTo turns the address prototype into its string. ConvertBack parses text with the series'
 * store provider. SetValueCore applies the parsed prototype to the series, or resets the address
 * when the value is null. The series is read from the runtime object's creator on each call.
 */
namespace Briretec.Mos.Core.TimeSeries.Runtime
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using Briretec.Mos.Core.DataSources;
	using Briretec.Mos.Core.DataModel;
	using Briretec.Mos.Core.ObjectModel;
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.Runtime;
	using Briretec.Mos.Core.Validation;
	using Briretec.Mos.Core.StoreAddresses;
	using Briretec.Mos.Core.Stores;

	public class MonRuntimeStoreAddressProperty : MonRuntimeDesignProperty
	{
		private readonly MonRuntimeTimeSeries _runtimeSeries;

		public MonRuntimeStoreAddressProperty(MonRuntimeTimeSeries runtimeSeries)
			: base(runtimeSeries)
		{
			_runtimeSeries = runtimeSeries;
		}

		public static readonly string Empty = string.Empty;

		protected override object ConvertTo(object sourceValue)
		{
			return ((IMonStoreAddressPrototype)sourceValue)?.ToString();
		}

		protected override object ConvertBack(object value)
		{
			var time = (MonTimeSeries) _runtimeSeries.GetCreator();
			// Null or empty text converts to null, which SetValueCore treats as a reset.
			if (string.IsNullOrEmpty(value?.ToString()))
				return null;
			var timeSeries = time.StoreProvider?.ParseAddress(time, value.ToString(), MonPrototypeSettings.Deep);
			// Thrown both when the series has no store provider and when the provider's parse
			// returns null.
			if (timeSeries == null)
				throw new InvalidOperationException(Resources.Error_MonRuntimeStoreAddressProperty_MonRuntimeStoreAddressProperty_Store_can_t_be_null);
			return timeSeries;
		}

		protected override MonRuntimeValueStatus SetValueCore(object value)
		{
			var timeSeries = (MonTimeSeries) _runtimeSeries.GetCreator();
			if (value == null)
				timeSeries.ResetStoreAddress();
			else
				timeSeries.SetStoreAddress((IMonStoreAddressPrototype) value);
			return MonValueStatus.Good;
		}

		#region properties
		public override string Name
		{
			get { return "StoreAddress"; }
		}

		public override bool IsReadOnly
		{
			get { return false; }
		}

		public override Type ObjectType
		{
			get { return typeof(string); }
		}

		public override bool CommitIsRequired
		{
			get { return true; }
		}
		#endregion properties
	}
}
