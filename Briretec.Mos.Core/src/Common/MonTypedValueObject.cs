using System.ComponentModel;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Common.Validation;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.ObjectModel.References;

namespace Briretec.Mos.Core.Common
{
    /// <summary>
    /// A common typed value object.
    /// </summary>
    [MonObjectMetadata(typeof(MonObjectMetadata), @"TypedValueObjectGeneric3Properties")]
    public abstract class MonTypedValueObject<TParent, TRuntime, TPrototype> : MonTextIdObject<TParent, TRuntime, TPrototype>, IMonTypedValueObject
        where TParent : IMonContextDependent, IMonTrackingObject
        where TRuntime : IMonRuntimeObject
        where TPrototype : IMonTypedValueObjectPrototype
    {
        /// <summary>
        /// Default value of the data type.
        /// </summary>
        public const MonDataType DEFAULT_DATA_TYPE = null;

        /// <summary>
        /// Stores the data type of the object.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "DataType" })]
        private MonDataType _dataType;

        /// <summary>
        /// Gets or sets the data type of the object used by the value store.
        /// </summary>
        [MonCallerAccess]
        [System.ComponentModel.DisplayName("Data Type")]
        [MonTypedValueDataTypeValidation("Data Type")]
        public virtual MonDataType DataType {
            // After the persisted-version constructor this holds whatever the base restored, since
            // that constructor never applies DefaultDataType.
            get { return _dataType; }
            
            // No check is made here, so null is accepted as it stands; DEFAULT_DATA_TYPE is itself
            // null. Any checking of the value comes from the MonTypedValueDataTypeValidation
            // attribute.
            set { _dataType = value; }
        }

        /// <summary>
        /// Gets a value for the default data type.
        /// </summary>
        protected abstract MonDataType DefaultDataType { get; }

        /// <summary>
        /// Indicates that when the value is an invalid type, the initial value will be used if <c>false</c> or that
        /// an error will occur if <c>true</c>.
        /// </summary>
        public const bool DEFAULT_IS_STRICT = true;
    
        /// <summary>
        /// Stores whether a value that does not match the data type is an error.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { "IsStrict" })]
        private bool _isStrict = DEFAULT_IS_STRICT;
        
        /// <summary>
        /// Gets whether the value entered overwrites with the initial value if it does not match the data type if
        /// <c>false</c> or an error is returned if <c>true</c>.
        /// </summary>
        [MonCallerAccess]
        [System.ComponentModel.DisplayName("Is Strict")]
        public virtual bool IsStrict {
            // Starts as DEFAULT_IS_STRICT, so a new object treats a wrong-typed value as an error
            // until this is set to false.
            get { return _isStrict; }
            
            // Only the flag is stored here; whether a wrong-typed value fails or falls back to the
            // initial value is decided wherever the flag is read.
            set { _isStrict = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the object must define a value.
        /// </summary>
        [MonIgnoreMetadata]
        public abstract bool IsRequired { get; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MonTypedValueObject{TParent,TRuntime,TPrototype}"/> class.
        /// </summary>
        /// <param name="context">Type context to use to instantiate the object</param>
        /// <param name="id">Id of the object being created.</param>
        /// <param name="options">Options specified in constructing the instance.</param>
        protected MonTypedValueObject(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {
            // DefaultDataType is abstract, so this virtual call runs the subclass override before
            // the subclass constructor body has run; the override must not depend on fields the
            // subclass sets in its own constructor. A subclass override of DataType is also
            // reached from here.
            DataType = DefaultDataType;
        }
    
        /// <summary>
        /// Initializes a new instance of the <see cref="MonTypedValueObject{TParent,TRuntime,TPrototype}" /> class using
        /// a persisted version.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <param name="stamp">Contains information about an object when it was persisted to the underlying repository.</param>
        protected MonTypedValueObject(MonTextId id, MonObjectStamp stamp) : base(id, stamp)
        {
        }
    }
}
