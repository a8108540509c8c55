/*
 * Template for a trap data address that adds a trap version and a variable index to the OID and
 * data type handled by MonSnmpDataAddressPrototype. It can be built from an existing
 * MonSnmpTrapDataAddress, from parsed values as MonSnmpTrapDataAddressParser does, or by Json.NET
 * deserialization. CreateObject makes the address and attaches it to its owning tag, and Fill
 * copies the trap fields onto it. Hashing and equality include both trap fields, so prototypes
 * that differ only in version or index are not equal.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Snmp.Validation;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Briretec.Mos.Devices.Snmp.Addresses
{
    public class MonSnmpTrapDataAddressPrototype : MonSnmpDataAddressPrototype<MonSnmpTrapDataAddress>, IMonCommonSnmpTrapDataAddress
    {
        #region Construction

        internal MonSnmpTrapDataAddressPrototype(MonSnmpTrapDataAddress original, MonPrototypeSettings settings) : base(original, settings)
        {
            Version = original.Version;
            VariableIndex = original.VariableIndex;
        }

        /// <summary>
        /// Prototypes built this way have no child prototypes.
        /// </summary>
        public MonSnmpTrapDataAddressPrototype(MonPrototypeSettings settings, uint[] oid, MonSnmpTrapVersion version, int variableIndex, MonDataType type) : base(oid, System.Array.Empty<IMonObjectPrototype>(), settings, type)
        {
            Version = version;
            VariableIndex = variableIndex;
        }

        /// <summary>
        /// Json.NET uses this constructor and then sets Version and VariableIndex through their
        /// public setters, because they are not constructor parameters.
        /// </summary>
        [JsonConstructor]
        private MonSnmpTrapDataAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType) : base(childPrototypes, settings, dataType) { }

        #endregion

        #region Protected Methods

        protected override MonSnmpTrapDataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var obj = new MonSnmpTrapDataAddress(owner.Context, options);
            // Registers the new address with its owning tag, passing this prototype's DataType.
            owner.SetDataAddressCore(obj, DataType);
            return obj;
        }

        protected override void Fill(MonSnmpTrapDataAddress newObject)
        {
            // The base class fills the shared parts first, then the two trap-specific values are
            // copied.
            base.Fill(newObject);
            newObject.Version = Version;
            newObject.VariableIndex = VariableIndex;
        }

        /// <summary>
        /// Adds the same two fields that EqualsCore compares, keeping hash codes consistent with
        /// equality.
        /// </summary>
        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            objects.Add(Version);
            objects.Add(VariableIndex);
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);

            // A prototype of any other type is never equal; the trigger is turned off and the
            // remaining checks are skipped.
            if (!(prot is MonSnmpTrapDataAddressPrototype snmpTrapDataAddress))
            {
                trigger.TurnOff();
                return;
            }

            trigger.TurnOffIf(() => Version != snmpTrapDataAddress.Version);
            // OIDs are compared element by element through MonEqualityComparer rather than by
            // array reference.
            trigger.TurnOffIf(() => !_equalityComparer.Equals(Oid, snmpTrapDataAddress.Oid));
            trigger.TurnOffIf(() => VariableIndex != snmpTrapDataAddress.VariableIndex);
        }

        #endregion

        #region Public Properties

        [MonSnmpTrapVersionValidation]
        public MonSnmpTrapVersion Version { get; set; }

        [VariableIndexValidation]
        public int VariableIndex { get; set; }

        #endregion

        readonly MonSnmpUtils.MonEqualityComparer _equalityComparer = new MonSnmpUtils.MonEqualityComparer();
    }
}
