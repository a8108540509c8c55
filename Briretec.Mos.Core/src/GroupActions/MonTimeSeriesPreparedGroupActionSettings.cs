/*
 * Resolves the store provider path once, before a group action modifies its items, so each series
 * receives the same provider object.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Stores;

namespace Briretec.Mos.Core.GroupActions {
    public class MonTimeSeriesPreparedGroupActionSettings
        : MonConverterPreparedGroupActionSettings<MonTimeSeriesGroupActionSettings> {

        public MonTimeSeriesPreparedGroupActionSettings(MonTimeSeriesGroupActionSettings settings) : base(settings) { }

        public IMonStoreProvider StoreProvider { get; private set; }

        /// <inheritdoc />
        public override void Prepare(IMonContext context) {
            base.Prepare(context);

            // With no flag or no path, StoreProvider stays null; if the resolved object is not an
            // IMonStoreProvider, the cast throws.
            if (Settings.ModifyStoreProvider
                && Settings.StoreProviderPath != null)
                StoreProvider = (IMonStoreProvider)MonPathUtils
                    .FindIdenticalObject(Settings.StoreProviderPath, context);
        }
    }
}
