// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System;
using System.Collections.Generic;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>
    /// Parses received datagrams into messages.
    /// </summary>
    public static class MessageFactory
    {
        /// <summary>
        /// Parses every message in buffer[index .. index + length). Only v1 and v2c messages are
        /// read; the user registry matters for v3 only.
        /// </summary>
        public static IList<ISnmpMessage> ParseMessages(byte[] buffer, int index, int length, UserRegistry registry)
        {
            if (buffer == null)
                throw new ArgumentNullException(nameof(buffer));
            if (registry == null)
                throw new ArgumentNullException(nameof(registry));

            var end = index + length;
            var messages = new List<ISnmpMessage>();
            while (index < end)
            {
                var content = Ber.Read(buffer, ref index, end, out var tag);
                if (tag != (int)SnmpType.Sequence)
                    throw new SnmpException("An SNMP message is a SEQUENCE.");
                messages.Add(Parse(content));
            }

            return messages;
        }

        private static ISnmpMessage Parse(byte[] content)
        {
            var items = DataFactory.ReadAll(content);
            if (items.Count < 1 || !(items[0] is Integer32 versionNumber))
                throw new SnmpException("Message holds no version.");

            var version = (VersionCode)versionNumber.ToInt32();
            if (version != VersionCode.V1 && version != VersionCode.V2)
                throw new SnmpException($"SNMP version {versionNumber} is not supported.");
            if (items.Count != 3 || !(items[1] is OctetString community))
                throw new SnmpException("Malformed community message.");

            switch (items[2])
            {
                case GetRequestPdu get: return new GetRequestMessage(version, community, get);
                case SetRequestPdu set: return new SetRequestMessage(version, community, set);
                case ResponsePdu response: return new ResponseMessage(version, community, response);
                case TrapV1Pdu trap1: return new TrapV1Message(version, community, trap1);
                case TrapV2Pdu trap2: return new TrapV2Message(version, community, trap2);
                case InformRequestPdu inform: return new InformRequestMessage(version, community, inform);
                default: throw new SnmpException($"Unsupported PDU type {items[2].TypeCode}.");
            }
        }
    }
}
