/*
 * Runtime design property that edits which store provider a time series uses. The provider is
 * shown as its ID text and stored as a weak path. ConvertBack builds the path. SetValueCore
 * resolves it in the series' context and assigns the provider. ConvertTo shows the ID of the last
 * path point.
 */
namespace Briretec.Mos.Core.TimeSeries.Runtime
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;

	using Briretec.Mos.Core.DataSources;
	using Briretec.Mos.Core.DataModel;
	using Briretec.Mos.Core.ObjectModel;
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.Runtime;
	using Briretec.Mos.Core.Validation;
	using Briretec.Mos.Core.StoreAddresses;
	using Briretec.Mos.Core.Stores;

	public sealed class MonRuntimeStoreProviderProperty : MonRuntimeDesignProperty
	{
		private readonly MonRuntimeTimeSeries _runtimeSeries;

		public MonRuntimeStoreProviderProperty(MonRuntimeTimeSeries runtimeSeries)
			: base(runtimeSeries)
		{
			_runtimeSeries = runtimeSeries;
		}

		protected override MonRuntimeValueStatus SetValueCore(object value)
		{
			var time = (MonTimeSeries) _runtimeSeries.GetCreator();
			if (value == null)
			{
				time.StoreProvider = null;
			}
			else
			{
				var storeProvider = MonPathUtils.FindSimilarObject<IMonStoreProvider>((MonWeakPath) value, time.Context);
				// A path that resolves to no provider throws ArgumentException before the
				// assignment, so the series keeps its previous provider.
				time.StoreProvider = storeProvider ?? throw new ArgumentException(Resources.Error_TargetObjectNotFound);
			}
			return MonValueStatus.Good;
		}

		protected override object ConvertTo(object sourceValue)
		{
			if (sourceValue == null)
				return null;
			var path = (MonWeakPath) sourceValue;
			// Prefixing string.Empty turns a null result from the null-conditional into an empty
			// string.
			return string.Empty + path.Points.Last()?.Id.ToString();
		}

		protected override object ConvertBack(object actualValue)
		{
			var str = actualValue?.ToString();
			if (string.IsNullOrWhiteSpace(str))
				return null;
			// Example: " A.B..C " is trimmed and split on dots, with empty parts dropped, into
			// points A, B and C, each typed as a store provider.
			var storePoints = str.Trim()
				.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries)
				.Where(x => !string.IsNullOrWhiteSpace(x))
				.Select(x => new MonWeakPathPoint(new MonTextId(x), MonObjectType.StoreProvider));
			// The path always starts at the time series manager, so "A.B" becomes manager, A, B.
			var points = new List<MonWeakPathPoint>
			{
				new MonWeakPathPoint(MonTimeSeriesManager.TimeSeriesManagerId, MonObjectType.TimeSeriesManager)
			};
			points.AddRange(storePoints);
			return new MonWeakPath(points);
		}
		#region properties
		public override string Name
		{
			get { return "StoreProvider"; }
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
