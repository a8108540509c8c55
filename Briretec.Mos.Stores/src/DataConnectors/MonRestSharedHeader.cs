/*
 * Describes a single named header and its text value, typed over MonRestChannel, that starts as
 * "Content-Type: text/plain" until set. Prototype and runtime objects are each built around this
 * instance, so they see its current Header and Text. Changes to child items are rejected.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
    using System.ComponentModel;

    using Briretec.Mos.Core;
    using Briretec.Mos.Core.Aspects;
    using Briretec.Mos.Core.Infrastructure;
    using Briretec.Mos.Core.Metadata;
    using Briretec.Mos.Core.ObjectModel;
    using Briretec.Mos.Core.Permissions;
    using Briretec.Mos.Core.Transactions;
    using Briretec.Mos.Stores.DataConnectors.Runtime;
    using Briretec.Mos.Stores.Metadata;

    [MonObjectMetadata(typeof(MonConnectorMetadata),"RestHeaderProperties","RestHeaderPropertiesOrder")]
    public class MonRestSharedHeader : MonUidIdObject<MonRestChannel, MonRestSharedHeaderRuntime, MonRestSharedHeaderPrototype>, IMonRestSharedHeader
    {
        public const string DefaultHeader = "Content-Type";
        public const string DefaultText = "text/plain";

        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            // Any child-collection change notification reaches here and throws, so nothing may be
            // attached beneath a header.
            throw new System.NotSupportedException();
        }

        public override MonRestSharedHeaderPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            return new MonRestSharedHeaderPrototype(this, settings);
        }

        protected override MonRestSharedHeaderRuntime GetRuntimeInstanceImpl()
        {
            return new MonRestSharedHeaderRuntime(this);
        }

        [DisplayName("Header")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string Header
        {
            get => _header;
            set => _header = value;
        }

        [DisplayName("Text")]
        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(MonDevicePermissions.UpdateDevice)]
        public string Text
        {
            get => _text; 
            set => _text = value;
        }

        /// <summary>
        /// Links the backing field to the Header property for the aspect settings; a rename must
        /// keep the two in step.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new string[] { nameof(Header) })]
        private string _header = DefaultHeader;

        [MonAspectSettings(RelatedProperties = new string[] { nameof(Text) })]
        private string _text = DefaultText;

        internal MonRestSharedHeader(IMonContext context, MonUidId id, MonInstanceOptions options, string header, string text)
            : base(context, id, options)
        {
            // Overwrites the field defaults, so a null argument replaces "Content-Type" rather
            // than falling back to it.
            Header = header;
            Text = text;
        }

        /// <summary>
        /// Assigns neither property, leaving the Content-Type and text/plain defaults in place.
        /// </summary>
        protected MonRestSharedHeader(MonUidId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }
    }
}
