/*
 * Holds the OPC UA server manager's settings as private auto-properties. Each is marked with
 * MonAspectSettings, whose RelatedProperties array names one property spelled as the field name
 * without its underscore and with a capital first letter. The settings are browse flags for tag
 * groups, time series and expressions, integer limits for continuation points, subscription
 * lifetime, and publishing and sampling intervals, client certificate handling, and the alias
 * mode. Nothing here reads or checks the values.
 */
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.OpcUa {
  /// <summary>
  /// Represents a manager of opc ua server.
  /// </summary>
  public sealed partial class MonOpcUaManager : MonManagerBase<IMonRuntimeOpcUaManager, MonOpcUaManagerPrototype> {
    /// <summary>
    /// The related name is a plain string, so the compiler does not tie it to the property it
    /// names.
    /// </summary>
    [MonAspectSettings(RelatedProperties = new string[]{"BrowseTagGroupProperties"})]
    private bool _browseTagGroupProperties { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"BrowseTimeSeriesProperties"})]
    private bool _browseTimeSeriesProperties { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"BrowseTimeSeriesGroupProperties"})]
    private bool _browseTimeSeriesGroupProperties { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"BrowseExpressionProperties"})]
    private bool _browseExpressionProperties { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"BrowseExpressionGroupProperties"})]
    private bool _browseExpressionGroupProperties { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"MaxBrowseContinuationPoints"})]
    private int _maxBrowseContinuationPoints { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"MinSubscriptionLifetime"})]
    private int _minSubscriptionLifetime { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"MaxSubscriptionLifetime"})]
    private int _maxSubscriptionLifetime { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"MinPublishingInterval"})]
    private int _minPublishingInterval { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"MaxPublishingInterval"})]
    private int _maxPublishingInterval { get; set; }

    /// <summary>
    /// Sampling has only a minimum, while subscription lifetime and publishing interval each have a
    /// min and max pair.
    /// </summary>
    [MonAspectSettings(RelatedProperties = new string[]{"MinSamplingInterval"})]
    private int _minSamplingInterval { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"AutoAddClientCertificate"})]
    private bool _autoAddClientCertificate { get; set; }

    /// <summary>
    /// The type comes from the Security namespace imported above.
    /// </summary>
    [MonAspectSettings(RelatedProperties = new string[]{"ClientCertificateVerificationMode"})]
    private MonSslVerificationMode _clientCertificateVerificationMode { get; set; }

    [MonAspectSettings(RelatedProperties = new string[]{"AliasMode"})]
    private MonOpcUaAliasMode _aliasMode { get; set; }
  }
} // end namespace
