/*
 * Unit for retention-policy durations, hours or days; Hour is the default.
 */
namespace Briretec.Mos.Stores.Influx
{
    public enum MonInfluxRPDurationUnit : long
    {
        Hour,
        Day
    }
}
