using Briretec.Mos.Core.Common.History;

namespace Briretec.Mos.Core.TimeSeries
{
    /// <summary>
    /// A time series: it samples a data source and writes the samples to a store.
    /// </summary>
    public interface IMonTimeSeries : IMonHistoryObject, IMonCommonTimeSeries
    {
        IMonTimeSeriesDataSource DataSource { get; set; }
    }
}
