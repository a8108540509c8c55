/*
 * Common base for database connector drivers, plus the item type they buffer for values that
 * arrive on their own. A driver is bound to its owning runtime device, from which concrete drivers
 * look up the channel settings. Each driver must provide a reader for columnar addresses and an
 * asynchronous write of a prepared command. SetupOdbcType is a shared helper that gives ODBC
 * parameters an explicit type based on the CLR type of their value.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    /// <summary>
    /// Scan buffer item that pairs a variable address with a value and the time it arrived.
    /// </summary>
    public class MonUnsolicitedVariable : MonScanBufferItem
    {
        public MonUnsolicitedVariable(
            DateTime arrivalTime, IMonVariableAddressPrototype variable, object value)
            : base(arrivalTime)
        {
            Value = value;
            // The variable is required, and null throws ArgumentNullException; the value itself
            // may be null.
            Variable = variable ?? throw new ArgumentNullException(nameof(variable));
        }

        public object Value { get; }
        public IMonVariableAddressPrototype Variable { get; }
    }

    public abstract class MonDbConnectorDriverBase : MonDriverBundle<MonUnsolicitedVariable>
    {
        /// <summary>
        /// The runtime device this driver works for; the concrete drivers read their channel
        /// prototype through it on each call.
        /// </summary>
        protected IMonRuntimeDeviceBase Owner { get; }

        protected MonDbConnectorDriverBase(IMonRuntimeDeviceBase owner)
        {
            Owner = owner;
        }

        public static void SetupOdbcType(OdbcParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // The type is chosen by the runtime type of the value. Unsigned integers map to the
            // signed ODBC type of the same width (ulong to BigInt, uint to Int, ushort to
            // SmallInt), and sbyte shares TinyInt with byte. Strings, null values and any type not
            // listed leave OdbcType untouched, so the provider infers the type from the value.
            switch (parameter.Value)
            {
                case long _:
                case ulong _:
                    parameter.OdbcType = OdbcType.BigInt;
                    break;
                case byte[] _:
                    parameter.OdbcType = OdbcType.Binary;
                    break;
                case bool _:
                    parameter.OdbcType = OdbcType.Bit;
                    break;
                case string _:
                    break;
                case DateTime _:
                    parameter.OdbcType = OdbcType.DateTime;
                    break;
                case decimal _:
                    parameter.OdbcType = OdbcType.Decimal;
                    break;
                case double _:
                    parameter.OdbcType = OdbcType.Double;
                    break;
                case int _:
                case uint _:
                    parameter.OdbcType = OdbcType.Int;
                    break;
                case float _:
                    parameter.OdbcType = OdbcType.Real;
                    break;
                case Guid _:
                    parameter.OdbcType = OdbcType.UniqueIdentifier;
                    break;
                case short _:
                case ushort _:
                    parameter.OdbcType = OdbcType.SmallInt;
                    break;
                case byte _:
                case sbyte _:
                    parameter.OdbcType = OdbcType.TinyInt;
                    break;
                default:
                    break;
            }
        }

        public abstract IMonDataReader<THandle> GetReader<THandle>(
            IMonAbstractRequesterPrototype prototype,
            IEnumerable<(IMonColumnarAddressPrototype Address, THandle Handle)> source,
            IEnumerable<string> keyNames,
            IEnumerable<string> fieldNames,
            int timeoutMillis);

        public abstract Task WriteDataAsync(
            MonQueryOptionsBase options,
            StringBuilder commandText,
            IEnumerable<IMonTemplateOutputParameter> outputParameters,
            int timeoutMillis,
            CancellationToken cancellationToken);
    }
}
