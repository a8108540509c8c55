/*
 * Declares the OPC UA manager's user-editable settings: access to server objects, browsing
 * toggles, the server certificate and startup limits for sessions and subscriptions. Each setting
 * carries attributes for its permission, display name, category and, for the numeric limits,
 * validation bounds. The client certificate and alias child collections are exposed as array
 * snapshots copied under the context's shared lock.
 */
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using System;
using System.ComponentModel;
using System.Linq;
using System.Web;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.OpcUa;

public sealed partial class MonOpcUaManager : MonManagerBase<IMonRuntimeOpcUaManager, MonOpcUaManagerPrototype>, IMonHierarchicalNodeInternal<MonThumbprintId, MonX509Certificate>, IMonX509CertificateOwnerInternal
{
    /// <summary>
    /// Marked to require the UpdateSettings permission, as are all the scalar settings below.
    /// </summary>
    [MonPermission(MonOpcUaPermissions.UpdateSettings)]
    [DisplayName("Mode")]
    [MonCallerAccess(IsAllowed = true)]
    [Category("Other")]
    [MonSubCategory("Configuration Access")]
    public MonServerObjectsAccessMode ServerObjectsAccessMode { get; set; }

    [MonPermission(MonOpcUaPermissions.UpdateSettings)]
    [DisplayName("Allow Anonymous")]
    [MonCallerAccess(IsAllowed = true)]
    [Category("Other")]
    [MonSubCategory("Configuration Access")]
    public bool AllowAnonymousServerObjectsAccess { get; set; }
        
    /// <summary>
    /// The four browse flags are independent booleans grouped under the Browsing subcategory.
    /// </summary>
    [MonPermission(MonOpcUaPermissions.UpdateSettings)]
    [DisplayName("Browse Time Series Properties")]
    [MonCallerAccess(IsAllowed = true)]
    [Category("Other")]
    [MonSubCategory("Browsing")]
    public bool BrowseTimeSeriesProperties { get; set; }
        
    [MonPermission(MonOpcUaPermissions.UpdateSettings)]
    [DisplayName("Browse Time Series Group Properties")]
    [MonCallerAccess(IsAllowed = true)]
    [Category("Other")]
    [MonSubCategory("Browsing")]
    public bool BrowseTimeSeriesGroupProperties { get; set; }

    [MonPermission(MonOpcUaPermissions.UpdateSettings)]
    [DisplayName("Browse Expression Properties")]
    [MonCallerAccess(IsAllowed = true)]
    [Category("Other")]
    [MonSubCategory("Browsing")]
    public bool BrowseExpressionProperties { get; set; }

    [MonPermission(MonOpcUaPermissions.UpdateSettings)]
    [DisplayName("Browse Expression Group Properties")]
    [MonCallerAccess(IsAllowed = true)]
    [Category("Other")]
    [MonSubCategory("Browsing")]
    public bool BrowseExpressionGroupProperties { get; set; }

    /// <summary>
    /// Child container of client certificates, kept apart from the server's own certificate bundle.
    /// </summary>
    [MonChildContainer]
    [Category("Client Certificates")]
    public MonX509Certificate[] Certificates
    {
        get
        {
            // Copies under Context.SyncRoot so the snapshot is not taken midway through other code
            // holding that lock. A null collection yields an empty array, so callers never receive
            // null, and changing the returned array leaves the collection untouched.
            lock (this.Context.SyncRoot)
                return _certificateCollection == null ? Array.Empty<MonX509Certificate>() : _certificateCollection.ToArray();
        }
    }
    
    [MonChildContainer]
    [Category("Aliases")]
    [MonSubCategory("Transform")]
    public MonOpcUaAlias[] Aliases
    {
        get
        {
            // Same snapshot rule as Certificates: locked copy, empty array when the alias
            // collection is null.
            lock (this.Context.SyncRoot)
                return _aliasCollection == null ? Array.Empty<MonOpcUaAlias>() : _aliasCollection.ToArray();
        }
    }
        
    /// <summary>
    /// The bundle carries a private key; client JSON output goes through the named converter and
    /// transaction writes through the named interceptor.
    /// </summary>
    [MonPermission(MonOpcUaPermissions.UpdateSettings)]
    [DisplayName("Server Certificate")]
    [Category("UA TCP Endpoint")]
    [MonCallerAccess(IsAllowed = true)]
    [MonX509BundlePrivateKeyValidation]
    [MonJsonMemberSettings(ClientConverter = typeof(MonX509BundleHidePrivateKeyJsonConverter))]
    [MonTransactionSettings(WriteInterceptor = typeof(MonX509BundleHidePrivateKeyInterceptor))]
    public MonX509Bundle ServerCertificate { get; set; }

    /// <summary>
    /// Bounded by the greater-than and less-than validators with limits 0 and 1000000; the field
    /// name is repeated so failures name the setting.
    /// </summary>
    [MonPermission(MonOpcUaPermissions.UpdateSettings)]
    [MonIntGreaterThanValidation(FieldName = "Max. Browse Continuation Points", Second = 0)]
    [MonIntLessThanValidation(FieldName = "Max. Browse Continuation Points", Second = 1000000)]
    [DisplayName("Max. Browse Continuation Points")]
    [Category("Startup Settings")]
    [MonSubCategory("Session")]
    [MonCallerAccess(IsAllowed = true)]
    public int MaxBrowseContinuationPoints { get; set; }
        
    /// <summary>
    /// Value in milliseconds, bounded by the validators at 1000 and 1000000000, so a value of 500
    /// fails the lower check.
    /// </summary>
    [MonPermission(MonOpcUaPermissions.UpdateSettings)]
    [DisplayName("Min. Subscription Lifetime (ms)")]
    [Category("Startup Settings")]
    [MonSubCategory("Subscription")]
    [MonIntGreaterThanValidation(FieldName = "Min. Subscription Lifetime (ms)", Second = 1000)]
    [MonIntLessThanValidation(FieldName = "Min. Subscription Lifetime (ms)", Second = 1000000000)]
    [MonCallerAccess(IsAllowed = true)]
    public int MinSubscriptionLifetime { get; set; }
}
