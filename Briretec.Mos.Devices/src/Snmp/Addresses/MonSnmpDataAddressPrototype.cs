/*
 * Prototype counterpart of an SNMP data address. It carries an OID and a data type, and copies the
 * OID from an existing address when built from one. Fill writes the OID back into a new address.
 * The OID elements feed the hash, and the prototype advertises online and offline reads and every
 * write mode.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Snmp.Validation;
using System.Collections.Generic;

namespace Briretec.Mos.Devices.Snmp.Addresses
{
    public abstract class MonSnmpDataAddressPrototype<TSnmpDataAddress> : MonDataAddressPrototype<TSnmpDataAddress>, IMonCommonSnmpDataAddress
        where TSnmpDataAddress : IMonCommonSnmpDataAddress, IMonDataAddressBase
    {
        private uint[] _oid = MonSnmpUtils.DefaultOid;

        protected MonSnmpDataAddressPrototype(TSnmpDataAddress original, MonPrototypeSettings settings) : base(original, settings)
        {
            // Takes the OID from the source address once the base constructor has run.
            Oid = original.Oid;
        }

        #region Initialization

        protected MonSnmpDataAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType) : base(childPrototypes, settings, dataType)
        {
        }

        /// <summary>
        /// Runs the three-argument constructor first, then replaces the default OID with the given
        /// one.
        /// </summary>
        protected MonSnmpDataAddressPrototype(uint[] oid, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType) : this(childPrototypes, settings, dataType)
        {
            Oid = oid;
        }

        #endregion

        #region CopiedProperties

        protected override void Fill(TSnmpDataAddress newObject)
        {
            base.Fill(newObject);
            // Assigns the same array instance, so the new address and this prototype share one OID
            // array.
            newObject.Oid = Oid;
        }

        #endregion

        #region ForEquals

        protected override void GetHashCodeCore(IList<object> objects)
        {
            // Each OID element is added on its own, so the hash follows the array's contents. For
            // example, {1,3,6} adds 1, 3 and 6 before the base values.
            foreach (var value in Oid)
                objects.Add(value);
            base.GetHashCodeCore(objects);
        }

        #endregion

        #region Overrides

        public override string ToString() => MonSnmpUtils.GetDisplayText(this);

        #endregion

        #region Properties
        [MonSnmpDataTypeValidation]
        public override MonDataType DataType
        {
            get => base.DataType;
            set => base.DataType = value;
        }

        [MonSnmpOidValidation(FieldName = "Oid")]
        public uint[] Oid
        {
            get => _oid;
            set => _oid = value;
        }

        #endregion

        #region Data Addresses

        public override MonAddressReadModes SupportedReadModes => MonAddressReadModes.Online | MonAddressReadModes.Offline;

        /// <summary>
        /// ~0 sets every bit, so every write mode flag is advertised.
        /// </summary>
        public override MonAddressWriteModes SupportedWriteModes => (MonAddressWriteModes)~0;

        #endregion
    }
}
