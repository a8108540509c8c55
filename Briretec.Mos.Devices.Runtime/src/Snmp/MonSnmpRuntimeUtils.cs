/*
 * Conversion helpers between SharpSnmpLib data and the platform's value model. Received variables
 * become raw value states through GetBytes, values to be written become SNMP data through
 * GetSnmpValue, and InvokeRequestAsync performs one request/response exchange over a connector and
 * validates the reply. SNMP error codes map to value statuses, and a comparer orders object
 * identifiers by their numeric form.
 */
using Lextm.SharpSnmpLib;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Devices.Runtime.Socket;
using Briretec.Mos.Devices.Snmp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;

namespace Briretec.Mos.Devices.Runtime.Snmp
{
    public static class MonSnmpRuntimeUtils
    {
        /// <summary>
        /// This separator goes between byte pairs when an octet string is rendered as hex.
        /// </summary>
        public const string WORDS_DELIMITER = " ";

        /// <summary>
        /// The mapping is by enum member name. The TryParse result is ignored, so a name with no
        /// VersionCode match yields default(VersionCode), the value 0.
        /// </summary>
        public static VersionCode GetSnmpVersion(MonSnmpVersion monsnmpversion)
        {
            Enum.TryParse(monsnmpversion.ToString(), out VersionCode version);
            return version;
        }
        /// <summary>
        /// The value state of a received variable. A missing variable or a NoSuchObject or
        /// NoSuchInstance answer marks only its address bad; a value that doesn't convert to the
        /// data type is a type mismatch.
        /// </summary>
        public static MonRawValueState GetValueState(ISnmpData variable, MonDataType dataType, DateTime utcTime)
        {
            if (variable == null || variable.TypeCode == SnmpType.NoSuchObject || variable.TypeCode == SnmpType.NoSuchInstance)
            {
                // The status is cast through unchecked so the conversion cannot raise an overflow
                // even in a checked context.
                return MonRawValueState.FromType(dataType, unchecked((MonRuntimeValueStatus)MonValueStatus.BadInvalidArgument), utcTime, null);
            }

            try
            {
                // Every exception from GetBytes falls into the catch below and becomes
                // BadTypeMismatch with the exception attached. That includes ArgumentException for
                // PDUs, NotSupportedException for Sequence and conversion errors from targetType.
                var bytes = GetBytes(variable, dataType);
                return MonRawValueState.CreateFromBytes(dataType, bytes, (MonRuntimeValueStatus)MonValueStatus.Good, utcTime, null);
            }
            catch (Exception ex)
            {
                return MonRawValueState.FromType(dataType, unchecked((MonRuntimeValueStatus)MonValueStatus.BadTypeMismatch), utcTime, ex);
            }
        }
        /// <summary>
        /// Converts by runtime type. Counters, gauges, integers and time ticks go through their
        /// .NET numeric value, while OIDs and octet strings go through text. PDUs and exception
        /// markers throw, and null data throws NotSupportedException.
        /// </summary>
        public static byte[] GetBytes(ISnmpData data, MonDataType targetType)
        {
            if (data != null)
            {
                switch (data)
                {
                    case Counter32 c32:
                        return targetType.GetBytes(c32.ToUInt32());
                    case Counter64 c64:
                        return targetType.GetBytes(c64.ToUInt64());
                    case EndOfMibView v:
                        throw new ArgumentException(nameof(data));
                    case Gauge32 g32:
                        return targetType.GetBytes(g32.ToUInt32());
                    // The specific PDU cases come before the catch-all ISnmpPdu case because the
                    // broader pattern would otherwise subsume them.
                    case GetBulkRequestPdu bulkRequestPdu:
                        throw new ArgumentException(nameof(data));
                    case GetNextRequestPdu getNextRequestPdu:
                        throw new ArgumentException(nameof(data));
                    case GetRequestPdu getRequestPdu:
                        throw new ArgumentException(nameof(data));
                    case InformRequestPdu informRequestPdu:
                        throw new ArgumentException(nameof(data));
                    case Integer32 i32:
                        return targetType.GetBytes(i32.ToInt32());
                    case IP ip:
                        return targetType.GetBytes(ip);
                    case MalformedPdu malformedPdu:
                        throw new ArgumentException(nameof(data));
                    case ReportPdu reportPdu:
                        throw new ArgumentException(nameof(data));
                    case ResponsePdu responsePdu:
                        throw new ArgumentException(nameof(data));
                    case SetRequestPdu setRequestPdu:
                        throw new ArgumentException(nameof(data));
                    case TrapV1Pdu trapV1Pdu:
                        throw new ArgumentException(nameof(data));
                    case TrapV2Pdu trapV2Pdu:
                        throw new ArgumentException(nameof(data));
                    case ISnmpPdu _:
                        throw new ArgumentException(nameof(data));
                    // GetValueState filters these two markers out beforehand, so they reach this
                    // point only when GetBytes is called directly.
                    case NoSuchInstance noSuchInstance:
                        throw new ArgumentException(nameof(data));
                    case NoSuchObject noSuchObject:
                        throw new ArgumentException(nameof(data));
                    case Null _:
                        throw new ArgumentException(nameof(data));
                    case ObjectIdentifier objectIdentifier:
                        return targetType.GetBytes(objectIdentifier.ToString());
                    case OctetString octetString:
                        // For a non-string target, the octet string's text is parsed by the target
                        // data type.
                        if (targetType != MonDataType.String)
                            return targetType.GetBytes(octetString.ToString());
                        {
                            // Any control character makes the text unsafe to show, so the raw
                            // bytes are rendered as hex. For a hex text of 0A1B2C the loop appends
                            // a space after indexes 1 and 3 but not after the last index 5, giving
                            // "0A 1B 2C".
                            if (octetString.ToString().ToCharArray().Any(x => char.IsControl(x)))
                            {

                                var result = string.Empty;
                                var text = octetString.ToHexString();
                                for (int i = 0; i < text.Length; i++)
                                {
                                    result += text[i];
                                    if (i % 2 == 1 && i < text.Length - 1)
                                    {
                                        result += WORDS_DELIMITER;
                                    }
                                }
                                return MonDataType.String.GetBytes(result);
                            }
                            else
                            {
                                return MonDataType.String.GetBytes(octetString.ToString());
                            }
                        }
                    case Opaque _:
                        throw new ArgumentException();
                    case Sequence _:
                        throw new NotSupportedException();
                    case TimeTicks timeTicks:
                        // Numeric targets receive the raw tick count; any other target receives
                        // the TimeTicks text form.
                        if (targetType.IsNumberOrNumericArray)
                            return targetType.GetBytes(timeTicks.ToUInt32());
                        return targetType.GetBytes(timeTicks.ToString());
                    default:
                        // Any other ISnmpData type ends here.
                        throw new ArgumentOutOfRangeException(nameof(data));
                }
            }
            throw new NotSupportedException();
        }
        /// <summary>
        /// This is the write-direction counterpart of GetBytes. Each Convert call throws on values
        /// that cannot be converted or that fall out of range.
        /// </summary>
        public static ISnmpData GetSnmpValue(SnmpType type, object value)
        {
            if (type == SnmpType.Integer32)
            {
                return new Integer32(Convert.ToInt32(value));
            }
            if (type == SnmpType.Counter32)
            {
                return new Counter32(Convert.ToUInt32(value));
            }
            if (type == SnmpType.Gauge32)
            {
                return new Gauge32(Convert.ToUInt32(value));
            }
            if (type == SnmpType.Unsigned32)
            {
                // Unsigned32 is built as a Gauge32.
                return new Gauge32(Convert.ToUInt32(value));
            }
            if (type == SnmpType.TimeTicks)
            {
                if (value is string s)
                {
                    // The TryParse result is ignored, so an unparsable string leaves ts at
                    // TimeSpan.Zero and sends zero ticks.
                    TimeSpan.TryParse(s, out var ts);
                    return new TimeTicks(ts);
                }
                // Numeric input is read as a raw tick count (hundredths of a second).
                return new TimeTicks(Convert.ToUInt32(value));
            }
            if (type == SnmpType.Counter64)
            {
                return new Counter64(Convert.ToUInt64(value));
            }
            if (type == SnmpType.IPAddress)
            {
                return new IP(Convert.ToString(value));
            }
            if (type == SnmpType.OctetString)
            {
                return new OctetString(Convert.ToString(value));
            }
            // Every other type, for example ObjectIdentifier or Opaque, throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Performs exactly one send and one receive on the connector, with no wait other than the
        /// cancellation token. The reply must be a response or report PDU, carry the request's
        /// message id and have error status 0; otherwise an exception is thrown. A reply to an
        /// earlier request therefore fails rather than being skipped.
        /// </summary>
        public static async Task<IList<Variable>> InvokeRequestAsync(this ISnmpMessage request, MonUpdConnector connector, CancellationToken cancellationToken)
        {
            // A fresh, empty user registry is used for parsing each reply.
            var users = new UserRegistry();
            var data = request.ToBytes();
            await connector.SendAsync(data, data.Length, cancellationToken).ConfigureAwait(false);
            var result = await connector.ReceiveMessageAsync(false, cancellationToken).ConfigureAwait(false);
            var size = result.Size;
            // Only the first parsed message is used; an empty parse result makes the indexer
            // throw.
            var reply = MessageFactory.ParseMessages(result.Data, 0, size, users)[0];
            var code = reply.TypeCode();
            if (code != SnmpType.ResponsePdu && code != SnmpType.ReportPdu)
                throw OperationException.Create(string.Format(CultureInfo.InvariantCulture, "Wrong response type: {0}", code), connector.Binding.Address);
            var requestID = request.MessageId();
            var responseId = reply.MessageId();
            if (responseId != requestID)
                throw OperationException.Create(string.Format(CultureInfo.InvariantCulture, "Wrong response sequence: expected {0}, received {1}", requestID, responseId), connector.Binding.Address);
            var pdu = reply.Pdu();
            if (pdu.ErrorStatus.ToInt32() != 0)
                throw ErrorException.Create("Error in response", connector.Binding.Address, reply);
            return pdu.Variables;

        }

        /// <summary>
        /// Groups SNMP error codes into value statuses: value errors become a type mismatch,
        /// read-only codes become not writable, access and authorization errors become access
        /// denied, and every unlisted code becomes Bad.
        /// </summary>
        public static MonValueStatus ToOpcUaStatus(this ErrorCode errorCode)
        {
            switch (errorCode)
            {
                case ErrorCode.NoError:
                    return MonValueStatus.Ok;
                case ErrorCode.NoSuchName:
                    return MonValueStatus.BadNodeIdUnknown;
                case ErrorCode.BadValue:
                case ErrorCode.WrongValue:
                case ErrorCode.InconsistentValue:
                    return MonValueStatus.BadTypeMismatch;
                case ErrorCode.ReadOnly:
                case ErrorCode.NotWritable:
                    return MonValueStatus.BadNotWritable;
                case ErrorCode.NoAccess:
                case ErrorCode.AuthorizationError:
                    return MonValueStatus.BadUserAccessDenied;
                default:
                    return MonValueStatus.Bad;
            }
        }

        public class MonSnmpOidComparer : IComparer<ObjectIdentifier>
        {
            /// <summary>
            /// Nulls sort before any OID. Two non-null OIDs are ordered by what the shared
            /// MonSnmpComparer returns for their numeric arrays.
            /// </summary>
            public int Compare(ObjectIdentifier x, ObjectIdentifier y)
            {
                if (x == null && y == null) return 0;
                if (x == null) return -1;
                if (y == null) return 1;

                return _comparer.Compare(x.ToNumerical(), y.ToNumerical());
            }

            private readonly Briretec.Mos.Devices.Snmp.Addresses.MonSnmpUtils.MonSnmpComparer _comparer = new Briretec.Mos.Devices.Snmp.Addresses.MonSnmpUtils.MonSnmpComparer();

        }
    }
}
