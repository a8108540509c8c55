/*
 * Gives an object that already carries per-role access entries a flags-valued history access
 * setting, which defaults to None. Each derived class states through SupportedHistoryRead whether
 * history reading is possible. RefreshHistoryAccessRights then brings the stored rights into line
 * with that answer by removing the Read flag when reading is not supported.
 */
using System.ComponentModel;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Common.History.Validation;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Common.History
{
    [MonObjectMetadata(typeof(MonObjectMetadata), nameof(MonObjectMetadata.HistoryObjectGeneric3Properties))]
    public abstract class MonHistoryObject<TParent, TRuntime, TPrototype> :
        MonLocalClientAccessObject<TParent, TRuntime, TPrototype>, IMonHistoryObject
        where TParent : IMonContextDependent, IMonTrackingObject
        where TRuntime : IMonRuntimeObject
        where TPrototype : IMonHistoryObjectPrototype
    {
        public const MonHistoryAccessRights DEFAULT_HISTORY_ACCESS_RIGHTS = MonHistoryAccessRights.None;

        public const string HISTORY_ACCESS_RIGHTS_DISPLAY_NAME = "History Access";

        protected MonHistoryObject(IMonContext context, MonTextId id,
                                   MonInstanceOptions options) :
            base(context, id, options)
        {
        }

        protected MonHistoryObject(MonTextId id, MonLocalClientAccessInfo[] localPermissions,
                                   MonObjectStamp stamp) :
            base(id, localPermissions, stamp)
        {
        }

        [JsonIgnore]
        public abstract bool SupportedHistoryRead { get; }

        protected void RefreshHistoryAccessRights()
        {
            // Only the Read bit is cleared, and every other flag is kept. For example, Read plus
            // another flag becomes just that other flag when SupportedHistoryRead is false.
            if (!SupportedHistoryRead && HistoryAccessRights.HasFlag(MonHistoryAccessRights.Read))
                HistoryAccessRights &= ~MonHistoryAccessRights.Read;
        }

        /// <summary>
        /// The aspect settings name the public HistoryAccessRights as the related property of this
        /// private backing property.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] {
            nameof(HistoryAccessRights),
        })]
        private MonHistoryAccessRights _historyAccessRights { get; set; } =
            DEFAULT_HISTORY_ACCESS_RIGHTS;

        [MonCallerAccess(IsAllowed = true)]
        [MonPermission(IsDynamic = true)]
        [DisplayName(HISTORY_ACCESS_RIGHTS_DISPLAY_NAME)]
        [MonHistoryAccessRightsValidation]
        [Category("General")]
        public MonHistoryAccessRights HistoryAccessRights
        {
            get => _historyAccessRights;

            // The value is stored as given. Read is removed only when RefreshHistoryAccessRights
            // runs.
            set => _historyAccessRights = value;
        }
    }
}
