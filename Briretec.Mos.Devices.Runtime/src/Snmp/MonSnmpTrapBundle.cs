using System;
using Briretec.Mos.Core.Devices.Runtime;
using Lextm.SharpSnmpLib.Pipeline;

namespace Briretec.Mos.Devices.Runtime.Snmp
{
    /// <summary>
    /// Per-endpoint state for trap reception: host, port, community, message handlers and events
    /// raised for received traps and informs; received traps are also kept in the unsolicited
    /// buffer, where the obtainers take them from.
    /// </summary>
    public class MonSnmpTrapBundle : MonDriverBundle<MonSnmpTrapItem>
    {
        /// <summary>
        /// Handlers are subscribed during construction, so a trap can be buffered before a caller
        /// attaches to the bundle's events. A null handlers array throws in the foreach.
        /// </summary>
        public MonSnmpTrapBundle(object listener, string host, int port, string community, IMessageHandler[] handlers)
        {
            Host = host;
            Port = port;
            Community = community;
            Handlers = handlers;
            foreach (var handler in handlers)
                Subscribe(handler, true);
        }

        /// <summary>
        /// Unsubscribe detaches whatever array Handlers holds when it is called. The array given to
        /// the constructor has to stay in place for those subscriptions to be removed.
        /// </summary>
        public IMessageHandler[] Handlers { get; set; }
        public int Port { get; set; }
        public string Host { get; set; }
        public string Community { get; set; }
        /// <summary>
        /// Calling this a second time has no effect, because removing a delegate that is not
        /// attached is a no-op for events.
        /// </summary>
        internal void Unsubscribe()
        {
            foreach (var handler in Handlers)
                Subscribe(handler, false);
        }

        /// <summary>
        /// Adds (or removes) this bundle's handlers to the trap and inform events of a handler.
        /// </summary>
        private void Subscribe(IMessageHandler handler, bool subscribe)
        {
            // The guarded case for each handler type comes first, so it handles subscribing and
            // the unguarded case below handles removal. Handler types other than these three are
            // ignored.
            switch (handler)
            {
                case TrapV1MessageHandler v1 when subscribe: v1.MessageReceived += OnTrapV1Revieved; break;
                case TrapV1MessageHandler v1: v1.MessageReceived -= OnTrapV1Revieved; break;
                case TrapV2MessageHandler v2 when subscribe: v2.MessageReceived += OnTrapV2Revieved; break;
                case TrapV2MessageHandler v2: v2.MessageReceived -= OnTrapV2Revieved; break;
                case InformRequestMessageHandler inform when subscribe: inform.MessageReceived += OnInformRequestRevieved; break;
                case InformRequestMessageHandler inform: inform.MessageReceived -= OnInformRequestRevieved; break;
            }
        }
        /// <summary>
        /// Each event is raised after the matching buffering step in the handler methods below.
        /// </summary>
        public event EventHandler<TrapV2MessageReceivedEventArgs> TrapV2Revieved;
        public event EventHandler<TrapV1MessageReceivedEventArgs> TrapV1Revieved;
        public event EventHandler<InformRequestMessageReceivedEventArgs> InformRequestRevieved;

        protected virtual void OnTrapV2Revieved(object sender, TrapV2MessageReceivedEventArgs args)
        {
            // The trap is buffered with its sender and the UTC receive time, capped at
            // MAX_BUFFER_SIZE, before the event is raised.
            AddUnsolicitedData(new MonSnmpTrapItem(args.Sender, args.TrapV2Message, DateTime.UtcNow), MAX_BUFFER_SIZE);
            TrapV2Revieved?.Invoke(sender, args);
        }
        protected virtual void OnTrapV1Revieved(object sender, TrapV1MessageReceivedEventArgs args)
        {
            AddUnsolicitedData(new MonSnmpTrapItem(args.Sender, args.TrapV1Message, DateTime.UtcNow), MAX_BUFFER_SIZE);
            TrapV1Revieved?.Invoke(sender, args);
        }
        protected virtual void OnInformRequestRevieved(object sender, InformRequestMessageReceivedEventArgs args)
        {
            // Inform requests are not added to the unsolicited buffer; they are only forwarded to
            // subscribers of the event.
            InformRequestRevieved?.Invoke(sender, args);
        }
    }
}
