/*
 * Time series settings shared across types: deadband mode and value, sampling mode and delta
 * factor, the repeat-last-sample switch and factor, and a comment. Each one serializes under a
 * short JSON name.
 */
using Briretec.Mos.Core.DataSources;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.TimeSeries
{
    public interface IMonCommonTimeSeries
    {
        [JsonProperty("dm")]
        MonDeadbandMode DeadbandMode { get; set; }

        [JsonProperty("dv")]
        double Deadband { get; set; }

        [JsonProperty("sm")]
        MonTimeSeriesSamplingMode SamplingMode { get; set; }

        [JsonProperty("sdf")]
        double SamplingDeltaFactor { get; set; }

        [JsonProperty("rls")]
        bool RepeatLastSample { get; set; }

        [JsonProperty("rlsf")]
        double RepeatLastSampleFactor { get; set; }

        [JsonProperty("co")]
        string Comment { get; set; }
    }
}
