/*
 * Declares the settings of the OPC UA manager and a private record for monitored items. Each
 * setting is an automatic property marked NotTrackable and shown under a category (Browse, Client,
 * Security or Aliasing). Each is also bound through MonPropertyAttribute to one member of
 * MonOpcUaManagerPrototype and one of MonOpcUaManagerPrototypeDefaults, named with nameof, so
 * renaming either side breaks the build. The type-extension overrides give fixed answers instead
 * of null. MonOpcUaMonitoredItem groups the objects that belong to one subscribed node.
 */
using PostSharp.Patterns.Threading;
using PostSharp.Serialization;
using System;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using Briretec.Common;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Exceptions;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.OpcUa.Alias;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Security.Extensions;
using Briretec.Mos.Core.Services.Opc;
using Briretec.Mos.Core.Tagging.Runtime;
using Briretec.Mos.Core.Ui.Extensions;
using Briretec.Mos.Core.Ui.Prototypes;
using Briretec.Mos.Core.Utility;
using Briretec.Mos.Core.Utility.Extensions;
using Briretec.Mos.License;
using Opc.Ua;

namespace Briretec.Mos.Core.OpcUa {
  [MonObjectMetadata(
    typeof(MonObjectMetadata),
    "OpcUaProperties",
    "OpcUaPropertiesOrder"
  )]
  [MonProvideObjectMeta(typeof(MonOpcUaManagerObjectMeta), ReturnNewIfNull = true)]
  [MonPrototypeDefaults(
    typeof(MonOpcUaManagerPrototype),
    typeof(MonOpcUaManagerPrototypeDefaults)
  )]
  public sealed partial class MonOpcUaManager :
    MonManagerBase<
      IMonRuntimeOpcUaManager,
      MonOpcUaManagerPrototype
    > ,
    IMonX509CertificateOwner {
    /// <summary>
    /// A plain mutable holder with no logic. Each property keeps its default (null, or
    /// DateTime.MinValue for ServerTimeStamp) until something assigns it, so code that reads an
    /// instance cannot assume any link is set.
    /// </summary>
    private class MonOpcUaMonitoredItem {
      public IMonTagValueBuffer Buffer { get; set; }

      /// <summary>
      /// LinkedTag and LinkedAliasCall are separate properties. Nothing in the class requires
      /// either one to be set, or forbids setting both.
      /// </summary>
      public IMonRuntimeTag LinkedTag { get; set; }

      public IMonRuntimeAliasCall LinkedAliasCall { get; set; }

      /// <summary>
      /// The server the node belongs to, kept as a runtime object and not as an identifier.
      /// </summary>
      public IMonRuntimeOpcUaServer Server { get; set; }

      public ReferenceDescription ReferenceDescription { get; set; }

      /// <summary>
      /// NodeId is kept as a string, apart from ReferenceDescription, whose library type also
      /// carries a node id. Nothing here keeps the two in agreement.
      /// </summary>
      public string NodeId { get; set; }

      /// <summary>
      /// Stays DateTime.MinValue until assigned, which is the only way to tell that no server time
      /// has been stored yet.
      /// </summary>
      public DateTime ServerTimeStamp { get; set; }

      /// <summary>
      /// The OPC UA library's MonitoredItem object for this node.
      /// </summary>
      public MonitoredItem Item { get; set; }
    }

    #region Type extensions

    /// <summary>
    /// Returns true to match the IMonX509CertificateOwner interface this class implements. Because
    /// the property is bool?, a non-null value gives a definite answer instead of leaving it open.
    /// </summary>
    public override bool? SupportsCertificateOwnership => true;

    /// <summary>
    /// Both tracking overrides return false rather than null, so this type gives a definite no for
    /// additions and deletions of child properties.
    /// </summary>
    public override bool? TracksChildPropertiesAdditions => false;

    public override bool? TracksChildPropertiesDeletions => false;
    #endregion

    /// <summary>
    /// Unlike the settings below, this property carries no binding attributes, so no prototype or
    /// default value is tied to it.
    /// </summary>
    public OpcUaConfiguration OpcUaConfiguration { get; set; }

    #region Browse filters

    /// <summary>
    /// The property name differs from its prototype member: BrowseTagGroupProperties maps to
    /// BrowseTagGroups. The other four browse filters follow the same pattern, so search by the
    /// prototype name when tracing a value.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Browse)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.BrowseTagGroups),
      nameof(MonOpcUaManagerPrototypeDefaults.BrowseTagGroups)
    )]
    public bool BrowseTagGroupProperties { get; set; }

    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Browse)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.BrowseTimeSeries),
      nameof(MonOpcUaManagerPrototypeDefaults.BrowseTimeSeries)
    )]
    public bool BrowseTimeSeriesProperties { get; set; }

    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Browse)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.BrowseTimeSeriesGroups),
      nameof(MonOpcUaManagerPrototypeDefaults.BrowseTimeSeriesGroups)
    )]
    public bool BrowseTimeSeriesGroupProperties { get; set; }

    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Browse)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.BrowseExpressions),
      nameof(MonOpcUaManagerPrototypeDefaults.BrowseExpressions)
    )]
    public bool BrowseExpressionProperties { get; set; }

    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Browse)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.BrowseExpressionGroups),
      nameof(MonOpcUaManagerPrototypeDefaults.BrowseExpressionGroups)
    )]
    public bool BrowseExpressionGroupProperties { get; set; }
    #endregion

    #region OPC UA

    /// <summary>
    /// The client limits are plain ints. None of them carries RuntimeMin, unlike
    /// AliasMaxExecutionTime, so no lower bound is declared for them here.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Client)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.MaxBrowseContinuationPoints),
      nameof(MonOpcUaManagerPrototypeDefaults.MaxBrowseContinuationPoints)
    )]
    public int MaxBrowseContinuationPoints { get; set; }

    /// <summary>
    /// MinSubscriptionLifetime and MaxSubscriptionLifetime are two independent properties; nothing
    /// in this class keeps the minimum at or below the maximum.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Client)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.MinSubscriptionLifetime),
      nameof(MonOpcUaManagerPrototypeDefaults.MinSubscriptionLifetime)
    )]
    public int MinSubscriptionLifetime { get; set; }

    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Client)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.MaxSubscriptionLifetime),
      nameof(MonOpcUaManagerPrototypeDefaults.MaxSubscriptionLifetime)
    )]
    public int MaxSubscriptionLifetime { get; set; }

    /// <summary>
    /// Like the lifetime pair, this minimum and the maximum that follows are bound and stored
    /// separately, with no check between them in this class.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Client)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.MinPublishingInterval),
      nameof(MonOpcUaManagerPrototypeDefaults.MinPublishingInterval)
    )]
    public int MinPublishingInterval { get; set; }

    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Client)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.MaxPublishingInterval),
      nameof(MonOpcUaManagerPrototypeDefaults.MaxPublishingInterval)
    )]
    public int MaxPublishingInterval { get; set; }

    /// <summary>
    /// Sampling has only a minimum setting, with no maximum counterpart among these properties.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Client)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.MinSamplingInterval),
      nameof(MonOpcUaManagerPrototypeDefaults.MinSamplingInterval)
    )]
    public int MinSamplingInterval { get; set; }

    /// <summary>
    /// A single count limit; it follows the same prototype and defaults binding as the other client
    /// settings.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Client)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.MaxSubscriptionCount),
      nameof(MonOpcUaManagerPrototypeDefaults.MaxSubscriptionCount)
    )]
    public int MaxSubscriptionCount { get; set; }

    /// <summary>
    /// Kept apart from MaxBrowseContinuationPoints, so browse and history continuation limits can
    /// be set separately.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Client)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.MaxHistoryContinuationPoints),
      nameof(MonOpcUaManagerPrototypeDefaults.MaxHistoryContinuationPoints)
    )]
    public int MaxHistoryContinuationPoints { get; set; }
    #endregion

    #region UA security

    /// <summary>
    /// Read from the prototype's AutoAddClientCertificate, using the defaults member of the same
    /// name.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Security)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.AutoAddClientCertificate),
      nameof(MonOpcUaManagerPrototypeDefaults.AutoAddClientCertificate)
    )]
    public bool AutoAddClientCertificate { get; set; }

    /// <summary>
    /// The new modifier hides an inherited member with the same name. Code that reaches this object
    /// through a base-class reference gets the base member, not this one, so the two can hold
    /// different values.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Security)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.ClientCertificateVerificationMode),
      nameof(MonOpcUaManagerPrototypeDefaults.ClientCertificateVerificationMode)
    )]
    public new MonSslVerificationMode ClientCertificateVerificationMode { get; set; }
    #endregion

    /// <summary>
    /// The enum value that selects the alias mode, bound to the prototype and defaults like the
    /// other settings.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Aliasing)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.AliasMode),
      nameof(MonOpcUaManagerPrototypeDefaults.AliasMode)
    )]
    public MonOpcUaAliasMode AliasMode { get; set; }

    /// <summary>
    /// This is the only property here marked RuntimeMin(0), which sets zero as its declared lower
    /// bound. The unit is not stated in this class.
    /// </summary>
    [GenerateAutomaticProperty]
    [NotTrackable]
    [BrowsableObjectProperty(true, Category = MonPropertyCategories.Aliasing)]
    [Attributes.MonPropertyAttribute(
      nameof(MonOpcUaManagerPrototype.AliasMaxExecutionTime),
      nameof(MonOpcUaManagerPrototypeDefaults.AliasMaxExecutionTime)
    )]
    [RuntimeMin(0)]
    public int AliasMaxExecutionTime { get; set; }
  }
}
