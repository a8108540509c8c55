/*
 * Models one REST request parameter as a name, a value and a kind, kept in plain fields with
 * defaults. The generic base ties it to MonRestRequester, to its runtime type
 * MonRestRequestParameterRuntime and to its prototype type MonRestParameterPrototype. The two
 * factory overrides build the prototype and the runtime from this instance. The three properties
 * read and write their fields directly, with no checks in this code.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using Briretec.Common;
    using Briretec.Mos.Core;
    using Briretec.Mos.Core.Metadata;
    using Briretec.Mos.Core.Aspects;
    using Briretec.Mos.Core.Devices;
    using Briretec.Mos.Core.Runtime;
    using Briretec.Mos.Core.DataModel;
    using Briretec.Mos.Core.DataModel.Buffer;
    using Briretec.Mos.Core.ObjectModel;
    using Briretec.Mos.Core.ObjectModel.References;
    using Briretec.Mos.Core.ObjectModel.Collections;
    using Briretec.Mos.Core.Transactions;
    using Briretec.Mos.Core.Infrastructure;
    using Briretec.Mos.Core.Permissions;
    using Briretec.Mos.Stores.Metadata;
    using Briretec.Mos.Stores.DataConnectors.Runtime;
    
    
    /// <summary>
    /// The attribute names MonConnectorMetadata by type and two of its members by nameof, so
    /// renaming those members is caught at compile time.
    /// </summary>
    [MonObjectMetadata(typeof(MonConnectorMetadata), nameof(MonConnectorMetadata.RestParameterProperties), nameof(
        MonConnectorMetadata.RestParameterPropertiesOrder))]
    public class MonRestParameter : MonUidIdObject<MonRestRequester, MonRestRequestParameterRuntime
        , MonRestParameterPrototype>, IMonRestParameter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonRestParameter"/> class.
        /// </summary>
        /// <param name="context">MOS Context where the device part will be created.</param>
        /// <param name="id">Unique Id of the device part instance.</param>
        /// <param name="options">Specifies various options for the instance.</param>
        internal MonRestParameter(IMonContext context, MonUidId id, MonInstanceOptions options)
        : base(context, id, options)
        {
        }

        /// <summary>
        /// Constructor called by serialization.
        /// </summary>
        /// <param name="id">Unique identifier of the object.</param>
        /// <param name="stamp">Stamp of the object.</param>
        protected MonRestParameter(MonUidId id, MonObjectStamp stamp)
        : base(id, stamp)
        {
        }

        /// <summary>
        /// Any call throws NotSupportedException, so this object takes no part in handling changes
        /// to child items.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each call builds a new prototype from this instance and the given settings; nothing is
        /// cached.
        /// </summary>
        public override MonRestParameterPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonRestParameterPrototype(this, settings);
        }

        /// <summary>
        /// Creates a fresh runtime object with this parameter as its creator.
        /// </summary>
        protected override MonRestRequestParameterRuntime GetRuntimeInstanceImpl()
        {
            return new MonRestRequestParameterRuntime(this);
        }

        /// <summary>
        /// The setters only assign the field, with no null, empty or range check, so Name or Value
        /// can be set to null.
        /// </summary>
        [DisplayName("Name")]
        [MonCallerAccess(IsAllowed = true)]        
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }
        
        [DisplayName("Value")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }
        
        /// <summary>
        /// Until it is set, Kind holds the enum's zero value, because _kind has no initializer.
        /// </summary>
        [DisplayName("Kind")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public MonRestParameterKind Kind
        {
            get
            {
                return _kind;
            }

            set
            {
                _kind = value;
            }
        }

        /// <summary>
        /// RelatedProperties gives the property name as a plain string that the compiler does not
        /// check, so it must be changed by hand if the property is renamed.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new String[] { "Name" })]
        private string _name = "par";

        /// <summary>
        /// Field initializers run for both constructors, so an instance built either way starts
        /// with "par" and "val".
        /// </summary>
        [MonAspectSettings(RelatedProperties = new String[] { "Value" })]
        private string _value = "val";

        [MonAspectSettings(RelatedProperties = new String[] { "Kind" })]
        private MonRestParameterKind _kind;
    }
}
