/*
 * Supplies template functions that turn sort orders, identifiers, values and parameters into
 * connector-specific query text. They use the formatting and capability objects of the Scriban
 * context reached through the template context. Literal writes a value inline as text. Param
 * instead registers the value through AddOrUpdateParameter and returns only its placeholder.
 * VarParam and VarLiteral first resolve a variable by ident through MonScribanUtils.FindVariable.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;
using Briretec.Mos.Stores.Runtime.Properties;
using Scriban.Runtime;
using System;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  /// <summary>
  /// Provides functions over object to format the text.
  /// </summary>
  public class MonScribanPrint : ScriptObject
  {
    public static readonly MonScribanPrint Instance = new MonScribanPrint();

    /// <summary>
    /// Keys a plain script object needs for Param. The ident and value keys are required, while the
    /// timestamp flag and qualifier are optional.
    /// </summary>
    public const string PARAM_IDENT = "param_ident";
    public const string PARAM_VALUE = "param_value";
    public const string PARAM_IS_TIMESTAMP = "is_timestamp";
    public const string PARAM_QUALIFIER = "param_qualifier";

    public static string So(MonTemplateContext context, MonSortOrder sortOrder)
    {
      if (context == null) throw new ArgumentNullException(nameof(context));

      MonScribanContextBase sc = context.GetScriban();

      // Only ascending and descending are handled, and any other value throws
      // ArgumentOutOfRangeException.
      switch (sortOrder)
      {
        case MonSortOrder.Asc: return sc.Fmt.AscPhrase;
        case MonSortOrder.Desc: return sc.Fmt.DescPhrase;
        default: throw new ArgumentOutOfRangeException();
      }
    }

    public static string Ident(MonTemplateContext context, string name, string prefix = null, string postfix = null)
    {
      if (context == null) throw new ArgumentNullException(nameof(context));

      // A null name returns null rather than a pair of empty quotes.
      if (name == null) return null;

      MonScribanFormatting fmt = context.GetScriban().Fmt;

      // With quotes " and ", prefix "t." and name col, the result is t."col". A null prefix or
      // postfix adds nothing.
      return prefix + fmt.StartIdentQuote + name + fmt.EndIdentQuote + postfix;
    }

    public static string Literal(MonTemplateContext context, object subject)
    {
      if (context == null) throw new ArgumentNullException(nameof(context));

      if (subject == null) return null;

      var sc = context.GetScriban();
      object value;

      // Convert UTC to timezone time for time stamps.
      if (subject is MonTemplateGroupItem groupItem)
      {
        // Only timestamp columns whose value is a DateTime are shifted. For example, 12:00 UTC
        // with a UTC+2 zone becomes 14:00. When the zone is UTC, the value is kept unchanged.
        if (groupItem.Column.IsTimestamp)
        {
          if (groupItem.Value is DateTime time)
          {
            if (!sc.TimestampTimeZone.Equals(TimeZoneInfo.Utc))
            {
              value = TimeZoneInfo.ConvertTimeFromUtc(time, sc.TimestampTimeZone);
            }
            else
            {
              value = groupItem.Value;
            }
          }
          else
          {
            value = groupItem.Value;
          }
        }
        else
        {
          value = groupItem.Value;
        }
      }
      else if (subject is MonVariableInfo vi)
      {
        value = vi.Value;
      }
      else
      {
        value = subject;
      }

      // Arrays are rejected when the connector cannot render them. A null value passes this check.
      if (!sc.Caps.CanRenderArray && value?.GetType().IsArray == true) throw new ArgumentException(Resources.Error_ArraysNotSupported);

      return MonExpressionValue.ValueToLiteral(value, sc.Fmt);
    }

    public static string Param(MonTemplateContext context, object subject)
    {
      if (subject == null) throw new ArgumentNullException(nameof(subject));
      if (context == null) throw new ArgumentNullException(nameof(context));

      var sc = context.GetScriban();

      if (subject is MonTemplateGroupItem tgi)
      {
        // For owner index 2 and item index 5, the ident is __intpar_item_2_5, so the same item
        // always maps to the same ident.
        var ident = "__intpar" + "_item_" + tgi.GetOwner().Index + "_" + tgi.Index;

        sc.AddOrUpdateParameter(ident, tgi.Value, tgi.Qualifier, tgi.Column.IsTimestamp, sc);

        // With named parameters and a prefix of @, the result is @__intpar_item_2_5. Otherwise
        // only the bare prefix is returned as a positional marker.
        return sc.Caps.UseNamedParameter ? sc.Caps.ParameterPrefix + ident : sc.Caps.ParameterPrefix;
      }

      if (subject is MonVariableInfo vi)
      {
        // Variables are never treated as timestamps here.
        sc.AddOrUpdateParameter(vi.Ident, vi.Value, vi.Qualifier, false, sc);

        return sc.Caps.UseNamedParameter ? sc.Caps.ParameterPrefix + vi.Ident : sc.Caps.ParameterPrefix;
      }

      if (subject is ScriptObject so && so.ContainsKey(PARAM_IDENT) && so.ContainsKey(PARAM_VALUE))
      {
        // A non-string ident becomes null through the as cast.
        var ident = so[PARAM_IDENT] as string;
        var value = so[PARAM_VALUE];
        bool isTimestamp = false;
        object oIsTimestamp;

        if (so.TryGetValue(PARAM_IS_TIMESTAMP, out oIsTimestamp))
        {
          // The stored flag must be a bool, or this cast throws.
          isTimestamp = (bool)oIsTimestamp;
        }
        MonConnectorAddressQualifier? qualifier = null;

        if (so.TryGetValue(PARAM_QUALIFIER, out oIsTimestamp) && oIsTimestamp != null)
        {
          // The qualifier is parsed case-insensitively from its text, and an unknown name throws.
          // A null entry leaves the qualifier null.
          qualifier = Enum.Parse<MonConnectorAddressQualifier>(oIsTimestamp.ToString() ?? string.Empty, true);
        }

        sc.AddOrUpdateParameter(ident, value, qualifier, isTimestamp, sc);

        return sc.Caps.UseNamedParameter ? sc.Caps.ParameterPrefix + ident : sc.Caps.ParameterPrefix;
      }

      // Any other subject type throws, naming the type in the message.
      throw new ArgumentException("Object type (" + subject.GetType().Name + ") is not supported");
    }

    public static string VarParam(MonTemplateContext context, string ident)
    {
      if (ident == null) throw new ArgumentNullException(nameof(ident));
      if (context == null) throw new ArgumentNullException(nameof(context));

      // An unknown ident yields null here, which makes Param throw ArgumentNullException.
      var vi = MonScribanUtils.FindVariable(context, ident);

      return Param(context, vi);
    }

    public static string VarLiteral(MonTemplateContext context, string ident)
    {
      if (ident == null) throw new ArgumentNullException(nameof(ident));
      if (context == null) throw new ArgumentNullException(nameof(context));

      // An unknown ident yields null, so Literal returns null.
      var vi = MonScribanUtils.FindVariable(context, ident);

      return Literal(context, vi);
    }
  }
}
