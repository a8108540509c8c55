using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.TimeSeries
{
    /// <summary>
    /// An object whose value a time series samples: a tag or an expression. At runtime its
    /// runtime object is the value container the series listens to.
    /// </summary>
    public interface IMonTimeSeriesDataSource : IMonTextIdObject
    {
    }
}
