/*
 * Implements IEC 104 write operations for a device by forwarding each command to the client of the
 * bundle's channel. Each override passes the prototype's originator and common addresses, together
 * with the awaiting item and the cancellation token, and returns the client's boolean result
 * unchanged. No override adds checks, retries or result handling of its own.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Blocks;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101.TypeIDs.Impl;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104.InformationObjects;
using Briretec.Mos.Devices.Runtime.IEC60870.Services;

namespace Briretec.Mos.Devices.Runtime.IEC60870.CS104.Services
{
    public class MonIec104WriteService<TDevice> : MonIec60870WriteService<MonIEC104DeviceBundle, TDevice>
        where TDevice : IMonIEC104DevicePrototype
    {
        public MonIec104WriteService([NotNull] IMonRuntimeDevice<TDevice> owner) 
            : base(owner)
        {
        }

        protected override async Task<bool> SendTimeSyncCommandAsync(MonIEC104DeviceBundle bundle, TDevice prototype, DateTime time, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            return await bundle.Channel.Client.SendTimeSyncCommand(prototype.OriginatorAddress, prototype.CommonAddress, awaitingItem, cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<bool> SendGeneralInterrogationCommandAsync(MonIEC104DeviceBundle bundle, TDevice prototype, MonAwaitExecutionItem awaitingItem, byte qoi, CancellationToken cancellationToken)
        {
            // qoi is passed to the client exactly as given, placed after the awaiting item.
            return await bundle.Channel.Client.SendGeneralInterrogationCommand(prototype.OriginatorAddress, prototype.CommonAddress, awaitingItem, qoi, cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<bool> SendCounterInterrogationCommandAsync(MonIEC104DeviceBundle bundle, TDevice prototype, MonQualifierOfCounterInterrogation qualifier, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            // The counter interrogation qualifier goes before the awaiting item in the client
            // call.
            return await bundle.Channel.Client.SendCounterInterrogationCommand(prototype.OriginatorAddress, prototype.CommonAddress, qualifier, awaitingItem, cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<bool> SendTestCommandAsync(MonIEC104DeviceBundle bundle, TDevice prototype, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            return await bundle.Channel.Client.SendTestCommand(prototype.OriginatorAddress, prototype.CommonAddress, awaitingItem, cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<bool> SendControlCommandAsync(MonIEC104DeviceBundle bundle, TDevice device, CauseOfTransmission cot, InformationObject io, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            // Unlike the other commands, the cause of transmission comes first, and the
            // information object follows the two addresses.
            return await bundle.Channel.Client.SendControlCommand(cot, device.OriginatorAddress, device.CommonAddress, io, awaitingItem, cancellationToken).ConfigureAwait(false);
        }
    }
}
