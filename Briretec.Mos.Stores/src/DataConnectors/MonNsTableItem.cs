/*
 * Models one namespace table entry, a prefix paired with a URI, both starting at the class
 * constants and exposed as permission-gated, validated properties. GetKnownPrototype builds a
 * snapshot and GetRuntimeInstanceImpl builds the runtime counterpart, each passing this instance
 * to the new object's constructor. Child-collection change notifications are rejected outright.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using Briretec.Mos.Stores.DataConnectors.Validation;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Core.Aspects;

namespace Briretec.Mos.Stores.DataConnectors
{
    [MonObjectMetadata(typeof(MonConnectorMetadata), "NsTableItemProperties", nameof(MonConnectorMetadata.NsTableItemOrder))]
    public class MonNsTableItem : MonUidIdObject<MonRestRequester, MonNsTableItemRuntime, MonNsTableItemPrototype>, IMonNsTableItem
    {
        /// <summary>
        /// Starting value of _prefix, so a new item has a prefix before anything assigns one.
        /// </summary>
        public const string DefaultPrefix = "soap";
        
        /// <summary>
        /// Starting value of _uri, used in the same way as DefaultPrefix.
        /// </summary>
        public const string DefaultUri = "http://xmlsoap.org";

        /// <summary>
        /// RelatedProperties ties this field to Prefix, and nameof keeps that link valid if the
        /// property is renamed.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Prefix)})]
        private string _prefix = DefaultPrefix;

        [MonAspectSettings(RelatedProperties = new[] { nameof(Uri)})]
        private string _uri = DefaultUri;

        /// <summary>
        /// Being internal, this constructor can only be called from this assembly.
        /// </summary>
        internal MonNsTableItem(IMonContext context, MonUidId id, MonInstanceOptions options) : base(context, id, options)
        {
        }

        /// <summary>
        /// Takes an existing stamp instead of a context, and only derived types can call it.
        /// </summary>
        protected MonNsTableItem(MonUidId id, MonObjectStamp stamp) : base(id, stamp)
        {
        }
        
        /// <summary>
        /// Any child-collection change throws NotSupportedException, so tracked children cannot be
        /// attached to an item without this throwing.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }
        
        public override MonNsTableItemPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonNsTableItemPrototype(this, settings);
        }
        
        protected override MonNsTableItemRuntime GetRuntimeInstanceImpl()
        {
            return new MonNsTableItemRuntime(this);
        }

        [DisplayName("Prefix")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonBlankValidation(nameof(Prefix))]
        [MonNsItemPrefixValidation(nameof(Prefix))]
        public string Prefix
        {
            get
            {
                return this._prefix;
            }

            set
            {
                // The setter stores the value as given, and no check runs in this body.
                this._prefix = value;
                return;
            }
        }

        [DisplayName("URI")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        [MonBlankValidation("URI")]
        public string Uri
        {
            get
            {
                return this._uri;
            }

            set
            {
                this._uri = value;
                return;
            }
        }
    }
}
