/*
 * Deadband kinds stored as long: none, an absolute amount or a percentage.
 */
namespace Briretec.Mos.Core.DataSources
{
    public enum MonDeadbandMode : long
    {
        None = 0,
        Absolute = 1,
        Percent = 2
    }
}
