/*
 * Identifies an object by a pair: a non-empty GUID naming the creating context, and a serial
 * number that is never UNDEFINED. Stamps compare, hash and sort on both parts, GUID first. A stamp
 * is made from a transaction's context uid and next serial, or read back from base64 of 24 bytes
 * (16 GUID bytes, then 8 serial bytes). A static table assigns fixed negative serials to
 * predefined identifiers.
 */
using System;
using System.Globalization;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.ServerManagement;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Newtonsoft.Json;
using Org.BouncyCastle.Utilities.Encoders;
namespace Briretec.Mos.Core.ObjectModel
{
    public class MonObjectStamp : IEquatable<MonObjectStamp>, IComparable<MonObjectStamp>
    {
        public const long UNDEFINED = -1L;
        public const long INITIAL = 0L;
        /// <summary>
        /// Maps the text or base64 identifiers of the built-in managers, the OPC UA security
        /// policies, the super user, its role and the user-plus-role concatenation to fixed serials
        /// -101 through -115, all below UNDEFINED (-1) and INITIAL (0).
        /// </summary>
        public static readonly MonTwoWayDictionary<string, long> PredefinedSerialNumbers;
        public static readonly MonObjectStamp Fiction;
        static MonObjectStamp()
        {
            // A shared stamp built from a fixed non-empty GUID and serial 1.
            Fiction = new MonObjectStamp(Guid.Parse("15E43D62-E3DE-4C43-924F-CDF4ACFF8BF2"), 1L);
            PredefinedSerialNumbers = new MonTwoWayDictionary<string, long>();
            PredefinedSerialNumbers.Add(MonDeviceManager.DeviceManagerId.Text, -101L);
            PredefinedSerialNumbers.Add(MonOpcUaManager.OpcUaManagerId.Text, -102L);
            PredefinedSerialNumbers.Add(MonScriptManager.ScriptManagerId.Text, -103L);
            PredefinedSerialNumbers.Add(MonSecurityManager.SecurityManagerId.Text, -104L);
            PredefinedSerialNumbers.Add(MonServerManager.MonServerManagerId.Text, -105L);
            PredefinedSerialNumbers.Add(MonStoreManager.StoreManagerId.Text, -106L);
            PredefinedSerialNumbers.Add(MonTagManager.TagsManagerId.Text, -107L);
            PredefinedSerialNumbers.Add(MonTimeSeriesManager.TimeSeriesManagerId.Text, -108L);
            PredefinedSerialNumbers.Add(MonOpcUaSecurityPolicy.SecurityPolicyNoneId.ToBase64(), -109L);
            PredefinedSerialNumbers.Add(MonOpcUaSecurityPolicy.SecurityPolicyBasic128Rsa15Id.ToBase64(), -110L);
            PredefinedSerialNumbers.Add(MonOpcUaSecurityPolicy.SecurityPolicyBasic256Id.ToBase64(), -111L);
            PredefinedSerialNumbers.Add(MonOpcUaSecurityPolicy.SecurityPolicyBasic256Sha256Id.ToBase64(), -112L);
            PredefinedSerialNumbers.Add(MonUser.SuperUserId.Text, -113L);
            PredefinedSerialNumbers.Add(MonRole.SuperUserRoleId.Text, -114L);
            PredefinedSerialNumbers.Add(MonUser.SuperUserId.Text + MonRole.SuperUserRoleId.Text, -115L);
        }
        /// <summary>
        /// Json.NET also deserializes through this constructor, so a stored stamp with an empty
        /// GUID or a serial of -1 fails here with ArgumentOutOfRangeException. INITIAL (0) and
        /// other negative serials are accepted.
        /// </summary>
        [JsonConstructor]
        public MonObjectStamp(Guid uuid, long serialNumber)
        {
            if (uuid == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException("uuid");
            }
            Uuid = uuid;
            if (serialNumber == UNDEFINED)
            {
                throw new ArgumentOutOfRangeException("serialNumber");
            }
            SerialNumber = serialNumber;
        }
        public bool Equals(MonObjectStamp other)
        {
            // Null is never equal. The null test goes through operator==, which sees the null side
            // and uses object.Equals, so it does not recurse back here.
            return !(other == null) && (Uuid == other.Uuid && SerialNumber == other.SerialNumber);
        }
        public override bool Equals(object? obj)
        {
            MonObjectStamp monObjectStamp;
            return (monObjectStamp = (obj as MonObjectStamp)) != null && Equals(monObjectStamp);
        }
        public override int GetHashCode()
        {
            return HashCode.Combine<Guid, long>(Uuid, SerialNumber);
        }
        public static bool operator ==(MonObjectStamp? a, MonObjectStamp? b)
        {
            // With a null side, object.Equals returns true only when both are null.
            if (a is null || b is null)
            {
                return object.Equals(a, b);
            }
            return a.Equals(b);
        }
        public static bool operator !=(MonObjectStamp? a, MonObjectStamp? b)
        {
            if (a is null || b is null)
            {
                return !object.Equals(a, b);
            }
            return !a.Equals(b);
        }
        public int CompareTo(MonObjectStamp other)
        {
            // Equal stamps return 0 at once, and a non-null stamp sorts after null.
            if (this == other)
            {
                return 0;
            }
            if (other == null)
            {
                return 1;
            }
            // The GUID decides first, so (g, 5) sorts before (g, 7), but a stamp with a smaller
            // GUID precedes both whatever its serial.
            int num = Uuid.CompareTo(other.Uuid);
            if (num != 0)
            {
                return num;
            }
            return SerialNumber.CompareTo(other.SerialNumber);
        }
        public bool IsCreator([NotNull] IMonContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            // True when the stamp's GUID equals the context's uid.
            return Uuid == context.GetUid();
        }
        public static MonObjectStamp Generate([NotNull] MonTransaction transaction)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException("transaction");
            }
            // The GUID comes from the transaction descriptor and the serial from
            // GetNextSerialNumber; the constructor still rejects an empty uid or a serial of -1.
            Guid contextUid = transaction.Descriptor.ContextUid;
            long nextSerialNumber = transaction.GetNextSerialNumber();
            return new MonObjectStamp(contextUid, nextSerialNumber);
        }
        public static MonObjectStamp FromBase64(string base64)
        {
            byte[] array = Base64.Decode(base64);
            // Reads the layout GetBytes writes: bytes 0–15 are the GUID and bytes 16–23 the
            // serial, in the platform's byte order. Input shorter than 24 bytes makes AsSpan
            // throw, and extra bytes are ignored.
            return new MonObjectStamp(new Guid(array.AsSpan<byte>(0, 16)), BitConverter.ToInt64(array.AsSpan<byte>(16, 8)));
        }
        private static byte[] GetBytes(Guid contextIdentifier, long subjectSerialNumber)
        {
            // Guid.ToByteArray yields 16 bytes and BitConverter.GetBytes of a long yields 8, so
            // the result is always 24 bytes with the GUID first.
            byte[] array = contextIdentifier.ToByteArray();
            byte[] bytes = BitConverter.GetBytes(subjectSerialNumber);
            byte[] array2 = new byte[array.Length + bytes.Length];
            Buffer.BlockCopy(array, 0, array2, 0, array.Length);
            Buffer.BlockCopy(bytes, 0, array2, array.Length, bytes.Length);
            return array2;
        }
        public byte[] GetBytes()
        {
            return GetBytes(Uuid, SerialNumber);
        }
        public static string ToBase64(Guid uuid, long serialNumber)
        {
            if (uuid == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException("uuid");
            }
            // Repeats the constructor's checks, since this static overload can run without a stamp
            // instance.
            if (serialNumber == -1L)
            {
                throw new ArgumentOutOfRangeException("serialNumber");
            }
            return Base64.ToBase64String(GetBytes(uuid, serialNumber));
        }
        public string ToBase64()
        {
            return ToBase64(Uuid, SerialNumber);
        }
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(uuid = {0}, sn = {1})", Uuid, SerialNumber);
        }
        /// <summary>
        /// The text form of the stamp (its base64), which identifies the stamp.
        /// </summary>
        public string Thumbprint => ToBase64();
        /// <summary>
        /// Set only in the constructor and never Guid.Empty.
        /// </summary>
        public Guid Uuid { get; }
        public long SerialNumber { get; }
    }
}
