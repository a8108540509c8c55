/*
 * Defines an abstract database connector tuple that pairs a tag key with a tag value and a tuple
 * data type, owned by an IMonDatabaseConnectorAddress. Each public property reads and writes a
 * private auto-property whose MonAspectSettings names the public property it belongs to. The
 * attributes on the public properties require the UpdateTag permission and apply validation rules.
 * The object reports no runtime object, and it rejects child collection changes by throwing
 * NotSupportedException. Subclasses supply the constructors' callers and decide whether the tuple
 * type can be edited.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Connectors.Validation;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// TOwner is the connector address that holds the tuple, and TPrototype is the matching tuple
    /// prototype.
    /// </summary>
    public abstract class MonDatabaseConnectorTagAddressTuple<TOwner, TPrototype> : MonUidIdObject<TOwner, IMonRuntimeObject, TPrototype>, IMonDatabaseConnectorTagAddressTuple
        where TOwner : IMonDatabaseConnectorAddress
        where TPrototype : IMonDatabaseConnectorTagAddressTuplePrototype
    {
        #region Aspect Usages

        /// <summary>
        /// Holds the TagKey value and starts as DEFAULT_TAG_KEY.
        /// </summary>
        [MonAspectSettings( RelatedProperties = new string[]{nameof( TagKey )} )]
        private string _tagKey
        {
            get;
            set;
        } = DEFAULT_TAG_KEY;

        #endregion
        #region Core

        /// <inheritdoc/>
        protected MonDatabaseConnectorTagAddressTuple( IMonContext context, MonUidId id, MonInstanceOptions options ) : base( context, id, options ) { }

        /// <inheritdoc/>
        protected MonDatabaseConnectorTagAddressTuple( MonUidId id, MonObjectStamp stamp ) : base( id, stamp ) { }

        #endregion
        #region Collections

        /// <inheritdoc/>
        protected override void ChildItemsChangedCoreHandler( object sender, IMonCollectionChangedArgs<IMonTrackingObject> args ) { throw new NotSupportedException(); }

        #endregion
        #region Runtime

        /// <inheritdoc/>
        public override bool HasRuntimeObject => false;

        #endregion
        #region Properties

        /// <summary>
        /// The key must not be blank or begin or end with a space, and it must contain none of the
        /// listed characters. Because the list includes punctuation such as '.', ',' and ':', it is
        /// stricter than the rule for TagValue.
        /// </summary>
        [MonPermission( MonTagPermissions.UpdateTag )]
        [MonCallerAccess( IsAllowed = true )]
        [DisplayName( TAG_KEY_DISPLAY_NAME )]
        [MonBlankValidation( FieldName = TAG_KEY_DISPLAY_NAME )]
        [MonNotBeginOrEndWithSpaceValidation( FieldName = TAG_KEY_DISPLAY_NAME )]
        [MonIllegalCharactersValidation( FieldName = TAG_KEY_DISPLAY_NAME, IllegalCharacters = "%!@#$%^&*?/><,:;'\\|}]{[~`+=." )]
        public string TagKey
        {
            get => _tagKey;
            set => _tagKey = value;
        }
        /// <summary>
        /// The value is checked against only TAG_VALUE_ILLEGAL_CHARACTERS, together with the blank
        /// and space rules, and MonTagValueValidation adds a further check.
        /// </summary>
        [MonPermission( MonTagPermissions.UpdateTag )]
        [MonCallerAccess( IsAllowed = true )]
        [DisplayName( TAG_VALUE_DISPLAY_NAME )]
        [MonBlankValidation( FieldName = TAG_VALUE_DISPLAY_NAME )]
        [MonNotBeginOrEndWithSpaceValidation( FieldName = TAG_VALUE_DISPLAY_NAME )]
        [MonIllegalCharactersValidation( FieldName = TAG_VALUE_DISPLAY_NAME, IllegalCharacters = TAG_VALUE_ILLEGAL_CHARACTERS )]
        [MonTagValueValidation( FieldName = TAG_VALUE_DISPLAY_NAME )]
        public string TagValue
        {
            get => _tagValue;
            set => _tagValue = value;
        }
        /// <summary>
        /// Only MonTupleTypeValidation applies here, because an enum value cannot be blank or
        /// padded.
        /// </summary>
        [MonPermission( MonTagPermissions.UpdateTag )]
        [MonCallerAccess( IsAllowed = true )]
        [DisplayName( TUPLE_TYPE_DISPLAY_NAME )]
        [MonTupleTypeValidation( FieldName = TUPLE_TYPE_DISPLAY_NAME )]
        public MonDatabaseConnectorTupleDataType TupleType
        {
            get => _tupleType;
            set => _tupleType = value;
        }

        #endregion
        #region Fields

        /// <summary>
        /// These defaults are the initial values of the private backing properties.
        /// </summary>
        public const string DEFAULT_TAG_KEY = "tsid";
        public const string DEFAULT_TAG_VALUE = "tag_value";
        public const MonDatabaseConnectorTupleDataType DEFAULT_TUPLE_TYPE = MonDatabaseConnectorTupleDataType.String;
        public const string TAG_KEY_DISPLAY_NAME = "Tag key";
        public const string TAG_VALUE_DISPLAY_NAME = "Tag value";
        public const string TAG_VALUE_ILLEGAL_CHARACTERS = "'{}";
        public const string TUPLE_TYPE_DISPLAY_NAME = "Tuple type";

        [MonAspectSettings( RelatedProperties = new string[]{nameof( TagValue )} )]
        private string _tagValue
        {
            get;
            set;
        } = DEFAULT_TAG_VALUE;
        /// <summary>
        /// This property has no initializer, so it holds the enum's default value until it is set.
        /// </summary>
        [MonAspectSettings( RelatedProperties = new string[]{nameof( TupleType )} )]
        private MonDatabaseConnectorTupleDataType _tupleType
        {
            get;
            set;
        }

        /// <summary>
        /// Each subclass decides whether TupleType may be edited, and no code in this class reads
        /// this value.
        /// </summary>
        public abstract bool CanEditTupleType
        {
            get;
        }

        #endregion
    }
}
