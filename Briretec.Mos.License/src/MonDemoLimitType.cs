/*
 * Declares five enum values, implicitly numbered 0 through 4 in declaration order.
 */
namespace Briretec.Mos.License
{
    public enum MonDemoLimitType
    {
        Tags,
        TimeSeries,
        Devices,
        Stores,
        Expressions
    }
}
