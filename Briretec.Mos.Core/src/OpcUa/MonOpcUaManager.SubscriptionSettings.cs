/*
 * Adds the configurable limits for OPC UA subscriptions, publishing and sampling intervals, client
 * certificate handling, aliases and history continuation points to the partial manager class. Each
 * member is an auto-property with no logic of its own, so assignment stores any value of its type.
 * The attributes carry the metadata: a caller access flag, the UpdateSettings permission, a
 * display name, a category and subcategory for grouping, and numeric bounds for validation.
 * Checking those bounds and permissions is left to whatever reads the attributes.
 */
namespace Briretec.Mos.Core.OpcUa
{
    public sealed partial class MonOpcUaManager : global::Briretec.Mos.Core.ObjectModel.MonManagerBase<global::Briretec.Mos.Core.OpcUa.Runtime.IMonRuntimeOpcUaManager, global::Briretec.Mos.Core.OpcUa.MonOpcUaManagerPrototype>, global::Briretec.Mos.Core.ObjectModel.IMonHierarchicalNodeInternal<global::Briretec.Mos.Core.ObjectModel.MonThumbprintId, global::Briretec.Mos.Core.OpcUa.MonX509Certificate>, global::Briretec.Mos.Core.ObjectModel.IMonHierarchicalNode<global::Briretec.Mos.Core.OpcUa.MonX509Certificate>, global::Briretec.Mos.Core.Security.IMonX509CertificateOwnerInternal, global::Briretec.Mos.Core.Security.IMonX509CertificateOwner, global::Briretec.Mos.Core.ObjectModel.IMonSummaryTrackingObject, global::Briretec.Mos.Core.ObjectModel.IMonProvideObjectMetaInfo, global::Briretec.Mos.Core.IMonContextDependent, global::Briretec.Mos.Core.Transactions.IMonTrackingHelper, global::Briretec.Mos.Core.ObjectModel.IMonTrackingObject, global::System.ComponentModel.INotifyPropertyChanged, global::Briretec.Mos.Core.ObjectModel.IMonHierarchicalNode<global::Briretec.Mos.Core.ObjectModel.IMonTrackingObject>, global::Briretec.Mos.Core.ObjectModel.IMonHierarchicalNode<global::Briretec.Mos.Core.ObjectModel.References.IMonPropertyReferenceInfo>, global::Briretec.Mos.Core.DataModel.Buffer.IMonSlotIndexHolder, global::Briretec.Mos.Core.ObjectModel.IMonHierarchicalNodeInternal<global::Briretec.Mos.Core.ObjectModel.MonNumericId, global::Briretec.Mos.Core.OpcUa.MonOpcUaAlias>, global::Briretec.Mos.Core.ObjectModel.IMonHierarchicalNode<global::Briretec.Mos.Core.OpcUa.MonOpcUaAlias>, global::Briretec.Mos.Core.Json.IMonContainsJsonMemberSettings, global::Briretec.Mos.Core.ObjectModel.IMonProvideFastSearch
    {
        // The two validation attributes declare a range of 1000 to 1000000000, and the display
        // name gives the unit as milliseconds. That runs from one second up to about 11.6 days
        // (1000000000 / 86400000 ≈ 11.57). Every property in this file carries the same
        // UpdateSettings permission and caller access flag.
        [global::Briretec.Mos.Core.Transactions.MonCallerAccess(IsAllowed = true)]
        [global::Briretec.Mos.Core.Validation.MonIntGreaterThanValidation(FieldName = "Max. Subscription Lifetime (ms)", Second = 1000L)]
        [global::Briretec.Mos.Core.Validation.MonIntLessThanValidation(FieldName = "Max. Subscription Lifetime (ms)", Second = 1000000000L)]
        [global::System.ComponentModel.DisplayName("Max. Subscription Lifetime (ms)")]
        [global::Briretec.Mos.Core.Infrastructure.MonPermission(global::Briretec.Mos.Core.Permissions.MonOpcUaPermissions.UpdateSettings)]
        [global::System.ComponentModel.Category("Startup Settings")]
        [global::Briretec.Mos.Core.Metadata.MonSubCategory("Subscription")]
        public int MaxSubscriptionLifetime { get; set; }

