/*
 * Holds the settings of one OPC UA alias: a namespace index, a pattern, a replacement and an alias
 * type. Each setting sits in a private field with a default value and is exposed through a
 * property that carries permission, caller-access, display-name and JSON-name attributes. The
 * internal constructor creates an alias within a context, and the JSON constructor rebuilds one
 * from an id and a stamp. Prototypes and runtime instances are built by handing this alias to
 * MonOpcUaAliasPrototype and MonRuntimeFactory.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Metadata;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.OpcUa
{
    [MonObjectMetadata(typeof(MonObjectMetadata),"AliasProperties", "AliasPropertiesOrder")]
    public sealed class MonOpcUaAlias : MonNumericIdObject<MonOpcUaManager, IMonRuntimeOpcUaAlias, MonOpcUaAliasPrototype>, IMonOpcUaAlias, IMonIndexInfoProvider
    {
        #region Transient

        /// <summary>
        /// Changes to child items are not handled for an alias, so any call to this handler ends in
        /// NotSupportedException.
        /// </summary>
        protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
        {
            throw new NotSupportedException();
        }
        
        public override MonOpcUaAliasPrototype GetKnownPrototype(MonPrototypeSettings settings)
        {
            // Each call returns a new prototype built from this alias and the given settings, so
            // repeated calls give separate objects.
            return new MonOpcUaAliasPrototype(this, settings);
        }

        protected override IMonRuntimeOpcUaAlias GetRuntimeInstanceImpl()
        {
            // The factory is keyed by the runtime interface and this concrete class and receives
            // this alias as its source.
            return MonRuntimeFactory.CreateInstance<IMonRuntimeOpcUaAlias, MonOpcUaAlias>(this);
        }
        
        #endregion

        #region Constructors

        internal MonOpcUaAlias(IMonContext context, MonNumericId id, MonInstanceOptions options)
            : base(context, id, options)
        {
        }

        /// <summary>
        /// Json.NET passes only the id and stamp through this constructor, then sets the properties
        /// tagged nsid, patt, repl and type after construction.
        /// </summary>
        [JsonConstructor]
        private MonOpcUaAlias(MonNumericId id, MonObjectStamp stamp)
            : base(id, stamp)
        {
        }

        #endregion

        #region Persistent
        
        /// <summary>
        /// The default and ignored namespace index constants are both -1, so a new alias starts
        /// with the ignored value.
        /// </summary>
        public const int DEFAULT_SOURCE_NAMESPACE_INDEX = -1;
        public const int IGNORED_SOURCE_NAMESPACE_INDEX = -1;
        /// <summary>
        /// Each aspect setting ties a backing field to the property that exposes it.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(NamespaceIndex)})]
        private int _namespaceIndex = DEFAULT_SOURCE_NAMESPACE_INDEX;
        
        public const string DEFAULT_SOURCE_NODE_ID = "";
        /// <summary>
        /// This field backs Pattern, not a property with a node-id name, and is serialized under
        /// "patt".
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {nameof(Pattern)})]
        private string _sourceNodeId = DEFAULT_SOURCE_NODE_ID;

        public const string DEFAULT_REPLACEMENT = "";
        [MonAspectSettings(RelatedProperties = new[] {nameof(Replacement)})]
        private string _replacement = DEFAULT_REPLACEMENT;

        public const MonOpcUaAliasType DEFAULT_ALIAS_TYPE = MonOpcUaAliasType.Simple;
        [MonAspectSettings(RelatedProperties = new[] {nameof(Type)})]
        private MonOpcUaAliasType _type = DEFAULT_ALIAS_TYPE;

        #endregion

        #region Properties

        /// <summary>
        /// Keeps the index the alias has in each collection that holds it.
        /// </summary>
        IMonIndexInfo IMonIndexInfoProvider.Index { get; } = new MonHybridIndexInfo(1);
        
        /// <summary>
        /// The override only forwards to the base, adding the update-settings permission, caller
        /// access and the "ID" display name.
        /// </summary>
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [MonCallerAccess]
        [DisplayName("ID")]
        public override MonNumericId ID
        {
            get => base.ID;
            set => base.ID = value;
        }
        
        [MonCallerAccess]
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [DisplayName("Namespace Index")]
        [JsonProperty("nsid")]
        public int NamespaceIndex
        {
            get => _namespaceIndex;
            set => _namespaceIndex = value;
        }
        
        [MonCallerAccess]
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [DisplayName("Pattern")]
        [JsonProperty("patt")]
        public string Pattern
        {
            get => _sourceNodeId;
            set => _sourceNodeId = value;
        }
        
        [MonCallerAccess]
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [DisplayName("Replacement")]
        [JsonProperty("repl")]
        public string Replacement
        {
            get => _replacement;
            set => _replacement = value;
        }
        
        [MonCallerAccess]
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
        [DisplayName("Type")]
        [JsonProperty("type")]
        public MonOpcUaAliasType Type
        {
            get => _type;
            set => _type = value;
        }
        #endregion
    }
}
