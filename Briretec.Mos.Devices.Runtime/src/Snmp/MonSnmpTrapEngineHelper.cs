/*
 * Shares one UDP trap listener per port among trap bundles, counting how many devices hold each
 * bundle so that a bundle and its listener live only while something uses them. A device gets its
 * bundle from GetBundleByPort, which opens the port's listener on first use and then finds or
 * creates the bundle for that port and community. Each received datagram is parsed and run through
 * the SharpSnmp pipeline, whose handlers the bundles share. HandleDisconnectedBundle undoes one
 * GetBundleByPort call, unsubscribing the bundle at zero holders and disposing the listener once
 * no bundle is left on its port. All shared dictionaries are touched only under _locker.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Exceptions;
using Briretec.Mos.Devices.Runtime.Socket;
using Briretec.Mos.Devices.Snmp;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Pipeline;
using Lextm.SharpSnmpLib.Security;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace Briretec.Mos.Devices.Runtime.Snmp
{
    public static class MonSnmpTrapEngineHelper
    {
        /// <summary>
        /// Maps each live bundle to the number of devices holding it; a bundle stays here while
        /// that count is above zero.
        /// </summary>
        private static readonly Dictionary<MonSnmpTrapBundle, uint> _bundels = new Dictionary<MonSnmpTrapBundle, uint>();
        /// <summary>
        /// Counts the bundles created on each port; it rises with each new bundle and is not
        /// lowered until the port is removed.
        /// </summary>
        private static readonly Dictionary<int, int> _ports = new Dictionary<int, int>();
        private static readonly Dictionary<int, MonUdpListener> _listeners = new Dictionary<int, MonUdpListener>();
        private static readonly object _locker = new object();

        private static readonly ObjectStore _store = new ObjectStore();

        private static readonly TrapV1MessageHandler Trapv1 = new TrapV1MessageHandler();
        private static readonly TrapV2MessageHandler Trapv2 = new TrapV2MessageHandler();
        private static readonly InformRequestMessageHandler Inform = new InformRequestMessageHandler();
        /// <summary>
        /// The same three handler instances are given to every bundle, so bundles on different
        /// ports subscribe to shared handlers.
        /// </summary>
        private static readonly IMessageHandler[] _handlers = new IMessageHandler[] { Trapv1, Trapv2, Inform };

        /// <summary>
        /// Routes messages by version and type: v1 traps, v2/v3 traps and v2/v3 informs.
        /// </summary>
        private static readonly MessageHandlerFactory _handlerFactory = new MessageHandlerFactory(new[]
        {
            new HandlerMapping("v1", "TRAPV1", Trapv1),
            new HandlerMapping("v2,v3", "TRAPV2", Trapv2),
            new HandlerMapping("v2,v3", "INFORM", Inform)
        });

        private static readonly SnmpApplicationFactory _pipelineFactory = new SnmpApplicationFactory(
        _store,
        new ComposedMembershipProvider(Array.Empty<IMembershipProvider>()),
        _handlerFactory);

        private static readonly EngineGroup _engineGroup = new EngineGroup();

        /// <summary>
        /// Despite the name, a bundle is matched on both port and community.
        /// </summary>
        internal static MonSnmpTrapBundle GetBundleByPort(MonSnmpTrapDevicePrototype prototype)
        {
            lock (_locker)
            {
                // This must run first, because CreateBundleIfNotExist reads _listeners and _ports
                // for the port and would throw KeyNotFoundException if the port were not yet
                // registered.
                ReinitializeEngineIfNewPort(prototype.Port);
                return CreateBundleIfNotExist(prototype);
            }
        }

        private static MonSnmpTrapBundle CreateBundleIfNotExist(IMonCommonSnmpDevice prot)
        {
            // Host is not part of the match, so prototypes with the same port and community share
            // one bundle, which keeps the host of the prototype that created it.
            var key = _bundels.Keys.FirstOrDefault(x => x.Port == prot.Port && x.Community == prot.Community);
            if (key != null)
            {
                _bundels[key]++;
                return key;
            }

            // A new bundle takes the traps its port's listener hands to the handlers.
            var bundle = new MonSnmpTrapBundle(_listeners[prot.Port], prot.Host, prot.Port, prot.Community, _handlers);
            _bundels.Add(bundle, 1);
            // A new port starts at 0 here and becomes 1 with its first bundle.
            _ports[prot.Port]++;
            return bundle;
        }

        private static void ReinitializeEngineIfNewPort(int port)
        {
            if (_ports.ContainsKey(port))
                return;

            // Each message goes through the pipeline (membership, then the handler for its
            // version and type); an inform gets its response back.
            _listeners.Add(port, new MonUdpListener(port, (data, size, sender) =>
            {
                var messages = MessageFactory.ParseMessages(data, 0, size, new UserRegistry());
                // Only the first parsed message is processed; with none, or when the pipeline
                // gives no response, the callback returns null.
                return messages.Count == 0 ? null : _pipelineFactory.Process(messages[0], sender)?.ToBytes();
            }));
            _ports.Add(port, 0);
        }

        internal static void HandleDisconnectedBundle(MonSnmpTrapBundle driver)
        {
            lock (_locker)
            {
                RemoveBundleIfNotUse(driver);
                // The bundle is released first, so the port check sees whether any other bundle
                // still uses the port.
                RemovePortIfNotUse(driver.Port);
            }
        }

        private static void RemovePortIfNotUse(int port)
        {
            // The listener stops with the last bundle on its port.
            if (_ports.ContainsKey(port) && !_bundels.Keys.Any(x => x.Port == port))
            {
                _listeners[port].Dispose();
                _listeners.Remove(port);
                _ports.Remove(port);
            }
        }


        private static void RemoveBundleIfNotUse(MonSnmpTrapBundle driver)
        {
            // A bundle not found here changes nothing, but the port is still checked afterwards.
            var key = _bundels.Keys.FirstOrDefault(x => x.Port == driver.Port && x.Community == driver.Community);
            if (key != null)
            {
                _bundels[key]--;
                // Example: two devices on port 162 with the same community hold a count of 2, and
                // the bundle is unsubscribed and dropped only after the second disconnect.
                if (_bundels[key] == 0)
                {
                    key.Unsubscribe();
                    _bundels.Remove(key);
                }
            }
        }
    }
}
