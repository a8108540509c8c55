/*
 * Settable tuning values shared by store providers: buffer size, waits after a write and after an
 * error, request batching and interval, and on-disk backlog size, count, mode and flush period.
 */
namespace Briretec.Mos.Core.Stores
{
    public interface IMonCommonStoreProvider
    {
        int MaxBufferSize { get; set; }

        int WaitAfterWrite { get; set; }

        int WaitAfterError { get; set; }

        int SeriesPerRequest { get; set; }

        int SamplesPerRequest { get; set; }

        int InterRequestInterval { get; set; }

        int BacklogFileSize { get; set; }

        int BacklogFilesCount { get; set; }

        MonBacklogMode BacklogMode { get; set; }

        int BacklogBufferSize { get; set; }

        int BacklogFlushPeriod { get; set; }
    }
}
