/*
 * Supplies the time zone name for requester devices from the prototype's TimestampTimeZone, and
 * leaves everything else to the base time zone service.
 */
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Stores.DataConnectors;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonRequesterTimeZoneService<TDevice> : MonDeviceTimeZoneService<TDevice> where TDevice : IMonAbstractRequesterPrototype
    {
        public MonRequesterTimeZoneService(IMonRuntimeDevice<TDevice> owner)
            : base(owner)
        {
        }

        protected override string GetTimeZoneName(TDevice device)
            => device.TimestampTimeZone;
    }
}
