// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Linq;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>
    /// Maps versions ("v1", "v2,v3", "*") and a command ("TRAPV1", "TRAPV2", "INFORM", "GET", "SET",
    /// "*") to a handler.
    /// </summary>
    public sealed class HandlerMapping
    {
        private readonly string[] _versions;
        private readonly string _command;

        public HandlerMapping(string version, string command, IMessageHandler handler)
        {
            _versions = (version ?? throw new ArgumentNullException(nameof(version)))
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim().ToUpperInvariant()).ToArray();
            _command = (command ?? throw new ArgumentNullException(nameof(command))).Trim().ToUpperInvariant();
            Handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        public IMessageHandler Handler { get; }

        public bool CanHandle(ISnmpMessage message)
        {
            var version = message.Version == VersionCode.V1 ? "V1" : message.Version == VersionCode.V2 ? "V2" : "V3";
            return (_versions.Contains("*") || _versions.Contains(version)) &&
                   (_command == "*" || _command == CommandOf(message.TypeCode()));
        }

        private static string CommandOf(SnmpType type)
        {
            switch (type)
            {
                case SnmpType.GetRequestPdu: return "GET";
                case SnmpType.GetNextRequestPdu: return "GETNEXT";
                case SnmpType.GetBulkRequestPdu: return "GETBULK";
                case SnmpType.SetRequestPdu: return "SET";
                case SnmpType.TrapV1Pdu: return "TRAPV1";
                case SnmpType.TrapV2Pdu: return "TRAPV2";
                case SnmpType.InformRequestPdu: return "INFORM";
                default: return type.ToString().ToUpperInvariant();
            }
        }
    }
}
