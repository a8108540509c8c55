/*
 * Holds plain get/set options for importing time series, including two target paths and deadband
 * settings, and exposes a PropertyChanged event.
 */
using System.Runtime.CompilerServices;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.ObjectModel;
using System.ComponentModel;

namespace Briretec.Mos.Core.TimeSeries
{
	public class MonTimeSeriesImportSettings : INotifyPropertyChanged
	{
		private bool _useForSubgroups;
		private bool _overrideExistSeries;
		public bool UseForSubgroups
		{
			get { return _useForSubgroups; }
			set { _useForSubgroups = value; }
		}

		public bool OverrideExistSeries
		{
			get { return _overrideExistSeries; }
			set { _overrideExistSeries = value; }
		}

		public MonStrongPath Store { get; set; }

		public MonStrongPath DataSourceGroupPath { get; set; }

		private MonDeadbandMode _deadbandMode;
		public MonDeadbandMode DeadbandMode
		{
			get => _deadbandMode;
			set => _deadbandMode = value;
		}

		private double _deadband;
		public double Deadband
		{
			get => _deadband;
			set => _deadband = value;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills in the calling member's name when no argument is given, and the
		/// null-conditional invoke skips raising when no handler is attached.
		/// </summary>
		protected virtual void RaisePropertyChanged([CallerMemberName]string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
