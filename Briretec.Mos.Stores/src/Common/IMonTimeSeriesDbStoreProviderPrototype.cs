namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// The prototype of a time-series database store provider.
    /// </summary>
    public interface IMonTimeSeriesDbStoreProviderPrototype : IMonDatabaseStoreProviderPrototype
    {
        bool AddServerUidTag { get; set; }

        bool AddStoreUidTag { get; set; }

        bool AddTimeSeriesUidTag { get; set; }

        bool AddTimeSeriesPathTag { get; set; }

        bool AddTimeSeriesCommentTag { get; set; }

        bool AutoDatabaseCreation { get; set; }
    }
}
