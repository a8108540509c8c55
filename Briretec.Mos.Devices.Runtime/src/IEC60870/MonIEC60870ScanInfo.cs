/*
 * Extends the base scan context (cancellation token, driver bundle and device) with the device's
 * time zone. The time zone is set once in the constructor and has only a private setter. GetValues
 * receives this object and passes it on to MonIEC60870Utils.Map together with each decoded
 * information object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    /// <summary>
    /// 扫描信息。
    /// </summary>
    /// <typeparam name="TDriverBundle">指定驱动节点的类型</typeparam>
    /// <typeparam name="TDevice">指定设备元件的类型</typeparam>
    public sealed class MonIec60870ScanInfo<TDriverBundle, TDevice> : MonScanInfo<TDriverBundle, TDevice>
        where TDevice : IMonDevicePrototype 
    {
        public MonIec60870ScanInfo(CancellationToken cancellationToken, TDriverBundle bundle, TDevice device, TimeZoneInfo timeZone)
            : base(cancellationToken, bundle, device)
        {
            TimeZone = timeZone;
        }

        /// <summary>
        /// 获取设备的时区信息。
        /// </summary>
        public TimeZoneInfo TimeZone { get; private set; }
    }

}
