/*
 * Holds the per-template state that Scriban entries and the print and utility helpers share. This
 * includes the connector type, operation, timestamp and status column settings, capability and
 * formatting objects, and the current stage. The base constructor copies these once from the
 * requester prototype and the query options. The columnar subclass adds column and group lists
 * taken from columnar options. Derived contexts implement AddOrUpdateParameter, which
 * MonScribanPrint.Param calls to register bound values.
 */
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Briretec.Mos.Core.Runtime.Properties;
using Briretec.Mos.Core.Runtime.Scripts;
using Briretec.Mos.Stores.Runtime.Properties;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
  [SuppressMessage("ReSharper", "RedundantOverridenMember")]
  public abstract class MonScribanContextBase
  {
    private readonly IMonConnectorObtainService _dsos;

    /// <summary>
    /// May be null: the REST entry passes null here, so derived code must not assume a converter
    /// exists.
    /// </summary>
    protected IMonParameterConverterService _pcs;

    /// <summary>
    /// The prototype, options and dsos must be non-null, and a null one throws
    /// ArgumentNullException. The pcs argument is optional.
    /// </summary>
    protected MonScribanContextBase(IMonAbstractRequesterPrototype prototype, MonQueryOptionsBase options, IMonConnectorObtainService dsos, IMonParameterConverterService pcs)
    {
      if (prototype == null) throw new ArgumentNullException(nameof(prototype));
      if (options == null) throw new ArgumentNullException(nameof(options));

      ConnectorType = prototype.ConnectorType;
      _dsos = dsos ?? throw new ArgumentNullException(nameof(dsos));
      _pcs = pcs;

      // Capabilities are looked up by connector type and wrapped, so parameter prefixes and array
      // support follow the connector kind.
      var caps = MonConnectorCapabilities.Find(prototype.ConnectorType);

      Operation = options.Operation;
      TimestampColumnName = prototype.TimestampName;
      TimestampTimeZone = options.TimestampTimeZone;
      TimestampUsage = prototype.TimestampUsage;
      StatusColumnName = prototype.StatusName;
      StatusUsage = prototype.StatusUsage;

      Caps = new MonScribanCapabilities(caps);
      // Formatting takes its quotes and sort phrases from the syntax carried in the options.
      Fmt = new MonScribanFormatting(options.Syntax);
      TimestampOptions = options.TimestampOptions;
    }

    public IMonConnectorObtainService GetDsos()
    {
      return _dsos;
    }

    public string Operation { get; }

    public string TimestampColumnName { get; set; }

    public string StatusColumnName { get; set; }

    protected MonConnectorType ConnectorType { get; }

    public  MonTimestampUsage TimestampUsage { get; set; }

    public  MonStatusUsage StatusUsage { get; set; }

    public MonScribanCapabilities Caps { get; }

    public MonScribanFormatting Fmt { get; }

    /// <summary>
    /// Set and read through the entry's SetStage and GetStage.
    /// </summary>
    public MonStageInfo Stage { get; set; }

    /// <summary>
    /// MonScribanPrint.Param passes the context itself as the last argument, together with the
    /// computed ident and the optional qualifier.
    /// </summary>
    public abstract MonScribanSqlParameter AddOrUpdateParameter(string ident, object value, MonConnectorAddressQualifier? qualifier, bool isTimestamp, MonScribanContextBase context);

    /// <summary>
    /// Defaults to seconds. MonScribanUtils.UnixEpoch uses it whenever a template gives no unit.
    /// </summary>
    public MonTimestampUnit TimeUnit { get; set; } = MonTimestampUnit.Second;

    /// <summary>
    /// MonScribanPrint.Literal compares this with UTC to decide whether timestamp values need
    /// converting.
    /// </summary>
    public TimeZoneInfo TimestampTimeZone { get; }
    
    public MonTimestampOptions TimestampOptions { get; }
  }

  /// <summary>
  /// Adds the column, key, field and group lists from columnar options to the shared context, for
  /// templates that build column-based queries.
  /// </summary>
  public abstract class MonAbstractColumnarScribanContext : MonScribanContextBase
  {
    protected MonAbstractColumnarScribanContext(IMonAbstractRequesterPrototype prototype, MonColumnarQueryOptions options, IMonConnectorObtainService dsos, IMonParameterConverterService pcs) : base(prototype, options, dsos, pcs)
    {
      Columns = options.Columns;
      KeyColumns = options.KeyColumns;
      FieldColumns = options.FieldColumns;
      Groups = options.Groups;
    }

    public IEnumerable<MonTemplateColumn> Columns { get; }

    public IEnumerable<MonTemplateColumn> KeyColumns { get; }

    public IEnumerable<MonTemplateColumn> FieldColumns { get; }

    public MonTemplateGroupCollection Groups { get; }
  }
}
