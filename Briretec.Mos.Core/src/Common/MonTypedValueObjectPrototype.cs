/*
 * Extends the object prototype with a typed value's data type and strictness. The copy constructor
 * reads both from the original, and Fill writes them onto every object the prototype recreates,
 * after the base class has filled its own state.
 */
using System;
using Briretec.Mos.Core.Common.Validation;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Common
{
    public abstract class MonTypedValueObjectPrototype<TOwner, TObject, TID> : MonObjectPrototype<TOwner, TObject, TID>, IMonTypedValueObjectPrototype
        where TOwner : IMonTrackingObject, IMonContextDependent
        where TObject : IMonUniqueObject<TID>, IMonTypedValueObject
        where TID : MonIdBase {
        protected MonTypedValueObjectPrototype(TObject original, MonPrototypeSettings settings) : base(original, settings) {
            this.DataType = original.DataType;
            this.IsStrict = original.IsStrict;
        }

        /// <summary>
        /// With id-based construction, DataType and IsStrict keep their defaults (null type, false)
        /// until they are assigned.
        /// </summary>
        protected MonTypedValueObjectPrototype(TID originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings) {}

        protected override void Fill(TObject newObject) {
            base.Fill(newObject);
            newObject.DataType = this.DataType;
            newObject.IsStrict = this.IsStrict;
        }

        /// <summary>
        /// Each derived prototype decides whether its value is required.
        /// </summary>
        public abstract bool IsRequired { get; }

        private MonDataType _dataType;

        /// <summary>
        /// The attribute, labelled "Data Type", ties this property to data-type validation.
        /// </summary>
        [MonTypedValueDataTypeValidation("Data Type")]
        public MonDataType DataType {
            get { return this._dataType; }
            set { this._dataType = value; }
        }

        private bool _isStrict;

        public bool IsStrict {
            get { return this._isStrict; }
            set { this._isStrict = value; }
        }
    }
}
