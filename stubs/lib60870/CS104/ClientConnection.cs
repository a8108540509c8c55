// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.IO;
using System.Net;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    /// <summary>
    /// A controlled station's side of one link with a controlling station: answers STARTDT, STOPDT
    /// and TESTFR, hands received ASDUs to the ASDU handler, and sends the station's ASDUs while
    /// data transfer is started.
    /// </summary>
    public class ClientConnection : IMasterConnection
    {
        private readonly ApciSession _session;
        private readonly ApplicationLayerParameters _alParameters;
        private ASDUHandler _asduHandler;
        private object _asduHandlerParameter;
        private ConnectionEventHandler _eventHandler;
        private object _eventHandlerParameter;

        public ClientConnection(Stream stream, IPEndPoint remoteEndPoint, APCIParameters apciParameters, ApplicationLayerParameters alParameters)
        {
            RemoteEndpoint = remoteEndPoint;
            _alParameters = alParameters ?? new ApplicationLayerParameters();
            _session = new ApciSession(stream, apciParameters ?? new APCIParameters(), _alParameters);
            _session.AsduReceived = asdu => _asduHandler?.Invoke(_asduHandlerParameter, this, asdu);
            _session.UFrameReceived = control =>
            {
                if (control == ApciSession.STARTDT_ACT)
                    _eventHandler?.Invoke(_eventHandlerParameter, this, ClientConnectionEvent.ACTIVE);
                else if (control == ApciSession.STOPDT_ACT)
                    _eventHandler?.Invoke(_eventHandlerParameter, this, ClientConnectionEvent.INACTIVE);
            };
            _session.Closed = reason => _eventHandler?.Invoke(_eventHandlerParameter, this, ClientConnectionEvent.CLOSED);
        }

        public IPEndPoint RemoteEndpoint { get; }

        public bool IsActive => _session.DataTransferActive;

        public void SetASDUHandler(ASDUHandler handler, object parameter)
        {
            _asduHandler = handler;
            _asduHandlerParameter = parameter;
        }

        public void SetConnectionEventHandler(ConnectionEventHandler handler, object parameter)
        {
            _eventHandler = handler;
            _eventHandlerParameter = parameter;
        }

        /// <summary>
        /// Starts serving the link.
        /// </summary>
        public void Start()
        {
            _eventHandler?.Invoke(_eventHandlerParameter, this, ClientConnectionEvent.OPENED);
            _session.Start();
        }

        public void SendASDU(ASDU asdu)
        {
            if (_session.IsClosed)
                throw new ConnectionException("The connection is closed.");
            _session.EnqueueASDU(asdu);
        }

        public void SendACT_CON(ASDU asdu, bool negative)
        {
            asdu.Cot = CauseOfTransmission.ActivationCon;
            asdu.IsNegative = negative;
            SendASDU(asdu);
        }

        public void SendACT_TERM(ASDU asdu)
        {
            asdu.Cot = CauseOfTransmission.ActivationTermination;
            asdu.IsNegative = false;
            SendASDU(asdu);
        }

        public ApplicationLayerParameters GetApplicationLayerParameters() => _alParameters;
    }
}
