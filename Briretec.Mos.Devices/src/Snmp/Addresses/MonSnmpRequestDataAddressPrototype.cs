/*
 * Concrete prototype for SNMP request addresses. Its constructors chain down to defaults.
 * EqualsCore adds an OID check on top of the base comparison. CreateObject builds the request
 * address and attaches it to its owning tag with this prototype's data type.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;
using System;

namespace Briretec.Mos.Devices.Snmp.Addresses
{
    public class MonSnmpRequestDataAddressPrototype : MonSnmpDataAddressPrototype<MonSnmpRequestDataAddress>, IMonCommonSnmpRequestDataAddress
    {
        private readonly MonSnmpUtils.MonEqualityComparer _equalityComparer = new MonSnmpUtils.MonEqualityComparer();

        internal MonSnmpRequestDataAddressPrototype(MonSnmpRequestDataAddress original, MonPrototypeSettings settings) : base(original, settings)
        {
        }

        public MonSnmpRequestDataAddressPrototype(MonPrototypeSettings settings, uint[] oid, MonDataType dataType) : base(oid, Array.Empty<IMonObjectPrototype>(), settings, dataType)
        {
        }

        /// <summary>
        /// Without a data type, the prototype uses String for the OID.
        /// </summary>
        public MonSnmpRequestDataAddressPrototype(MonPrototypeSettings settings, uint[] oid) : this(settings, oid, MonDataType.String)
        {
        }

        /// <summary>
        /// Without an OID, a fixed default OID is used, and then String as above.
        /// </summary>
        public MonSnmpRequestDataAddressPrototype(MonPrototypeSettings settings) : this(settings, new uint[] { 1, 3, 6, 1, 2, 1, 1, 1, 0 })
        {
        }

        /// <summary>
        /// Deserialization entry point. Its body leaves Oid at the base class default.
        /// </summary>
        [JsonConstructor]
        private MonSnmpRequestDataAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType) : base(childPrototypes, settings, dataType)
        {
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // A prototype of any other type never counts as equal: the trigger is turned off and
            // the OIDs are not compared.
            if (!(prot is MonSnmpRequestDataAddressPrototype snmpDataAddress))
            {
                trigger.TurnOff();
                return;
            }

            // Turns the trigger off when the OID equality comparer finds the arrays different;
            // otherwise the base result stands.
            trigger.TurnOffIf(() => !_equalityComparer.Equals(Oid, snmpDataAddress.Oid));
        }

        protected override MonSnmpRequestDataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var result = new MonSnmpRequestDataAddress(owner.Context, options);
            // The address constructor takes no data type, so the data type reaches the new address
            // through this call on the owner.
            owner.SetDataAddressCore(result, this.DataType);
            return result;
        }
    }
}
