/*
 * Holds the time series choices for a group action: data store, deadband, deadband mode, sampling
 * mode, sampling delta factor and the repeat-last-sample pair. Each choice has a Modify flag that
 * MonTimeSeriesGroupAction checks before writing the value to a series, and every setter raises a
 * property change notification. StoreProviderPath is only a path;
 * MonTimeSeriesPreparedGroupActionSettings turns it into a store provider before items are
 * modified. The Category and DisplayName attributes group and label the properties for a property
 * editor, and CanPerform reports whether any change is selected.
 */
using System.ComponentModel;

using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.GroupActions {
    [MonObjectMetadata(
        typeof(MonObjectMetadata),
        "TimeSeriesGroupActionSettingsProperties",
        "TimeSeriesGroupActionSettingsPropertiesOrder"
    )]
    public class MonTimeSeriesGroupActionSettings : MonHistoryObjectGroupActionSettings {
        private bool _modifyStoreProvider;
        private bool _modifyDeadband;
        private bool _modifyDeadbandMode;
        private bool _modifySamplingMode;
        private bool _modifySamplingDeltaFactor;
        private bool _modifyRepeatLastSample;
        private bool _modifyRepeatLastSampleFactor;
        /// <summary>
        /// Used only together with ModifyStoreProvider: the action then resets each series' store
        /// address after assigning the provider.
        /// </summary>
        private bool _leaveAddressEmpty;
        private bool _repeatLastSample;
        private MonStrongPath _storeProviderPath;
        private MonDeadbandMode _deadbandMode;
        private double _deadband;
        private MonTimeSeriesSamplingMode _samplingMode;
        /// <summary>
        /// Both factors start from the time series defaults, so setting a Modify flag without
        /// editing the value applies that default.
        /// </summary>
        private double _samplingDeltaFactor = MonTimeSeries.DEFAULT_SAMPLING_DELTA_FACTOR;
        private double _repeatLastSampleFactor = MonTimeSeries.DEFAULT_REPEAT_LAST_SAMPLE_FACTOR;

        /// <inheritdoc />
        [Category("Advanced")]
        public override bool ModifyDataType {
            get => base.ModifyDataType;
            set => base.ModifyDataType = value;
        }

        /// <inheritdoc />
        [Category("Advanced")]
        public override Core.DataTypes.MonDataType DataType {
            get => base.DataType;
            set => base.DataType = value;
        }

        /// <inheritdoc />
        [Category("Advanced")]
        public override bool ModifyIsStrict {
            get => base.ModifyIsStrict;
            set => base.ModifyIsStrict = value;
        }

        /// <inheritdoc />
        [Category("Advanced")]
        public override bool IsStrict {
            get => base.IsStrict;
            set => base.IsStrict = value;
        }

        /// <summary>
        /// When set, a provider is assigned to every series even if StoreProviderPath is null; in
        /// that case the prepared StoreProvider stays null.
        /// </summary>
        [Category("General")]
        [DisplayName("Modify \"Data Store\"")]
        public bool ModifyStoreProvider {
            get => _modifyStoreProvider;
            set {
                _modifyStoreProvider = value;
                RaisePropertyChanged(nameof(ModifyStoreProvider));
            }
        }

        [Category("Deadband")]
        [DisplayName("Modify \"Deadband\"")]
        public bool ModifyDeadband {
            get => _modifyDeadband;
            set {
                _modifyDeadband = value;
                RaisePropertyChanged(nameof(ModifyDeadband));
            }
        }

        /// <summary>
        /// Resolved by MonTimeSeriesPreparedGroupActionSettings.Prepare through
        /// MonPathUtils.FindIdenticalObject; nothing is looked up when the path is set.
        /// </summary>
        [Category("General")]
        public MonStrongPath StoreProviderPath {
            get => _storeProviderPath;
            set {
                _storeProviderPath = value;
                RaisePropertyChanged(nameof(StoreProviderPath));
            }
        }

        [Category("Deadband")]
        [DisplayName("Deadband Mode")]
        public MonDeadbandMode DeadbandMode {
            get => _deadbandMode;
            set {
                _deadbandMode = value;
                RaisePropertyChanged(nameof(DeadbandMode));
            }
        }

        /// <summary>
        /// Applied only when ModifyDeadband is set; DeadbandMode has its own flag, so the two can
        /// be changed independently.
        /// </summary>
        [Category("Deadband")]
        [DisplayName("Deadband")]
        public double Deadband {
            get => _deadband;
            set {
                _deadband = value;
                RaisePropertyChanged(nameof(Deadband));
            }
        }

        [Category("Deadband")]
        [DisplayName("Modify \"Deadband Mode\"")]
        public bool ModifyDeadbandMode {
            get => _modifyDeadbandMode;
            set {
                _modifyDeadbandMode = value;
                RaisePropertyChanged(nameof(ModifyDeadbandMode));
            }
        }

        [Category("Sampling")]
        [DisplayName("Sampling Mode")]
        public MonTimeSeriesSamplingMode SamplingMode {
            get => _samplingMode;
            set {
                _samplingMode = value;
                RaisePropertyChanged(nameof(SamplingMode));
            }
        }

        /// <summary>
        /// Declared to lie above 1, with Strict set, and below 100000. The validation attributes
        /// carry these bounds; this setter stores any value.
        /// </summary>
        [Category("Sampling")]
        [DisplayName("Sampling Delta Factor")]
        [MonDoubleGreaterThanValidation(FieldName = "Sampling Delta Factor", Second = 1, Strict = true)]
        [MonDoubleLessThanValidation(FieldName = "Sampling Delta Factor", Second = 100000)]
        public double SamplingDeltaFactor {
            get => _samplingDeltaFactor;
            set {
                _samplingDeltaFactor = value;
                RaisePropertyChanged(nameof(SamplingDeltaFactor));
            }
        }

        /// <summary>
        /// Value written to each series when ModifyRepeatLastSample is set; false by default.
        /// </summary>
        [Category("Sampling")]
        [DisplayName("Repeat Last Sample")]
        public bool RepeatLastSample {
            get => _repeatLastSample;
            set {
                _repeatLastSample = value;
                RaisePropertyChanged(nameof(RepeatLastSample));
            }
        }

        /// <summary>
        /// Same bounds as SamplingDeltaFactor. The action writes it whenever
        /// ModifyRepeatLastSampleFactor is set, whatever RepeatLastSample holds.
        /// </summary>
        [Category("Sampling")]
        [DisplayName("Repeat Last Sample Factor")]
        [MonDoubleGreaterThanValidation(FieldName = "Repeat Last Sample Factor", Second = 1, Strict = true)]
        [MonDoubleLessThanValidation(FieldName = "Repeat Last Sample Factor", Second = 100000)]
        public double RepeatLastSampleFactor {
            get => _repeatLastSampleFactor;
            set {
                _repeatLastSampleFactor = value;
                RaisePropertyChanged(nameof(RepeatLastSampleFactor));
            }
        }

        [Category("Sampling")]
        [DisplayName("Modify \"Sampling Mode\"")]
        public bool ModifySamplingMode {
            get => _modifySamplingMode;
            set {
                _modifySamplingMode = value;
                RaisePropertyChanged(nameof(ModifySamplingMode));
            }
        }

        [Category("Sampling")]
        [DisplayName("Modify \"Sampling Delta Factor\"")]
        public bool ModifySamplingDeltaFactor {
            get => _modifySamplingDeltaFactor;
            set {
                _modifySamplingDeltaFactor = value;
                RaisePropertyChanged(nameof(ModifySamplingDeltaFactor));
            }
        }

        [Category("Sampling")]
        [DisplayName("Modify \"Repeat Last Sample\"")]
        public bool ModifyRepeatLastSample {
            get => _modifyRepeatLastSample;
            set {
                _modifyRepeatLastSample = value;
                RaisePropertyChanged(nameof(ModifyRepeatLastSample));
            }
        }

        [Category("Sampling")]
        [DisplayName("Modify \"Repeat Last Sample Factor\"")]
        public bool ModifyRepeatLastSampleFactor {
            get => _modifyRepeatLastSampleFactor;
            set {
                _modifyRepeatLastSampleFactor = value;
                RaisePropertyChanged(nameof(ModifyRepeatLastSampleFactor));
            }
        }

        /// <summary>
        /// Has no effect unless ModifyStoreProvider is also set, since the action reads it only
        /// inside that branch.
        /// </summary>
        [Category("General")]
        [DisplayName("Leave Addresses as \"Unassigned\"")]
        public bool LeaveAddressEmpty {
            get => _leaveAddressEmpty;
            set {
                _leaveAddressEmpty = value;
                RaisePropertyChanged(nameof(LeaveAddressEmpty));
            }
        }

        /// <inheritdoc />
        public override bool CanPerform() {
            // Example: with only ModifyDeadband set, this returns true. LeaveAddressEmpty is not
            // in this list, so with only that flag set the result falls to the base CanPerform.
            if (ModifyStoreProvider ||
                ModifyDeadbandMode ||
                ModifyDeadband ||
                ModifySamplingMode ||
                ModifySamplingDeltaFactor ||
                ModifyRepeatLastSample ||
                ModifyRepeatLastSampleFactor)
                return true;

            return base.CanPerform();
        }
    }
}
