/*
 * Wraps one OPC UA Session for a primary device and feeds its data into the MonDriverBundle scan
 * buffer. The constructor subscribes to the session's Notification and KeepAlive events. Data
 * changes become unsolicited MonOpcUaClientScanBufferItem entries. Bad keep-alives are stored in
 * _status, so ThrowIfShouldReconnect raises them on the polling side until Reconnect succeeds.
 * DisposeSessionAsync unhooks the events, optionally closes the session, and leaves Session null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.Runtime.OpcUaClient.Errors;
using Briretec.Mos.Devices.Runtime.OpcUaClient.Services;
using Briretec.Mos.Devices.Runtime.Properties;
using Opc.Ua;
using Opc.Ua.Client;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient
{
    public class MonOpcUaClientDriver : MonDriverBundle<MonOpcUaClientScanBufferItem>
    {
        /// <summary>
        /// Serialises keep-alive handling, Reconnect and ThrowIfShouldReconnect so that _status is
        /// never read or cleared mid-update.
        /// </summary>
        private readonly object _reconnectionLock = new object();
        private readonly MonRuntimeOpcUaClientPrimaryDevice _channel;
        /// <summary>
        /// Null means no failure is pending. A bad keep-alive status stays here until Reconnect
        /// completes; a later good keep-alive does not clear it.
        /// </summary>
        private ServiceResult _status;

        public MonOpcUaClientDriver(IMonOpcUaClientPrimaryDevicePrototype prototype,
            MonRuntimeOpcUaClientPrimaryDevice channel, Session session)
        {
            _channel = channel ?? throw new ArgumentNullException(nameof(channel));
            Prototype = prototype ?? throw new ArgumentNullException(nameof(prototype));
            Session = session ?? throw new ArgumentNullException(nameof(session));
            // These handlers are detached again in DisposeSessionAsync.
            Session.Notification += SessionOnNotification;
            Session.KeepAlive += Client_KeepAlive;
        }

        private void SessionOnNotification(Session session, NotificationEventArgs e)
        {
            if (e.Subscription == null)
                return;

            if (e.NotificationMessage?.NotificationData == null)
                return;
            // Every item in one notification message shares this single arrival timestamp.
            DateTime arrivalTimeUtc = DateTime.UtcNow;
            foreach (var element in e.NotificationMessage.NotificationData)
            {
                // there may be more than one DataChangeNotification embedded in a notification (if it is from a publish 
                // rather than a call to the Publish() method on the server.

                if (!(element.Body is DataChangeNotification notification) ||
                    notification.MonitoredItems == null)
                {
                    // Notification bodies that are not data changes, or have no monitored items,
                    // are ignored.
                    continue;
                }

                foreach (var t in notification.MonitoredItems)
                {
                    var value = t.Value;
                    if (value == null)
                    {
                        // Items without a DataValue produce no buffer entry.
                        continue;
                    }

                    // The client handle and subscription id travel with the value so consumers can
                    // map it back to the monitored item that produced it.
                    AddUnsolicitedData(new MonOpcUaClientScanBufferItem(arrivalTimeUtc,
                        t.ClientHandle, value, e.Subscription.Id), int.MaxValue);
                }
            }
        }

        private void Client_KeepAlive(Session session, KeepAliveEventArgs e)
        {
            // Events from any session other than the one currently held are ignored.
            if (session != Session)
            {
                return;
            }

            lock (_reconnectionLock)
            {
                // A good status only refreshes the diagnostic keep-alive timestamp; it never
                // clears a stored failure.
                if (ServiceResult.IsBad(e.Status))
                {
                    _status = e.Status;
                }
                else
                {
                    _channel.GetService<MonOpcUaChannelDiagnosticService>().LastKeepAliveUtcTime.Value =
                        DateTime.UtcNow;
                }
            }
        }

        public void Reconnect()
        {
            lock (_reconnectionLock)
            {
                // If Session.Reconnect throws, _status is left set, so ThrowIfShouldReconnect
                // keeps failing.
                Session.Reconnect();
                _status = null;
            }
        }

        public async Task DisposeSessionAsync(bool closeSession, CancellationToken cancellationToken)
        {
            // A second call finds Session null and does nothing.
            if (Session == null) return;
            Session.Notification -= SessionOnNotification;
            Session.KeepAlive -= Client_KeepAlive;
            if (closeSession)
            {
                try
                {
                    await Session.CloseSessionAsync(null, true, cancellationToken).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // A failed close is only logged, at Information level, and disposal continues.
                    _channel.Log(string.Format(Resources.Warn_MonOpcUaClientRuntimeDevice_Failed_to_close_session,
                        e.Message), MonLogEventType.Information);
                }
            }

            // The session is disposed whether or not it was closed first.
            BriretecUtils.SilentDispose(Session);
            Session = null;
        }

        public void ThrowIfShouldReconnect()
        {
            lock (_reconnectionLock)
            {
                if (_status != null)
                {
                    // The exception carries the stored bad status for the caller.
                    throw new MonKeepAliveException("Keep-alive check failed", _status);
                }
            }
        }

        public IMonOpcUaClientPrimaryDevicePrototype Prototype {get; private set; } 

        /// <summary>
        /// Null after DisposeSessionAsync.
        /// </summary>
        public Session Session { get; private set; }
    }
}
