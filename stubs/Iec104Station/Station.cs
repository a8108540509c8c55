// Stand-in IEC 60870-5-104 controlled station for runs of this project (a small device written for
// it, no vendor code), built on the lib60870 stand-in.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104;

namespace Iec104Station
{
    /// <summary>
    /// Accepts controlling stations and answers their ASDUs from the station image.
    /// </summary>
    public sealed class Station
    {
        private readonly StationImage _image;
        private readonly int _commonAddress;
        private readonly ApplicationLayerParameters _parameters;
        private readonly APCIParameters _apci;
        private readonly List<ClientConnection> _connections = new List<ClientConnection>();

        public Station(StationImage image, int commonAddress, ApplicationLayerParameters parameters, APCIParameters apci)
        {
            _image = image;
            _commonAddress = commonAddress;
            _parameters = parameters;
            _apci = apci;
        }

        public async Task RunAsync(IPEndPoint endPoint, int period, CancellationToken cancellationToken)
        {
            var listener = new TcpListener(endPoint);
            listener.Start();
            if (period > 0)
                _ = Task.Run(() => SpontaneousAsync(period, cancellationToken), cancellationToken);

            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    var client = await listener.AcceptTcpClientAsync(cancellationToken).ConfigureAwait(false);
                    client.NoDelay = true;
                    var connection = new ClientConnection(client.GetStream(), (IPEndPoint)client.Client.RemoteEndPoint, _apci, _parameters);
                    connection.SetASDUHandler(HandleAsdu, null);
                    connection.SetConnectionEventHandler(ConnectionEvent, client);
                    lock (_connections)
                        _connections.Add(connection);
                    connection.Start();
                }
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                listener.Stop();
            }
        }

        private void ConnectionEvent(object parameter, ClientConnection connection, ClientConnectionEvent eventType)
        {
            Console.WriteLine($"{connection.RemoteEndpoint}: {eventType}");
            if (eventType == ClientConnectionEvent.CLOSED)
            {
                lock (_connections)
                    _connections.Remove(connection);
                ((TcpClient)parameter).Dispose();
            }
        }

        private bool HandleAsdu(object parameter, IMasterConnection connection, ASDU asdu)
        {
            try
            {
                Console.WriteLine($"received {asdu}");
                if (asdu.Ca != _commonAddress && asdu.Ca != 0xFFFF)
                {
                    Negative(connection, asdu, CauseOfTransmission.UnknownCommonAddressOfAsdu);
                    return true;
                }

                switch (asdu.TypeId)
                {
                    case TypeID.C_IC_NA_1:
                        Interrogation(connection, asdu);
                        break;
                    case TypeID.C_CI_NA_1:
                        CounterInterrogation(connection, asdu);
                        break;
                    case TypeID.C_RD_NA_1:
                        Read(connection, asdu);
                        break;
                    case TypeID.C_CS_NA_1:
                    case TypeID.C_TS_TA_1:
                        if (asdu.Cot != CauseOfTransmission.Activation)
                            Negative(connection, asdu, CauseOfTransmission.UnknownCauseOfTransmission);
                        else
                            connection.SendACT_CON(asdu, false);
                        break;
                    case TypeID.C_SC_NA_1:
                    case TypeID.C_SC_TA_1:
                    case TypeID.C_DC_NA_1:
                    case TypeID.C_DC_TA_1:
                    case TypeID.C_RC_NA_1:
                    case TypeID.C_RC_TA_1:
                    case TypeID.C_SE_NA_1:
                    case TypeID.C_SE_TA_1:
                    case TypeID.C_SE_NB_1:
                    case TypeID.C_SE_TB_1:
                    case TypeID.C_SE_NC_1:
                    case TypeID.C_SE_TC_1:
                    case TypeID.C_BO_NA_1:
                    case TypeID.C_BO_TA_1:
                    case TypeID.P_ME_NC_1:
                        Command(connection, asdu);
                        break;
                    default:
                        Negative(connection, asdu, CauseOfTransmission.UnknownTypeId);
                        break;
                }
            }
            catch (ASDUParsingException ex)
            {
                Console.WriteLine($"cannot decode {asdu}: {ex.Message}");
            }

            return true;
        }

        private void Interrogation(IMasterConnection connection, ASDU asdu)
        {
            var qoi = ((InterrogationCommand)asdu.GetElement(0)).QOI;
            if (asdu.Cot != CauseOfTransmission.Activation)
            {
                Negative(connection, asdu, CauseOfTransmission.UnknownCauseOfTransmission);
                return;
            }

            connection.SendACT_CON(asdu, false);
            if (qoi == QualifierOfInterrogation.STATION)
            {
                foreach (var group in _image.MonitorGroups())
                    SendObjects(connection, CauseOfTransmission.InterrogatedByStation, group);
            }

            connection.SendACT_TERM(asdu);
        }

        private void CounterInterrogation(IMasterConnection connection, ASDU asdu)
        {
            if (asdu.Cot != CauseOfTransmission.Activation)
            {
                Negative(connection, asdu, CauseOfTransmission.UnknownCauseOfTransmission);
                return;
            }

            connection.SendACT_CON(asdu, false);
            SendObjects(connection, CauseOfTransmission.RequestedByGeneralCounter, _image.Counters());
            connection.SendACT_TERM(asdu);
        }

        private void Read(IMasterConnection connection, ASDU asdu)
        {
            var point = _image.Find(asdu.GetElement(0).ObjectAddress);
            if (point == null)
            {
                Negative(connection, asdu, CauseOfTransmission.UnknownInformationObjectAddress);
                return;
            }

            SendObjects(connection, CauseOfTransmission.Request, new[] { point });
        }

        /// <summary>
        /// Select answers with a confirmation only; execute carries out the command, confirms it,
        /// reports the changed point (cause: return information, remote) and terminates.
        /// </summary>
        private void Command(IMasterConnection connection, ASDU asdu)
        {
            if (asdu.Cot != CauseOfTransmission.Activation && asdu.Cot != CauseOfTransmission.Deactivation)
            {
                Negative(connection, asdu, CauseOfTransmission.UnknownCauseOfTransmission);
                return;
            }

            var command = asdu.GetElement(0);
            if (asdu.Cot == CauseOfTransmission.Deactivation)
            {
                asdu.Cot = CauseOfTransmission.DeactivationCon;
                connection.SendASDU(asdu);
                return;
            }

            if (IsSelect(command))
            {
                if (_image.Find(command.ObjectAddress - 1000) == null)
                    Negative(connection, asdu, CauseOfTransmission.UnknownInformationObjectAddress);
                else
                    connection.SendACT_CON(asdu, false);
                return;
            }

            var changed = _image.Execute(command, DateTime.UtcNow);
            if (changed == null)
            {
                Negative(connection, asdu, CauseOfTransmission.UnknownInformationObjectAddress);
                return;
            }

            connection.SendACT_CON(asdu, false);
            if (!(changed is ParameterFloatValue))
            {
                SendObjects(connection, CauseOfTransmission.ReturnInfoRemote, new[] { changed });
                connection.SendACT_TERM(asdu);
            }
        }

        private static bool IsSelect(InformationObject command)
        {
            switch (command)
            {
                case SingleCommand sc: return sc.Select;
                case DoubleCommand dc: return dc.Select;
                case StepCommand rc: return rc.Select;
                case SetpointCommandNormalized se: return se.QOS.Select;
                case SetpointCommandScaled se: return se.QOS.Select;
                case SetpointCommandShort se: return se.QOS.Select;
                default: return false;
            }
        }

        private void Negative(IMasterConnection connection, ASDU asdu, CauseOfTransmission cause)
        {
            asdu.Cot = cause;
            asdu.IsNegative = true;
            connection.SendASDU(asdu);
        }

        /// <summary>
        /// Sends objects of one type in as few ASDUs as MaxSizeOfASDU allows.
        /// </summary>
        private void SendObjects(IMasterConnection connection, CauseOfTransmission cot, IEnumerable<InformationObject> objects)
        {
            ASDU asdu = null;
            foreach (var io in objects)
            {
                if (asdu == null)
                    asdu = new ASDU(_parameters, cot, false, false, (byte)_parameters.OA, _commonAddress, false);
                if (!asdu.AddInformationObject(io))
                {
                    connection.SendASDU(asdu);
                    asdu = new ASDU(_parameters, cot, false, false, (byte)_parameters.OA, _commonAddress, false);
                    asdu.AddInformationObject(io);
                }
            }

            if (asdu != null && asdu.NumberOfElements > 0)
                connection.SendASDU(asdu);
        }

        private async Task SpontaneousAsync(int period, CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    await Task.Delay(period, cancellationToken).ConfigureAwait(false);
                    var changed = _image.Change(DateTime.UtcNow);
                    ClientConnection[] active;
                    lock (_connections)
                        active = _connections.FindAll(x => x.IsActive).ToArray();
                    foreach (var connection in active)
                    {
                        try
                        {
                            SendObjects(connection, CauseOfTransmission.Spontaneous, new[] { changed });
                        }
                        catch (ConnectionException)
                        {
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
