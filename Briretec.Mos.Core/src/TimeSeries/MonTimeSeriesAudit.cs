/*
 * Holds the configurable settings of a time series: data source, store provider, deadband,
 * sampling, last-sample repetition and comment. It keeps their backing fields, their defaults and
 * limits, their short JSON names and display names, and their permission-guarded properties.
 * MonAspectSettings links each field to its property by name. Most properties only read and write
 * the field. The StoreProvider setter is the exception: it keeps the current store address
 * compatible with a newly chosen provider. To do so it reparses the address, falls back to the
 * provider's default address, or resets it.
 */
using System.ComponentModel;
using System.Security;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.TimeSeries.Validation;
using Briretec.Mos.Core.Validation;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.TimeSeries
{
    public partial class MonTimeSeries
    {
        [MonAspectSettings(RelatedProperties = new[] { nameof(DataSource) })]
        private IMonTimeSeriesDataSource _dataSource;

        [MonAspectSettings(RelatedProperties = new[] { nameof(StoreProvider) })]
        private IMonStoreProvider _storeProvider;

        /// <summary>
        /// No initializer, so this starts at the enum's default value rather than being set from
        /// DEFAULT_DEADBAND_MODE.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(DeadbandMode) })]
        private MonDeadbandMode _deadbandMode;

        public const double DEFAULT_DEADBAND = 0.0;

        [MonAspectSettings(RelatedProperties = new[] { nameof(Deadband) })]
        private double _deadband;

        [CanBeNull]
        private MonFieldContainerCollection<MonSingleId, IMonStoreAddress, MonTimeSeries> _storeAddressContainer;

        [CanBeNull]
        private MonValueConverterContainer _converterContainer;

        public const MonTimeSeriesSamplingMode
            DEFAULT_SAMPLING_MODE = MonTimeSeriesSamplingMode.None;

        /// <summary>
        /// Like the deadband mode, it starts at the enum's default value; DEFAULT_SAMPLING_MODE is
        /// not assigned here.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(SamplingMode) })]
        private MonTimeSeriesSamplingMode _samplingMode;

        public const MonDeadbandMode
            DEFAULT_DEADBAND_MODE = MonDeadbandMode.None;

        public const double DEFAULT_SAMPLING_DELTA_FACTOR = 3.0;

        [MonAspectSettings(RelatedProperties = new[] { nameof(SamplingDeltaFactor) })]
        private double _samplingDeltaFactor = DEFAULT_SAMPLING_DELTA_FACTOR;

        public const bool DEFAULT_REPEAT_LAST_SAMPLE = false;

        [MonAspectSettings(RelatedProperties = new[] { nameof(RepeatLastSample) })]
        private bool _repeatLastSample;

        public const double DEFAULT_REPEAT_LAST_SAMPLE_FACTOR = 200.0;

        [MonAspectSettings(RelatedProperties = new[] { nameof(RepeatLastSampleFactor) })]
        private double _repeatLastSampleFactor = DEFAULT_REPEAT_LAST_SAMPLE_FACTOR;

        [MonAspectSettings(RelatedProperties = new[] { nameof(Comment) })]
        private string _comment;

        /// <summary>
        /// Short names for serialized members. In this code only the store address, store provider
        /// and data source names appear in JsonProperty attributes; the converter uses the literal
        /// "VC".
        /// </summary>
        public const string STORE_ADDRESS_MIN_NAME = "sa";
        public const string STORE_PROVIDER_MIN_NAME = "sp";
        public const string DATA_SOURCE_MIN_NAME = "ds";
        public const string DEADBAND_MODE_MIN_NAME = "dm";
        public const string DEADBAND_PROPERTY_DISPLAY_NAME = "Deadband";
        /// <summary>
        /// Lower bound for the Deadband validation attribute. That attribute does not set Strict,
        /// unlike the sampling and repeat factors below.
        /// </summary>
        public const double DEADBAND_PROPERTY_MIN_VALUE = 0.0;
        public const string DEADBAND_VALUE_MIN_NAME = "dv";
        public const string SAMPLING_MODE_DISPLAY_NAME = "Sampling Mode";
        public const string SAMPLING_MODE_MIN_NAME = "sm";
        public const string SAMPLING_DELTA_FACTOR_DISPLAY_NAME = "Sampling Delta Factor";
        public const string SAMPLING_DELTA_FACTOR_MIN_NAME = "sdf";
        /// <summary>
        /// Bounds for SamplingDeltaFactor's validation attributes: the lower one is applied with
        /// Strict set, the upper one without it.
        /// </summary>
        public const double MIN_SAMPLING_DELTA_FACTOR = 1.0;
        public const double MAX_SAMPLING_DELTA_FACTOR = 100000.0;
        public const string REPEAT_LAST_SAMPLE_DISPLAY_NAME = "Repeat Last Sample";
        public const string REPEAT_LAST_SAMPLE_MIN_NAME = "rls";
        public const string REPEAT_LAST_SAMPLE_FACTOR_DISPLAY_NAME = "Repeat Last Sample Factor";
        public const string REPEAT_LAST_SAMPLE_FACTOR_MIN_NAME = "rlsf";
        /// <summary>
        /// Bounds for RepeatLastSampleFactor, applied the same way as the sampling delta bounds.
        /// </summary>
        public const double MIN_REPEAT_LAST_SAMPLE_FACTOR = 1.0;
        public const double MAX_REPEAT_LAST_SAMPLE_FACTOR = 100000.0;
        public const string COMMENT_DISPLAY_NAME = "Comment";
        public const string COMMENT_MIN_NAME = "co";

        /// <summary>
        /// Only adds attributes to the base ID: an update permission, a series-specific id
        /// validation, a display name and a category.
        /// </summary>
        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Name")]
        [MonTimeSeriesIdValidation]
        [Category("General")]
        public override MonTextId ID
        {
            get => base.ID;
            set => base.ID = value;
        }

        [MonObjectReference]
        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Data Store")]
        [JsonProperty(STORE_PROVIDER_MIN_NAME)]
        [Category("General")]
        public IMonStoreProvider StoreProvider
        {
            get => _storeProvider;
            // Replaces the provider, then brings the store address in line with it. Three outcomes
            // are possible: the address is kept, reparsed for the new provider, or replaced by a
            // default or a reset.
            set
            {
                // The field is written first so that the StoreProvider reads below return the new
                // provider.
                _storeProvider = value;

                // The default address is fetched before the current address is touched; it is null
                // whenever the provider is cleared.
                var defaultStoreAddress = _storeProvider?.GetDefaultStoreAddress(this, MonPrototypeSettings.Deep);
                // If the new provider cannot take the current address type, its display text is
                // parsed into a new address. For example, after switching to a provider with its
                // own address class, the old address's text is reparsed into that class.
                if (StoreProvider != null && StoreAddress != null)
                {
                    if (StoreProvider.IsSupportedAddressTypes(StoreAddress.GetType()) == false)
                    {
                        try
                        {
                            var storeAddress = StoreProvider.ParseAddress(this, StoreAddress.DisplayText, MonPrototypeSettings.Deep);
                            SetStoreAddress(storeAddress);
                        }
                        catch
                        {
                            if (defaultStoreAddress != null)
                            {
                                SetStoreAddress(defaultStoreAddress);
                            }
                            else
                            {
                                ResetStoreAddress();
                            }
                        }
                    }
                    else
                    {
                        // A supported address is kept as it is; only the history access rights are
                        // recomputed for the new provider.
                        RefreshHistoryAccessRights();
                    }
                }
                else if (defaultStoreAddress != null)
                {
                    SetStoreAddress(defaultStoreAddress);
                }
            }
        }

        [MonObjectReference]
        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Data Source")]
        [JsonProperty(DATA_SOURCE_MIN_NAME)]
        [Category("General")]
        public IMonTimeSeriesDataSource DataSource
        {
            get => _dataSource;
            // No check or side effect: any data source, including null, is stored as given.
            set => _dataSource = value;
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName("Deadband Mode")]
        [Category("Deadband")]
        public MonDeadbandMode DeadbandMode
        {
            get => _deadbandMode;
            // Stored without validation here. The deadband value is checked separately through its
            // own attribute.
            set => _deadbandMode = value;
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName(DEADBAND_PROPERTY_DISPLAY_NAME)]
        [MonDoubleGreaterThanValidation(FieldName = DEADBAND_PROPERTY_DISPLAY_NAME, Second = DEADBAND_PROPERTY_MIN_VALUE)]
        [Category("Deadband")]
        public double Deadband
        {
            get => _deadband;
            set => _deadband = value;
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess]
        [DisplayName(SAMPLING_MODE_DISPLAY_NAME)]
        [Category("Sampling")]
        public MonTimeSeriesSamplingMode SamplingMode
        {
            get => _samplingMode;
            set => _samplingMode = value;
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(SAMPLING_DELTA_FACTOR_DISPLAY_NAME)]
        [MonDoubleGreaterThanValidation(FieldName = SAMPLING_DELTA_FACTOR_DISPLAY_NAME, Second = MIN_SAMPLING_DELTA_FACTOR, Strict = true)]
        [MonDoubleLessThanValidation(FieldName = SAMPLING_DELTA_FACTOR_DISPLAY_NAME, Second = MAX_SAMPLING_DELTA_FACTOR)]
        [Category("Sampling")]
        public double SamplingDeltaFactor
        {
            get => _samplingDeltaFactor;
            set => _samplingDeltaFactor = value;
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(REPEAT_LAST_SAMPLE_DISPLAY_NAME)]
        [Category("Sampling")]
        public bool RepeatLastSample
        {
            get => _repeatLastSample;
            set => _repeatLastSample = value;
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(REPEAT_LAST_SAMPLE_FACTOR_DISPLAY_NAME)]
        [MonDoubleGreaterThanValidation(FieldName = REPEAT_LAST_SAMPLE_FACTOR_DISPLAY_NAME, Second = MIN_REPEAT_LAST_SAMPLE_FACTOR, Strict = true)]
        [MonDoubleLessThanValidation(FieldName = REPEAT_LAST_SAMPLE_FACTOR_DISPLAY_NAME, Second = MAX_REPEAT_LAST_SAMPLE_FACTOR)]
        [Category("Sampling")]
        public double RepeatLastSampleFactor
        {
            get => _repeatLastSampleFactor;
            set => _repeatLastSampleFactor = value;
        }

        [MonPermission(MonTimeSeriesPermissions.UpdateTimeSeries)]
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(COMMENT_DISPLAY_NAME)]
        [Category("General")]
        public string Comment
        {
            get => _comment;
            set => _comment = value;
        }
    }
}
