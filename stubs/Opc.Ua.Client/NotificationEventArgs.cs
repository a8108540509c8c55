// Plain in-process stand-in for the OPC UA client library: a notification message a session received
// for one of its subscriptions.
using System;
using System.Collections.Generic;

namespace Opc.Ua.Client
{
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(Subscription subscription, NotificationMessage notificationMessage, IList<string> stringTable)
        {
            Subscription = subscription;
            NotificationMessage = notificationMessage;
            StringTable = stringTable;
        }

        public Subscription Subscription { get; }

        public NotificationMessage NotificationMessage { get; }

        public IList<string> StringTable { get; }
    }
}
