/*
 * Captures a store provider's buffer, request pacing, error wait and backlog settings so they can
 * be applied to another object of the same type. The copying constructor reads eleven values from
 * an original, and Fill writes the same eleven onto a target after base.Fill has run. The values
 * sit in public settable properties, so they can be changed between capture and Fill.
 */
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Stores
{
    public abstract class MonStoreProviderPrototype<T> : MonObjectPrototype<MonStoreManager, T, MonTextId>, IMonStoreProviderPrototype
        where T : IMonTrackingObject, IMonUniqueObject<MonTextId>, IMonStoreProvider
    {
        /// <summary>
        /// Reads every setting from the original after the base constructor runs, so a later Fill
        /// can reproduce them.
        /// </summary>
        protected MonStoreProviderPrototype(T original, MonPrototypeSettings settings) : base(original, settings)
        {
            MaxBufferSize = original.MaxBufferSize;
            WaitAfterWrite = original.WaitAfterWrite;
            SamplesPerRequest = original.SamplesPerRequest;
            WaitAfterError = original.WaitAfterError;
            SeriesPerRequest = original.SeriesPerRequest;
            InterRequestInterval = original.InterRequestInterval;
            BacklogFileSize = original.BacklogFileSize;
            BacklogFilesCount = original.BacklogFilesCount;
            BacklogMode = original.BacklogMode;
            BacklogBufferSize = original.BacklogBufferSize;
            BacklogFlushPeriod = original.BacklogFlushPeriod;
        }

        /// <summary>
        /// Copies no settings, so each one keeps its default (zero, or the default MonBacklogMode)
        /// unless set through its property before Fill.
        /// </summary>
        protected MonStoreProviderPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// Writes the same eleven values the copying constructor reads, so a new setting has to be
        /// added to both lists.
        /// </summary>
        protected override void Fill(T newObject)
        {
            base.Fill(newObject);
            newObject.MaxBufferSize = MaxBufferSize;
            newObject.WaitAfterWrite = WaitAfterWrite;
            newObject.SamplesPerRequest = SamplesPerRequest;
            newObject.WaitAfterError = WaitAfterError;
            newObject.SeriesPerRequest = SeriesPerRequest;
            newObject.InterRequestInterval = InterRequestInterval;
            newObject.BacklogFileSize = BacklogFileSize;
            newObject.BacklogFilesCount = BacklogFilesCount;
            newObject.BacklogMode = BacklogMode;
            newObject.BacklogBufferSize = BacklogBufferSize;
            newObject.BacklogFlushPeriod = BacklogFlushPeriod;
        }

        public int MaxBufferSize { get; set; }

        public int WaitAfterWrite { get; set; }

        public int SamplesPerRequest { get; set; }

        public int WaitAfterError { get; set; }

        public int SeriesPerRequest { get; set; }

        public int InterRequestInterval { get; set; }

        public int BacklogFileSize { get; set; }

        public int BacklogFilesCount { get; set; }

        public MonBacklogMode BacklogMode { get; set; }

        public int BacklogBufferSize { get; set; }

        public int BacklogFlushPeriod { get; set; }
    }
}