        // The declared range is 100 to 10000000 ms, which is 0.1 s to 10000 s (about 2.8 hours).
        // It sits in the "Startup Settings" category and the "Subscription" subcategory, like the
        // other subscription limits.
        [global::Briretec.Mos.Core.Transactions.MonCallerAccess(IsAllowed = true)]
        [global::Briretec.Mos.Core.Validation.MonIntGreaterThanValidation(FieldName = "Min. Publishing Interval (ms)", Second = 100L)]
        [global::Briretec.Mos.Core.Validation.MonIntLessThanValidation(FieldName = "Min. Publishing Interval (ms)", Second = 10000000L)]
        [global::System.ComponentModel.DisplayName("Min. Publishing Interval (ms)")]
        [global::Briretec.Mos.Core.Infrastructure.MonPermission(global::Briretec.Mos.Core.Permissions.MonOpcUaPermissions.UpdateSettings)]
        [global::System.ComponentModel.Category("Startup Settings")]
        [global::Briretec.Mos.Core.Metadata.MonSubCategory("Subscription")]
        public int MinPublishingInterval { get; set; }

        // This property has the same declared bounds as MinPublishingInterval, 100 to 10000000 ms.
        // Each of the two validation attributes bounds this value on its own.
        [global::Briretec.Mos.Core.Transactions.MonCallerAccess(IsAllowed = true)]
        [global::Briretec.Mos.Core.Validation.MonIntGreaterThanValidation(FieldName = "Max. Publishing Interval (ms)", Second = 100L)]
        [global::Briretec.Mos.Core.Validation.MonIntLessThanValidation(FieldName = "Max. Publishing Interval (ms)", Second = 10000000L)]
        [global::System.ComponentModel.DisplayName("Max. Publishing Interval (ms)")]
        [global::Briretec.Mos.Core.Infrastructure.MonPermission(global::Briretec.Mos.Core.Permissions.MonOpcUaPermissions.UpdateSettings)]
        [global::System.ComponentModel.Category("Startup Settings")]
        [global::Briretec.Mos.Core.Metadata.MonSubCategory("Subscription")]
        public int MaxPublishingInterval { get; set; }

        // The declared lower bound here is 0 rather than the 100 used for the publishing
        // intervals. The upper bound, 10000000 ms, matches theirs.
        [global::Briretec.Mos.Core.Transactions.MonCallerAccess(IsAllowed = true)]
        [global::Briretec.Mos.Core.Validation.MonIntGreaterThanValidation(FieldName = "Min. Sampling Interval (ms)", Second = 0L)]
        [global::Briretec.Mos.Core.Validation.MonIntLessThanValidation(FieldName = "Min. Sampling Interval (ms)", Second = 10000000L)]
        [global::System.ComponentModel.DisplayName("Min. Sampling Interval (ms)")]
        [global::Briretec.Mos.Core.Infrastructure.MonPermission(global::Briretec.Mos.Core.Permissions.MonOpcUaPermissions.UpdateSettings)]
        [global::System.ComponentModel.Category("Startup Settings")]
        [global::Briretec.Mos.Core.Metadata.MonSubCategory("Subscription")]
        public int MinSamplingInterval { get; set; }

        // This is a plain flag with no validation attribute. Its display name says certificates
        // are added as "Untrusted". It is grouped with ClientCertificateVerificationMode under
        // "Client Certificates".
        [global::Briretec.Mos.Core.Transactions.MonCallerAccess(IsAllowed = true)]
        [global::System.ComponentModel.DisplayName("Add Certificate as \"Untrusted\"")]
        [global::Briretec.Mos.Core.Infrastructure.MonPermission(global::Briretec.Mos.Core.Permissions.MonOpcUaPermissions.UpdateSettings)]
        [global::System.ComponentModel.Category("Client Certificates")]
        public bool AutoAddClientCertificate { get; set; }

