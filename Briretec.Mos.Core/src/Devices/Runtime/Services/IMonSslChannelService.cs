/*
 * Service that exposes an SslValidated event carrying MonSslCallbackArgs.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public interface IMonSslChannelService
    {
        event EventHandler<MonSslCallbackArgs> SslValidated;
    }
}
