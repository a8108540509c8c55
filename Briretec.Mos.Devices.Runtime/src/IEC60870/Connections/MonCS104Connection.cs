using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104.InformationObjects;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Connections
{
    /// <summary>
    /// The IEC 104 link of a primary device, set up from its prototype: connects and starts data
    /// transfer, sends the system and control commands with the device's originator and common
    /// address, and completes each command's awaiting item when the station confirms it.
    /// </summary>
    public class MonCS104Connection : Connection
    {
        private readonly object _sync = new object();
        private readonly List<(TypeID Type, int Ca, int Ioa, MonAwaitExecutionItem Item)> _pending = new List<(TypeID, int, int, MonAwaitExecutionItem)>();
        private readonly int _startTimeout;
        private MonASDUReceivedHandler _asduReceivedHandler;
        private object _asduReceivedParameter;
        private ushort _testSequenceCounter;

        public MonCS104Connection(IMonIEC104PrimaryDevicePrototype prototype)
            : base(prototype.Host, prototype.Port,
                new APCIParameters
                {
                    T0 = prototype.T0,
                    T1 = prototype.T1,
                    T2 = prototype.T2,
                    T3 = prototype.T3,
                    K = prototype.K,
                    W = prototype.W
                },
                new ApplicationLayerParameters
                {
                    SizeOfCA = (int) prototype.SizeOfCA,
                    SizeOfCOT = (int) prototype.SizeOfCOT,
                    SizeOfIOA = (int) prototype.SizeOfIOA,
                    OA = ((IMonIEC60870PrimaryDevicePrototype) prototype).OriginatorAddress,
                    MaxSizeOfASDU = prototype.MaxASDUSize
                })
        {
            _startTimeout = Math.Max(1, prototype.T1) * 1000;
            base.SetASDUReceivedHandler(OnAsduReceived, null);
        }

        /// <summary>
        /// The handler gets every ASDU after the connection has matched it to a waiting command.
        /// </summary>
        public new void SetASDUReceivedHandler(MonASDUReceivedHandler handler, object parameter)
        {
            _asduReceivedHandler = handler;
            _asduReceivedParameter = parameter;
        }

        /// <summary>
        /// Opens the link and starts data transfer; fails when STARTDT is not confirmed within t1.
        /// </summary>
        public async Task Connect(CancellationToken cancellationToken)
        {
            await ConnectAsync(cancellationToken).ConfigureAwait(false);
            SendStartDT();

            var started = MonDateTimeUtils.UptimeMilliseconds;
            while (!IsRunning)
            {
                if (!IsConnected)
                    throw new ConnectionException("The connection was closed before data transfer started.");
                if (MonDateTimeUtils.IsTimeTo(started, (uint) _startTimeout))
                {
                    Close();
                    throw new ConnectionException("STARTDT was not confirmed within t1.");
                }

                await Task.Delay(10, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Called on every pass of the device loop: a link that the station or a timer closed is
        /// reported, so the loop reconnects.
        /// </summary>
        public Task HandleConnectionAsync(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            if (!IsConnected)
                throw new ConnectionException("The connection is closed.");
            return Task.CompletedTask;
        }

        /// <summary>
        /// An intended disconnect stops data transfer first (waiting up to t1 for the
        /// confirmation); then the link is closed.
        /// </summary>
        public async Task DisconnectAsync(bool intent, CancellationToken cancellationToken)
        {
            try
            {
                if (intent && IsRunning)
                {
                    SendStopDT();
                    var started = MonDateTimeUtils.UptimeMilliseconds;
                    while (IsRunning && !MonDateTimeUtils.IsTimeTo(started, (uint) _startTimeout))
                        await Task.Delay(10, cancellationToken).ConfigureAwait(false);
                }
            }
            finally
            {
                Close();
            }
        }

        public Task<bool> SendTimeSyncCommand(int originatorAddress, int commonAddress, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            var command = new ClockSynchronizationCommand(0, new CP56Time2a(DateTime.UtcNow));
            return SendAsync(CauseOfTransmission.Activation, originatorAddress, commonAddress, command, awaitingItem, new MonCS104AwaitParameter(commonAddress));
        }

        public Task<bool> SendGeneralInterrogationCommand(int originatorAddress, int commonAddress, MonAwaitExecutionItem awaitingItem, byte qoi, CancellationToken cancellationToken)
        {
            return SendAsync(CauseOfTransmission.Activation, originatorAddress, commonAddress, new InterrogationCommand(0, qoi), awaitingItem,
                new MonCS104AwaitParameter(commonAddress));
        }

        public Task<bool> SendCounterInterrogationCommand(int originatorAddress, int commonAddress, MonQualifierOfCounterInterrogation qualifier,
            MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            return SendAsync(CauseOfTransmission.Activation, originatorAddress, commonAddress, new CounterInterrogationCommand(0, (byte) qualifier),
                awaitingItem, new MonCS104AwaitParameter(commonAddress));
        }

        public Task<bool> SendTestCommand(int originatorAddress, int commonAddress, MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            var command = new TestCommandWithCP56Time2a(unchecked(++_testSequenceCounter), new CP56Time2a(DateTime.UtcNow));
            return SendAsync(CauseOfTransmission.Activation, originatorAddress, commonAddress, command, awaitingItem, new MonCS104AwaitParameter(commonAddress));
        }

        public Task<bool> SendControlCommand(CauseOfTransmission cot, int originatorAddress, int commonAddress, InformationObject io,
            MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            return SendAsync(cot, originatorAddress, commonAddress, io, awaitingItem, new MonCS104WriteParameter(DateTime.UtcNow, commonAddress));
        }

        /// <summary>
        /// Sends one command; its awaiting item (if any) waits for the station's answer.
        /// </summary>
        private Task<bool> SendAsync(CauseOfTransmission cot, int originatorAddress, int commonAddress, InformationObject io,
            MonAwaitExecutionItem awaitingItem, MonCS104AwaitParameter parameter)
        {
            var asdu = new ASDU(GetApplicationLayerParameters(), cot, false, false, (byte) originatorAddress, commonAddress, false);
            asdu.AddInformationObject(io);

            if (awaitingItem != null)
            {
                // The write service hands the item on to wait for the answer, with this parameter.
                awaitingItem.Origin.AwaitExecution = true;
                awaitingItem.Origin.AwaitExecutionParameter = parameter;
                awaitingItem.Parameter = parameter;
                awaitingItem.Timestamp = MonDateTimeUtils.UptimeMilliseconds;
                lock (_sync)
                {
                    _pending.RemoveAll(x => x.Item.IsDone || x.Item.IsExpired);
                    _pending.Add((io.Type, commonAddress, io.ObjectAddress, awaitingItem));
                }
            }

            SendASDU(asdu);
            return Task.FromResult(true);
        }

        /// <summary>
        /// A negative confirmation ends a command as Bad. Interrogations end with their
        /// termination, the other commands with their positive confirmation, a read with the
        /// object it asked for.
        /// </summary>
        private bool OnAsduReceived(object parameter, ASDU asdu)
        {
            if (asdu.Cot == CauseOfTransmission.Request)
            {
                lock (_sync)
                {
                    var index = _pending.FindIndex(x => x.Type == TypeID.C_RD_NA_1 && x.Ca == asdu.Ca &&
                        (asdu.TypeId == TypeID.C_RD_NA_1 || Enumerable.Range(0, asdu.NumberOfElements).Any(i => asdu.GetElement(i).ObjectAddress == x.Ioa)));
                    if (index >= 0)
                    {
                        var item = _pending[index].Item;
                        _pending.RemoveAt(index);
                        item.SetResult(asdu.IsNegative ? MonValueStatus.Bad : MonValueStatus.Good);
                    }
                }
            }
            else if (asdu.Cot == CauseOfTransmission.ActivationCon || asdu.Cot == CauseOfTransmission.ActivationTermination)
            {
                lock (_sync)
                {
                    var index = _pending.FindIndex(x => x.Type == asdu.TypeId && x.Ca == asdu.Ca);
                    if (index >= 0)
                    {
                        var (type, _, _, item) = _pending[index];
                        var interrogation = type == TypeID.C_IC_NA_1 || type == TypeID.C_CI_NA_1;
                        if (asdu.IsNegative || !interrogation || asdu.Cot == CauseOfTransmission.ActivationTermination)
                        {
                            _pending.RemoveAt(index);
                            if (item.Parameter is MonCS104WriteParameter writeParameter)
                                writeParameter.ASDU = asdu;
                            item.SetResult(asdu.IsNegative ? MonValueStatus.Bad : MonValueStatus.Good);
                        }
                    }
                }
            }

            return _asduReceivedHandler?.Invoke(_asduReceivedParameter, asdu) ?? true;
        }
    }
}