        // This holds a MonSslVerificationMode value, and no validation attribute restricts it
        // beyond its enum type.
        [global::Briretec.Mos.Core.Transactions.MonCallerAccess(IsAllowed = true)]
        [global::System.ComponentModel.DisplayName("Certificate Verification Mode")]
        [global::Briretec.Mos.Core.Infrastructure.MonPermission(global::Briretec.Mos.Core.Permissions.MonOpcUaPermissions.UpdateSettings)]
        [global::System.ComponentModel.Category("Client Certificates")]
        public global::Briretec.Mos.Core.Security.MonSslVerificationMode ClientCertificateVerificationMode { get; set; }

        // This enum setting has no validation attribute. It is one of two properties in the
        // "Aliases" category, "Parameters" subcategory.
        [global::Briretec.Mos.Core.Transactions.MonCallerAccess(IsAllowed = true)]
        [global::System.ComponentModel.DisplayName("Alias Usage Mode")]
        [global::Briretec.Mos.Core.Infrastructure.MonPermission(global::Briretec.Mos.Core.Permissions.MonOpcUaPermissions.UpdateSettings)]
        [global::System.ComponentModel.Category("Aliases")]
        [global::Briretec.Mos.Core.Metadata.MonSubCategory("Parameters")]
        public global::Briretec.Mos.Core.OpcUa.MonOpcUaAliasMode AliasMode { get; set; }

        // The bounds are given through the double-valued validation attributes as 1d and 10000d,
        // even though the property is an int. Read as milliseconds per the display name, that
        // spans 1 ms to 10 s.
        [global::Briretec.Mos.Core.Transactions.MonCallerAccess(IsAllowed = true)]
        [global::System.ComponentModel.DisplayName("Max. Regex Execution Time (ms)")]
        [global::Briretec.Mos.Core.Infrastructure.MonPermission(global::Briretec.Mos.Core.Permissions.MonOpcUaPermissions.UpdateSettings)]
        [global::Briretec.Mos.Core.Validation.MonDoubleGreaterThanValidation(FieldName = "Max. Regex Execution Time (ms)", Second = 1d)]
        [global::Briretec.Mos.Core.Validation.MonDoubleLessThanValidation(FieldName = "Max. Regex Execution Time (ms)", Second = 10000d)]
        [global::System.ComponentModel.Category("Aliases")]
        [global::Briretec.Mos.Core.Metadata.MonSubCategory("Parameters")]
        public int AliasMaxExecutionTime { get; set; }

        // Only a lower bound of 1 is declared, again through the double-valued attribute. No upper
        // bound attribute is present, so the largest storable value is int.MaxValue, 2147483647.
        [global::Briretec.Mos.Core.Transactions.MonCallerAccess(IsAllowed = true)]
        [global::System.ComponentModel.DisplayName("Max. Subscription Count")]
        [global::Briretec.Mos.Core.Infrastructure.MonPermission(global::Briretec.Mos.Core.Permissions.MonOpcUaPermissions.UpdateSettings)]
        [global::Briretec.Mos.Core.Validation.MonDoubleGreaterThanValidation(FieldName = "Max. Subscription Count", Second = 1d)]
        [global::System.ComponentModel.Category("Startup Settings")]
        [global::Briretec.Mos.Core.Metadata.MonSubCategory("Subscription")]
        public int MaxSubscriptionCount { get; set; }

        // This follows the same pattern as MaxSubscriptionCount, with a lower bound of 1 only. It
        // is grouped under "Startup Settings" but in the "Historical Access" subcategory rather
        // than "Subscription".
        [global::Briretec.Mos.Core.Transactions.MonCallerAccess(IsAllowed = true)]
        [global::System.ComponentModel.DisplayName("Max. History Continuation Points")]
        [global::Briretec.Mos.Core.Infrastructure.MonPermission(global::Briretec.Mos.Core.Permissions.MonOpcUaPermissions.UpdateSettings)]
        [global::Briretec.Mos.Core.Validation.MonDoubleGreaterThanValidation(FieldName = "Max. History Continuation Points", Second = 1d)]
        [global::System.ComponentModel.Category("Startup Settings")]
        [global::Briretec.Mos.Core.Metadata.MonSubCategory("Historical Access")]
        public int MaxHistoryContinuationPoints { get; set; }
    }
}
