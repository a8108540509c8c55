/*
 * Gives templates access to the runtime around the connector. It covers variable lookup in the
 * obtain service's variable space, Unix epoch conversion, text escaping, logging through the
 * owner, and reading tag or expression value states. Lookups by stamp or by dot-separated path go
 * through the owner's runtime context and return null when nothing matches. Value states are
 * wrapped in MonScribanValueState. Methods that take a template context use it to reach the
 * Scriban context and its dsos.
 */
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataSources.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;
using Briretec.Mos.Stores.Runtime.Properties;
using Scriban.Runtime;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  public class MonScribanUtils : ScriptObject
  {
    public static readonly MonScribanUtils Instance = new MonScribanUtils();
    /// <summary>
    /// The UTC reference point that UnixEpoch subtracts from its input.
    /// </summary>
    private static readonly DateTime EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static void ThrowNotSupported(MonTemplateContext context, string message)
    {
      if (context == null) throw new ArgumentNullException(nameof(context));

      // Lets a template abort rendering with its own message. The context must still be non-null.
      throw new NotSupportedException(message);
    }

    public static MonVariableInfo FindVariable(MonTemplateContext context, string ident)
    {
      if (ident == null) throw new ArgumentNullException(nameof(ident));
      if (context == null) throw new ArgumentNullException(nameof(context));

      var variableSpace = context.GetScriban().GetDsos().GetVariableSpace();

      // A missing variable space means the parameters are not initialised yet. The call then fails
      // with a Bad status stamped with the current UTC time.
      if (variableSpace == null)
      {
        throw new MonObtainerException(Resources.MonDataSetPollingGroup_ParametersHaventInitYet, null, MonValueStatus.Bad, DateTime.UtcNow);
      }

      // An unknown ident returns null instead of throwing.
      return variableSpace.TryGetVariable(ident, out var vi) ? vi : null;
    }

    public static object GetVariable(MonTemplateContext context, string ident)
    {
      // Returns null both for an unknown ident and for a variable whose value is null.
      return FindVariable(context, ident)?.Value;
    }

    public static BigInteger UnixEpoch(MonTemplateContext context, DateTime input, MonTimestampUnit? unit = null)
    {
      if (context == null) throw new ArgumentNullException(nameof(context));

      // SpecifyKind relabels the value without shifting it, so a local time is counted as if it
      // were already UTC.
      var t = DateTime.SpecifyKind(input, DateTimeKind.Utc);

      // The unit defaults to the context's TimeUnit, which is seconds unless changed. For 00:01:00
      // on the epoch day, the span handed on is one minute.
      return MonDateTimeUtils.TimeSpanToBigInteger(t.Subtract(EpochStart), unit ?? context.GetScriban().TimeUnit);
    }

    public static string Escape(MonTemplateContext context, string input, string [] charactersForEscaping, string [] escapeSequences)
    {
      if (context == null) throw new ArgumentNullException(nameof(context));

      return MonStringUtils.EscapeText(input, charactersForEscaping, escapeSequences);
    }

    public static DateTime UtcNow()
    {
      return DateTime.UtcNow;
    }

    public static void Log(MonTemplateContext context, int eventType, string message)
    {
      if (context == null) throw new ArgumentNullException(nameof(context));

      MonLogEventType type;

      // The codes 1, 2 and 3 map to information, warning and error. Any other number, such as 0 or
      // 4, logs as information.
      switch (eventType)
      {
        case 1:
          type = MonLogEventType.Information;
          break;
        case 2:
          type = MonLogEventType.Warning;
          break;
        case 3:
          type = MonLogEventType.Error;
          break;
        default:
          type = MonLogEventType.Information;
          break;
      }

      // The message goes to the owner of the connector obtain service.
      context.GetScriban().GetDsos().Owner.Log(message, type);
    }

    private static IMonRuntimeValueContainer FindObject(MonTemplateContext context, MonObjectStamp stamp)
    {
      // A null stamp returns null without touching the runtime context.
      if (stamp == null) return null;

      var rc = context.GetScriban().GetDsos().Owner.RuntimeContext;

      rc.TryGetObject(stamp, out IMonRuntimeValueContainer vo);

      return vo;
    }

    [Description("Gets the state of tag by internal id. This low level interface is only for internal usage.")]
    public static MonScribanValueState GetValueStateByStamp(MonTemplateContext context, MonObjectStamp stamp)
    {
      MonFinalValueState fs = null;

      // When no object is found, GetValueState is skipped, fs stays null and the method returns
      // null.
      FindObject(context, stamp)?.GetValueState(out fs);

      return fs == null ? null : new MonScribanValueState(fs);
    }

    private static IMonRuntimeValueContainer FindObject(MonTemplateContext context, string path, MonObjectType objectType)
    {
      if (path == null) return null;

      var rc = context.GetScriban().GetDsos().Owner.RuntimeContext;

      MonWeakPath weakPath;

      // Only tags and expressions are resolved, and any other object type returns null.
      switch (objectType)
      {
        case MonObjectType.Tag:
          weakPath = MonPathUtils.GetWeakPathToTag(path);
          break;
        case MonObjectType.Expression:
          weakPath = MonPathUtils.GetWeakPathToExpression(path);
          break;
        default:
          return null;
      }

      rc.TryFindObject(weakPath, out IMonRuntimeValueContainer vo);

      return vo;
    }

    [Description("Gets the state of tag by dot separated path.")]
    public static MonScribanValueState GetTagValueState(MonTemplateContext context, string path)
    {
      MonFinalValueState fs = null;

      FindObject(context, path, MonObjectType.Tag)?.GetValueState(out fs);

      return fs == null ? null : new MonScribanValueState(fs);
    }

    [Description("Gets the state of expression by dot separated path.")]
    public static MonScribanValueState GetExpressionValueState(MonTemplateContext context, string path)
    {
      MonFinalValueState fs = null;

      FindObject(context, path, MonObjectType.Expression)?.GetValueState(out fs);

      return fs == null ? null : new MonScribanValueState(fs);
    }

    [Description("Gets a runtime id translated from dot separated path.")]
    public static MonObjectStamp TranslateTagPathToStamp(MonTemplateContext context, string path)
    {
      // Returns null when the path is null or matches no tag.
      return FindObject(context, path, MonObjectType.Tag)?.Stamp;
    }

    [Description("Gets a runtime id translated from dot separated path.")]
    public static MonObjectStamp TranslateExpressionPathToStamp(MonTemplateContext context, string path)
    {
      return FindObject(context, path, MonObjectType.Expression)?.Stamp;
    }
  }
}
