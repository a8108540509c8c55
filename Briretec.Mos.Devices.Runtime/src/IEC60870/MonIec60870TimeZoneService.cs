using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.IEC60870;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    #region Class

    /// <summary>
    /// Defines IEC60870 time zone service.
    /// </summary>
    public sealed class MonIec60870TimeZoneService<TDevice> : MonDeviceTimeZoneService<TDevice>
        where TDevice : IMonIEC60870DevicePrototype
    {
        #region Constructor

        /// <summary>
        /// Initializes new instance of runtime device time-zone service.
        /// </summary>
        /// <param name="owner">owner device</param>
        public MonIec60870TimeZoneService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        #endregion//constructor

        protected override string GetTimeZoneName(TDevice device) => device.DeviceTimeZone;
    }

    #endregion//class
}
