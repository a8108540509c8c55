/*
 * Applies time series settings to one series as part of a group action. The base class first
 * applies the shared history object changes. Then each property whose Modify flag is set is
 * written by name through MonPropertyCallerInfo.Set. The store provider comes from the prepared
 * settings, so Prepare must have run before ModifyItem.
 */
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.GroupActions {
    public sealed class MonTimeSeriesGroupAction
        : MonHistoryObjectGroupAction<IMonTimeSeriesGroup, MonTimeSeries,
            MonTimeSeriesPreparedGroupActionSettings, MonTimeSeriesGroupActionSettings> {

        /// <inheritdoc />
        public override void ModifyItem(
            MonTimeSeries series,
            MonTimeSeriesPreparedGroupActionSettings preparedSettings) {
            // Base changes go first, so the series-specific settings below are written on top of
            // them.
            base.ModifyItem(series, preparedSettings);

            // Each property sits in its own try with an empty catch, so a rejected value is
            // skipped and the remaining flagged properties are still applied; the series may end
            // up with only some of the changes.
            if (preparedSettings.Settings.ModifyStoreProvider) {
                try {
                    // StoreProvider may be null if the path was empty or no identical object was
                    // found; it is still assigned. Its setter keeps, rebuilds or defaults the
                    // address for the new provider.
                    MonPropertyCallerInfo.Set(series, nameof(series.StoreProvider), preparedSettings.StoreProvider);

                    // When asked, the address is left unassigned, whatever the setter gave.
                    if (preparedSettings.Settings.LeaveAddressEmpty)
                        series.ResetStoreAddress();
                }
                catch { }
            }

            if (preparedSettings.Settings.ModifyDeadband) {
                try {
                    // These values come straight from the user settings, unlike the store
                    // provider, which was resolved ahead of time.
                    MonPropertyCallerInfo.Set(series, nameof(series.Deadband), preparedSettings.Settings.Deadband);
                }
                catch { }
            }

            if (preparedSettings.Settings.ModifyDeadbandMode) {
                try {
                    MonPropertyCallerInfo.Set(series, nameof(series.DeadbandMode), preparedSettings.Settings.DeadbandMode);
                }
                catch { }
            }

            if (preparedSettings.Settings.ModifySamplingMode) {
                try {
                    MonPropertyCallerInfo.Set(series, nameof(series.SamplingMode), preparedSettings.Settings.SamplingMode);
                }
                catch { }
            }

            if (preparedSettings.Settings.ModifyRepeatLastSample) {
                try {
                    MonPropertyCallerInfo.Set(series, nameof(series.RepeatLastSample), preparedSettings.Settings.RepeatLastSample);
                }
                catch { }
            }

            // RepeatLastSampleFactor is applied even when RepeatLastSample is not being modified,
            // because each flag is checked on its own.
            if (preparedSettings.Settings.ModifyRepeatLastSampleFactor) {
                try {
                    MonPropertyCallerInfo.Set(series, nameof(series.RepeatLastSampleFactor), preparedSettings.Settings.RepeatLastSampleFactor);
                }
                catch { }
            }

            if (preparedSettings.Settings.ModifySamplingDeltaFactor) {
                try {
                    MonPropertyCallerInfo.Set(series, nameof(series.SamplingDeltaFactor), preparedSettings.Settings.SamplingDeltaFactor);
                }
                catch { }
            }
        }
    }
}
