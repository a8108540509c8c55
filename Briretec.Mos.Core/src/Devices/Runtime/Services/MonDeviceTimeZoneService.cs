/*
 * Resolves and caches a device's time zone from a name that derived services extract from the
 * prototype. PrototypeChanged recomputes the zone only when that name changes, and TimeZone
 * exposes the result, which is null until the first PrototypeChanged call.
 */
using System;
using Briretec.Mos.Core.Runtime;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Properties;
using TimeZoneConverter;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public abstract class MonDeviceTimeZoneService<TDevice> : MonDeviceService<TDevice>, IMonPrototypedService<TDevice>, IMonTimeZoneService where TDevice : IMonDevicePrototype
    {
        #region Ctors

        protected MonDeviceTimeZoneService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        #endregion

        #region IMonPrototypedService<TDevice> implementation

        public void PrototypeChanged(IMonServerContext context,
                                     TDevice old, TDevice @new)
        {
            // A null name leaves the cache null, so the lookup repeats on every prototype change.
            if (_savedTimeZoneStr == null
                || _savedTimeZoneStr != GetTimeZoneName(@new))
            {
                try
                {
                    if (GetTimeZoneName(@new) == "LOCAL_TZ")
                    {
                        _timeZone = TimeZoneInfo.Local;
                    }

                    else if (GetTimeZoneName(@new) == "Etc/UTC")
                    {
                        _timeZone = TimeZoneInfo.Utc;
                    }

                    else
                    {
                        var tzName = GetTimeZoneName(@new);

                        // All other names go through TimeZoneConverter, which accepts IANA or
                        // Windows identifiers.
                        _timeZone = TZConvert.GetTimeZoneInfo(tzName);
                    }
                }

                catch
                {
                    // Any lookup failure logs a warning and falls back to the local zone.
                    string message = string.Format(Resources.MonDeviceTimeZoneService_UnableToFindTimeZoneByIana,
                        GetTimeZoneName(@new) ?? string.Empty);

                    Owner.Log(message, MonLogEventType.Warning);

                    _timeZone = TimeZoneInfo.Local;
                }

                // The name is cached even after a failure, so an unknown name is not retried until
                // it changes.
                _savedTimeZoneStr = GetTimeZoneName(@new);
            }
        }

        #endregion

        #region Protected Methods

        protected abstract string GetTimeZoneName(TDevice device);

        #endregion

        #region Public Properties

        public TimeZoneInfo TimeZone => _timeZone;

        #endregion

        #region Private Fields

        private volatile string _savedTimeZoneStr;

        /// <summary>
        /// Both fields are volatile so that other threads reading TimeZone see the latest
        /// reference.
        /// </summary>
        private volatile TimeZoneInfo _timeZone;

        #endregion
    }
}
