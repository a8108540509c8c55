/*
 * Exposes the historical-access startup settings, four security policies found by name in the
 * policy collection, and operations that create, delete, copy and clear the alias children held in
 * the alias collection. The public delete, copy and clear overloads collect IDs, stamps or a
 * concurrency check from the aliases or the collection. They then hand these to
 * permission-attributed methods that call the collection or MonPathUtils. New and copied aliases
 * get numeric IDs starting from the collection's next free ID. The runtime counterpart of the
 * manager is built through MonRuntimeFactory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.OpcUa
{
    /// <summary>
    /// OPC UA Interface Manager.
    /// </summary>
    public sealed partial class MonOpcUaManager : 
        MonManagerBase<IMonRuntimeOpcUaManager, MonOpcUaManagerPrototype>,
        IMonHierarchicalNodeInternal<MonThumbprintId, MonX509Certificate>,
        IMonX509CertificateOwnerInternal,
        IMonX509CertificateOwner,
        IMonHierarchicalNodeInternal<MonNumericId, MonOpcUaAlias>,
        IMonContainsJsonMemberSettings,
        IMonProvideFastSearch
    {
        #region Properties.

        /// <summary>
        /// The setter stores any value as given; the greater-than-zero rule lives only in the
        /// validation attribute, so callers that bypass attribute validation can store zero or
        /// negatives.
        /// </summary>
        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(@"Min. History Processing Interval (ms)")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonDoubleGreaterThanValidation(FieldName = @"Min. History Processing Interval (ms)", Second = 0)]
		[Category(@"Startup Settings")]
        [MonSubCategory(@"Historical Access")]
        public long MinHistoryProcessingInterval
        {
            get { return _minHistoryProcessingInterval; }
            set { _minHistoryProcessingInterval = value; }
        }

        [MonCallerAccess(IsAllowed = true)]
        [DisplayName(@"Max. History Time Domain (min)")]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[MonDoubleGreaterThanValidation(FieldName = @"Max. History Time Domain (min)", Second = 0)]
		[Category(@"Startup Settings")]
        [MonSubCategory(@"Historical Access")]
        public long MaxHistoryTimeDomain
        {
            get { return _maxHistoryTimeDomain; }
            set { _maxHistoryTimeDomain = value; }
        }

        [MonChildContainer]
        [Category(@"UA TCP Endpoint")]
        [DisplayName(@"None")]
        public MonOpcUaSecurityPolicy NoneSecurityPolicy
        {
            get
            {
                // Returns null when the policy collection is null, but First throws
                // InvalidOperationException if the collection exists and holds no policy named
                // "None"; the three getters below behave the same way for their own names.
                return _securityPolicyCollection?
                    .First(x => x.Policy == "None");
            }
        }

        [MonChildContainer]
        [Category(@"UA TCP Endpoint")]
        [DisplayName(@"Basic128Rsa15")]
        public MonOpcUaSecurityPolicy Basic128Rsa15SecurityPolicy
        {
            get
            {
                return _securityPolicyCollection?
                    .First(x => x.Policy == "Basic128Rsa15");
            }
        }

        [MonChildContainer]
        [Category(@"UA TCP Endpoint")]
        [DisplayName(@"Basic256")]
        public MonOpcUaSecurityPolicy Basic256SecurityPolicy
        {
            get
            {
                return _securityPolicyCollection?
                    .First(x => x.Policy == "Basic256");
            }
        }

        [MonChildContainer]
        [Category(@"UA TCP Endpoint")]
        [DisplayName(@"Basic256Sha256S")]
        public MonOpcUaSecurityPolicy Basic256Sha256SecurityPolicy
        {
            get
            {
                // The lookup key is "Basic256Sha256", independent of the display name on the
                // attribute above.
                return _securityPolicyCollection?
                    .First(x => x.Policy == "Basic256Sha256");
            }
        }

        #endregion Properties.

        #region Methods.

        [MonCallerAccess]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[DisplayName(@"Create alias")]
        public MonOpcUaAlias CreateAlias(MonNumericId id)
        {
            return CreateAliasInternal(id, MonInstanceOptions.AsNew());
        }

        /// <summary>
        /// Shared by both CreateAlias overloads: builds the alias in the manager's Context with the
        /// given ID and options, then adds it to the alias collection before returning it.
        /// </summary>
        internal MonOpcUaAlias CreateAliasInternal(MonNumericId id, MonInstanceOptions options)
        {
            var alias = new MonOpcUaAlias(Context, id, options);
            _aliasCollection.AddItem(alias);
            return alias;
        }

        [MonCallerAccess]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[DisplayName(@"Create alias")]
        public MonOpcUaAlias CreateAlias()
        {
            // The ID comes from the collection, so callers of this overload never choose it.
            var id = _aliasCollection.GetNextId();
            return CreateAliasInternal(id, MonInstanceOptions.AsNew());
        }

        [MonCallerAccess]
        [MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[DisplayName(@"Delete alias(es)")]
        private void DeleteAliases(IList<MonNumericId> ids, [NotNull] IList<MonObjectStamp> stamps)
        {
            // Only stamps is checked for null here; ids are passed on unchecked.
            if (stamps == null)
            {
                throw new ArgumentNullException(nameof(stamps));
            }
            // If the alias collection is null, the call silently does nothing.
            _aliasCollection?.RemoveItems(ids, stamps);
        }

        public void DeleteAlias([NotNull] MonOpcUaAlias alias)
        {
            if (alias == null)
            {
                throw new ArgumentNullException(nameof(alias));
            }
            // A single alias is wrapped into one-element ID and stamp arrays so it goes through
            // the same list-based removal.
            DeleteAliases(new[] { alias.ID }, new[] { alias.Stamp });
        }

        public void DeleteAliases([NotNull] IList<MonOpcUaAlias> aliases)
        {
            if (aliases == null)
            {
                throw new ArgumentNullException(nameof(aliases));
            }
            // IDs and stamps are built in the same order, so position i in both arrays refers to
            // the same alias; a null element in aliases makes these selectors throw.
            var ids = aliases.Select(x => x.ID).ToArray();
            var stamps = aliases.Select(x => x.Stamp).ToArray();
            DeleteAliases(ids, stamps);
        }

        [MonCallerAccess]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[DisplayName(@"Delete alias(es)")]
        private void DeleteAliasesPrivate(int index, int count, MonObjectStamp uid)
        {
            _aliasCollection?.RemoveSpan(index, count, uid);
        }

        public void DeleteAliases(int index, int count)
        {
            // Does nothing when the collection is null or empty; otherwise the stamp read via
            // GetItemByIndex for this span is passed as the concurrency value for the removal.
            if ((_aliasCollection?.Count ?? 0) > 0)
            {
                var uid = _aliasCollection
                        .GetItemByIndex(index, count)
                        .Stamp;
                DeleteAliasesPrivate(index, count, uid);
            }
        }

        [MonCallerAccess]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[DisplayName(@"Copy alias")]
        public MonOpcUaAlias CopyAlias(MonStrongPath path)
        {
            // Recreate works on arrays, so a single ID and path are wrapped and element 0 of the
            // result is returned.
            var id = _aliasCollection.GetNextId();
            return
                MonPathUtils
                    .Recreate<MonOpcUaAlias, MonNumericId>(this, new[] { id }, new[] { path }, Context, MonPrototypeSettings.Deep)[0];
        }

        [MonCallerAccess]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[DisplayName(@"Copy alias(es)")]
        public MonOpcUaAlias[] CopyAliases([NotNull] IList<MonStrongPath> paths)
        {
            // A null or empty path list throws ArgumentException whose message is the parameter
            // name.
            if (paths == null || paths.Count < 1)
            {
                throw new ArgumentException(nameof(paths));
            }
            var ids = new MonNumericId[paths.Count];
            ids[0] = _aliasCollection.GetNextId();
            // IDs are consecutive from the next free ID; for example, next ID 7 with three paths
            // gives 7, 8, 9.
            for (int i = 1; i < paths.Count; i++)
            {
                ids[i] = new MonNumericId(ids[i - 1].Number + 1);
            }
            return
                MonPathUtils
                    .Recreate<MonOpcUaAlias, MonNumericId>(this, ids, paths, Context, MonPrototypeSettings.Deep);
        }

        [MonCallerAccess]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[DisplayName(@"Copy alias(es)")]
        private MonOpcUaAlias[] CopyAliasesPrivate(MonStrongPath sourcePath, int index, int count, MonObjectStamp checker)
        {
            // With count zero the array is empty, and assigning ids[0] throws
            // IndexOutOfRangeException.
            var ids = new MonNumericId[count];
            ids[0] = _aliasCollection.GetNextId();
            for (int i = 1; i < count; i++)
            {
                ids[i] = new MonNumericId(ids[i - 1].Number + 1);
            }
            // The lambda is the factory RecreateSpan uses to build each alias from a context, ID
            // and options; checker is the stamp taken from the source span.
            return
                MonPathUtils
                    .RecreateSpan<MonOpcUaAlias, MonNumericId>(this, (ctx, id, opt) => new MonOpcUaAlias(ctx, id, opt), ids, sourcePath, index, count, checker, MonPrototypeSettings.Deep);
        }

        public MonOpcUaAlias[] CopyAliases(int index, int count)
        {
            // The cast reaches the explicitly implemented Collection, and the stamp of the span at
            // index and count becomes the checker for the copy.
            var uid = ((IMonHierarchicalNodeInternal<MonNumericId, MonOpcUaAlias>)this).Collection
                .GetItemByIndex(index, count)
                .Stamp;
            // The source path is this manager's own path, so the span is copied from its own
            // aliases back into itself.
            var sourcePath = MonPathUtils.GetObjectPath(this);
            return
                CopyAliasesPrivate(sourcePath, index, count, uid);
        }

        [MonCallerAccess]
		[MonPermission(MonOpcUaPermissions.UpdateSettings)]
		[DisplayName(@"Clear aliases")]
        private void ClearAliasesPrivate(MonConcurrencyCheck check)
        {
            // The concurrency check is handed to ClearUtils along with the clear request.
            _aliasCollection.ClearUtils(check);
        }

        public void ClearAliases()
        {
            // Skipped for a null or empty collection; otherwise the last concurrency check of the
            // collection is taken here and passed to the private clear.
            if ((_aliasCollection?.Count ?? 0) > 0)
            {
                ClearAliasesPrivate(MonMosUtils.GetLastConcurrencyCheck(_aliasCollection));
            }
        }

        protected override IMonRuntimeOpcUaManager GetRuntimeInstanceImpl()
        {
            // The runtime instance is created by the factory for this manager object.
            return MonRuntimeFactory.CreateInstance<IMonRuntimeOpcUaManager, MonOpcUaManager>(this);
        }

        #endregion Methods.
    }
}
