using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.TimeSeries;

namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    /// An expression: a script with its settings, its linked modules, its triggers and its method
    /// arguments.
    /// </summary>
    public interface IMonExpression : IMonCommonExpression, IMonScript, IMonModuleHolder, IMonTimeSeriesDataSource
    {
    }
}
