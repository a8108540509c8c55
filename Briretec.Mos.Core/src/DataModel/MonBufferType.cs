/*
 * Buffer categories: one per object tree area, plus Defaults and Other.
 */
namespace Briretec.Mos.Core.DataModel
{
    public enum MonBufferType
    {
        Defaults,
        Security,
        Tags,
        Devices,
        TimeSeries,
        Stores,
        Scripts,
        Other
    }
}
