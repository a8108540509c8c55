/*
 * Data point kinds stored as a short; single value, valued 1, is the only kind.
 */
namespace Briretec.Mos.Core.Stores.Runtime
{
    public enum MonTimeSeriesDataPointType : short
    {
        SingleValue = 1,
    }
}
