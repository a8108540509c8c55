/*
 * Service exposing a TimeZoneInfo through its TimeZone property.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonTimeZoneService
    {
        TimeZoneInfo TimeZone { get; }
    }
}
