/*
 * Event data announcing that client data was loaded, holding the reason given at construction,
 * exposed read-only through Reason.
 */
using System;

namespace Briretec.Mos.Client
{
    public class MonClientDataLoadedEventArgs : EventArgs
    {
        private readonly MonClientDataLoadReason _reason;

        public MonClientDataLoadedEventArgs(MonClientDataLoadReason reason)
        {
            _reason = reason;
        }

        public MonClientDataLoadReason Reason { get { return _reason; } }
    }
}
