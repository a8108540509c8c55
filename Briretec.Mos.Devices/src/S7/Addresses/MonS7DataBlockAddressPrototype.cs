/*
 * Describes a data-block address before the object exists. It carries DbNumber next to the
 * settings and data type kept by its base class. CreateObject builds a MonS7DataBlockAddress in
 * the owner tag's context, and Fill copies DbNumber onto it. Hashing and equality both include
 * DbNumber, so prototypes that differ only in block number are not equal.
 */
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.Properties;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.S7.Addresses
{
    public class MonS7DataBlockAddressPrototype : MonS7DataAddressPrototype, IMonS7DataBlockAddress
    {
        internal MonS7DataBlockAddressPrototype(MonS7DataBlockAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
            DbNumber = original.DbNumber;
        }

        /// <summary>
        /// Used by the parser. It starts with no child prototypes and Word as data type, which the
        /// parser then replaces.
        /// </summary>
        public MonS7DataBlockAddressPrototype(MonPrototypeSettings settings)
            : base(new IMonObjectPrototype[0], settings, Core.DataTypes.MonDataType.Word)
        { }

        [JsonConstructor]
        private MonS7DataBlockAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, Core.DataTypes.MonDataType dataType)
            : base(childPrototypes, settings, dataType)
        { }

        /// <summary>
        /// The cast holds because CreateObject builds a MonS7DataBlockAddress.
        /// </summary>
        protected override void Fill(MonS7DataAddress newObject)
        {
            base.Fill(newObject);
            ((MonS7DataBlockAddress)newObject).DbNumber = DbNumber;
        }

        protected override MonS7DataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
        {
            var result = new MonS7DataBlockAddress(owner.Context, options);
            // Registers the new address on the owner tag with this prototype's data type.
            owner.SetDataAddressCore(result, DataType);
            return result;
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            objects.Add(DbNumber);
        }

        /// <summary>
        /// A prototype of any other class is never equal. Otherwise DbNumber must match, just as
        /// GetHashCodeCore includes it.
        /// </summary>
        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            var s7DbDataAddress = prot as MonS7DataBlockAddressPrototype;

            if (s7DbDataAddress == null)
            {
                trigger.TurnOff();
                return;
            }

            trigger.TurnOffIf(() => DbNumber != s7DbDataAddress.DbNumber);
        }

        /// <summary>
        /// The default of 1 matches MonS7DataBlockAddress, so a new prototype and a new address
        /// start on the same block.
        /// </summary>
        private ushort _dbNumber = 1;

        [MonIntGreaterThanValidation(FieldName = "DB Number", Second = 1)]
        public ushort DbNumber
        {
            get { return _dbNumber; }
            set { _dbNumber = value; }
        }
    }
}
