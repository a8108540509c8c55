namespace Briretec.Mos.Stores.Common
{
    /// <summary>
    /// A time-series database store provider: the tags it adds to each series and whether it creates
    /// the database itself.
    /// </summary>
    public interface IMonTimeSeriesDbStoreProvider : IMonDatabaseStoreProvider
    {
        bool AddServerUidTag { get; set; }

        bool AddStoreUidTag { get; set; }

        bool AddTimeSeriesUidTag { get; set; }

        bool AddTimeSeriesPathTag { get; set; }

        bool AddTimeSeriesCommentTag { get; set; }

        bool AutoDatabaseCreation { get; set; }
    }
}
