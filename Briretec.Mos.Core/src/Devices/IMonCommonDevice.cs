/*
 * Settings common to devices: read and write counts per loop, delay between requests, request
 * timeout, action after communication is lost, write mode (JSON key writeMode), an enable flag and
 * a polling mode.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Devices
{
    public interface IMonCommonDevice
    {
        int WritesPerOneLoop { get; set; }

        int ReadsPerOneLoop { get; set; }

        int InterRequestDelay { get; set; }

        int RequestTimeout { get; set; }

        MonActionAfterCommLost ActionAfterCommLost { get; set; }

        [JsonProperty("writeMode")]
        MonWriteMode WriteMode { get; set; }

        bool Enabled { get; set; }

        MonPollingMode PollingMode { get; set; }
    }
}
