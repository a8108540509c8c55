/*
 * Sampling modes as long values: none 0, discrete 1, analog 2.
 */
namespace Briretec.Mos.Core.TimeSeries
{
    public enum MonTimeSeriesSamplingMode : long
    {
        None,

        Discrete,

        Analog
    }
}
