/*
 * Abstract editable prototype of an S7 data address that adds a bit index to the byte-block start
 * address, data type and element count, and offers on-demand or on-change reads and on-demand
 * writes. Fill copies these four values onto the MonS7DataAddress being built, and the copying
 * constructor takes the bit index back from an existing address. Equality and hashing count the
 * bit index only for Boolean data, and equality also requires the same concrete prototype class.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.S7.Validation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Briretec.Mos.Devices.S7.Addresses {
    public abstract class MonS7DataAddressPrototype : MonByteBlockDataAddressPrototype<MonS7DataAddress>, IMonS7DataAddress {

        #region Init
        /// <summary>
        /// Checked against 7 with Strict off; the value only matters when DataType is Boolean.
        /// </summary>
        [MonIntLessThanValidation(Second = 7, Strict = false, FieldName = "Bit index")]
        public uint BitIndex { get; set; }

        /// <summary>
        /// Each unit is a single byte.
        /// </summary>
        protected override ushort BytesPerUnit => 1;

        public override MonAddressReadModes SupportedReadModes => MonAddressReadModes.ReadOnDemand | MonAddressReadModes.SubscribeOnValueChange;

        public override MonAddressWriteModes SupportedWriteModes => MonAddressWriteModes.OnDemand;

        protected MonS7DataAddressPrototype(MonS7DataAddress original, MonPrototypeSettings settings) : base(original, settings) {
            this.BitIndex = original.BitIndex;
        }

        protected MonS7DataAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType) : base(childPrototypes, settings, dataType) {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs after base.Fill, so these four values replace anything the base put on the new
        /// object.
        /// </summary>
        protected override void Fill(MonS7DataAddress newObject) {
            base.Fill(newObject);

            newObject.StartAddress = this.StartAddress;
            newObject.DataType = this.DataType;
            newObject.BitIndex = this.BitIndex;
            newObject.NumberOfElements = this.NumberOfElements;
        }

        public override string ToString() {
            return MonS7Utils.GetDisplayText(this);
        }

        protected override void GetHashCodeCore(IList<object> objects) {
            base.GetHashCodeCore(objects);

            // Matches EqualsCore: two non-Boolean prototypes that differ only in BitIndex hash and
            // compare alike.
            if (this.DataType == MonDataType.Boolean) {
                objects.Add(BitIndex);
            }
        }

        protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger) {
            base.EqualsCore(prot, trigger);

            var dbPrototype = prot as MonS7DataAddressPrototype;
            // A null or non-S7 prototype is never equal; returning here also keeps a null
            // dbPrototype from being dereferenced below.
            if (dbPrototype == null) {
                trigger.TurnOff();
                return;
            }

            var thisType = this.GetType();
            // Different concrete classes, such as a data block and a merker prototype, stay
            // unequal even when every field matches.
            trigger.TurnOffIf(() => thisType != prot.GetType());

            if (this.DataType == MonDataType.Boolean) {
                trigger.TurnOffIf(() => this.BitIndex != dbPrototype.BitIndex);
            }
        }
        #endregion

        /// <summary>
        /// Overridden only to attach the S7 validation; the value is kept by the base property, and
        /// the same holds for the two properties below.
        /// </summary>
        [MonS7StartAddressValidation]
        public override uint StartAddress {
            get { return base.StartAddress; }
            set { base.StartAddress = value; }
        }

        [MonS7NumberOfElementsValidation]
        public override uint NumberOfElements {
            get { return base.NumberOfElements; }
            set { base.NumberOfElements = value; }
        }

        [MonS7DataTypeValidation]
        public override MonDataType DataType {
            get { return base.DataType; }
            set {base.DataType = value; }
        }

    }
}
