/*
 * The source of imported time series: CSV, tag tree or expressions.
 */
namespace Briretec.Mos.Core.TimeSeries
{
    public enum MonTimeSeriesImportSource
    {
        CSV,

        TagTree,

        Expressions,
    }
}
