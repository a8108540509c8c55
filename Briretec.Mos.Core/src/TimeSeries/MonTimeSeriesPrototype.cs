/*
 * Captures a time series' deadband, sampling, repeat-last-sample and comment settings, and in deep
 * mode weak paths to its store provider and data source, into a prototype that Newtonsoft.Json can
 * deserialize. To build a new series, CreateObject asks the owning group to create it through the
 * group's internal interface, and Fill then copies the stored settings onto the new series after
 * the base class has filled it. The store provider and data source are looked up again by path in
 * the new series' context, not carried over as references.
 */
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Briretec.Mos.Core.TimeSeries
{
    public class
        MonTimeSeriesPrototype :
            MonHistoryObjectPrototype<IMonTimeSeriesGroup, MonTimeSeries, MonTextId>,
            IMonCommonTimeSeries
    {
        public MonTimeSeriesPrototype(MonTimeSeries original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            // Store and data source paths are captured only for deep prototypes; other modes
            // leave them null, so Fill keeps the new series' own store and source.
            if (settings.Mode == MonPrototypeMode.Deep)
            {
                if (original.StoreProvider != null)
                    StoreProviderPath = original.StoreProvider.GetObjectWeakPath();
                if (original.DataSource != null)
                    DataSourcePath = original.DataSource.GetObjectWeakPath();
            }

            DeadbandMode = original.DeadbandMode;
            Deadband = original.Deadband;
            SamplingMode = original.SamplingMode;
            SamplingDeltaFactor = original.SamplingDeltaFactor;
            RepeatLastSample = original.RepeatLastSample;
            RepeatLastSampleFactor = original.RepeatLastSampleFactor;
            Comment = original.Comment;
        }

        /// <summary>
        /// Newtonsoft.Json calls this constructor, which passes only the id, the child prototypes
        /// and the settings to the base; the remaining values are assigned through the public
        /// setters.
        /// </summary>
        [JsonConstructor]
        private MonTimeSeriesPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes,
            MonPrototypeSettings settings)
            : base(originalId, childPrototypes, settings)
        {
        }

        protected override MonTimeSeries CreateObject(IMonTimeSeriesGroup owner, MonTextId newId, MonInstanceOptions options)
        {
            // The owner must implement IMonTimeSeriesGroupInternal, or this cast throws.
            return ((IMonTimeSeriesGroupInternal) owner).CreateSeriesInternal(newId, options);
        }

        protected override void Fill(MonTimeSeries newObject)
        {
            // The base fill runs before the series-specific values below are applied.
            base.Fill(newObject);

            // A null path, as in any non-deep prototype, leaves the new series with the store
            // provider it was created with.
            if (StoreProviderPath != null)
            {
                // The lookup runs in the new series' context, so the path can resolve to a similar
                // object in that context.
                var storeProvider =
                    MonPathUtils.FindSimilarObject<IMonStoreProvider>(
                        StoreProviderPath,
                        newObject.Context);
                newObject.StoreProvider = storeProvider;
            }

            // A null path leaves the data source of the new series unchanged, in the same way as
            // the store provider.
            if (DataSourcePath != null)
            {
                var dataSource =
                    MonPathUtils.FindSimilarObject<IMonTimeSeriesDataSource>(
                        DataSourcePath, 
                        newObject.Context);
                newObject.DataSource = dataSource;
            }

            newObject.DeadbandMode = DeadbandMode;
            newObject.Deadband = Deadband;
            newObject.SamplingMode = SamplingMode;
            newObject.SamplingDeltaFactor = SamplingDeltaFactor;
            newObject.RepeatLastSample = RepeatLastSample;
            newObject.RepeatLastSampleFactor = RepeatLastSampleFactor;
            newObject.Comment = Comment;
        }

        public override bool IsRequired => false;

        /// <summary>
        /// This is null unless the original was captured in deep mode and had a store provider.
        /// </summary>
        [CanBeNull]
        public MonWeakPath StoreProviderPath { get; set; }

        /// <summary>
        /// This is null unless the original was captured in deep mode and had a data source.
        /// </summary>
        [CanBeNull]
        public MonWeakPath DataSourcePath { get; set; }

        public MonDeadbandMode DeadbandMode { get; set; }

        public double Deadband { get; set; }

        public MonTimeSeriesSamplingMode SamplingMode { get; set; }

        public double SamplingDeltaFactor { get; set; }

        public bool RepeatLastSample { get; set; }

        public double RepeatLastSampleFactor { get; set; }

        public string Comment { get; set; }
    }
}
