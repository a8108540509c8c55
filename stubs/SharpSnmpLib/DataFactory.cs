// Small working replacement for Lextm.SharpSnmpLib (no registry serves it), written for this
// project from its callers in Briretec.Mos.Devices.Runtime (Snmp).
using System.Collections.Generic;

namespace Lextm.SharpSnmpLib
{
    /// <summary>
    /// Decodes BER data into SNMP values and PDUs.
    /// </summary>
    internal static class DataFactory
    {
        public static ISnmpData Read(byte[] data, ref int index, int end)
        {
            var content = Ber.Read(data, ref index, end, out var tag);
            return Create(tag, content);
        }

        public static ISnmpData Create(int tag, byte[] content)
        {
            switch ((SnmpType)tag)
            {
                case SnmpType.Integer32: return new Integer32((int)Ber.ToSigned(content));
                case SnmpType.OctetString: return new OctetString(content);
                case SnmpType.Null: return new Null();
                case SnmpType.ObjectIdentifier: return ObjectIdentifier.Decode(content);
                case SnmpType.Sequence: return new Sequence(ReadAll(content));
                case SnmpType.IPAddress: return new IP(content);
                case SnmpType.Counter32: return new Counter32((uint)Ber.ToUnsigned(content));
                case SnmpType.Gauge32: return new Gauge32((uint)Ber.ToUnsigned(content));
                case SnmpType.TimeTicks: return new TimeTicks((uint)Ber.ToUnsigned(content));
                case SnmpType.Opaque: return new Opaque(content);
                case SnmpType.Counter64: return new Counter64(Ber.ToUnsigned(content));
                case SnmpType.NoSuchObject: return new NoSuchObject();
                case SnmpType.NoSuchInstance: return new NoSuchInstance();
                case SnmpType.EndOfMibView: return new EndOfMibView();
                case SnmpType.GetRequestPdu: return new GetRequestPdu(content);
                case SnmpType.GetNextRequestPdu: return new GetNextRequestPdu(content);
                case SnmpType.ResponsePdu: return new ResponsePdu(content);
                case SnmpType.SetRequestPdu: return new SetRequestPdu(content);
                case SnmpType.TrapV1Pdu: return new TrapV1Pdu(content);
                case SnmpType.GetBulkRequestPdu: return new GetBulkRequestPdu(content);
                case SnmpType.InformRequestPdu: return new InformRequestPdu(content);
                case SnmpType.TrapV2Pdu: return new TrapV2Pdu(content);
                case SnmpType.ReportPdu: return new ReportPdu(content);
                default: return new MalformedPdu(tag, content);
            }
        }

        public static List<ISnmpData> ReadAll(byte[] content)
        {
            var items = new List<ISnmpData>();
            var index = 0;
            while (index < content.Length)
                items.Add(Read(content, ref index, content.Length));
            return items;
        }
    }
}
