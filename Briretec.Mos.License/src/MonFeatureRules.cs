/*
 * Holds one license priority plus a sorted set of named rules, each kept both as expression text
 * and as an NCalc predicate compiled over MonRuleContext. A rule set is built from the built-in
 * defaults, copied from another set, or parsed from a quoted key=value line in which Priority is
 * required and every other entry is compiled as an expression. GetRule falls back to an
 * always-false rule for unknown keys. AddOrReplace merges in another set of the same priority, and
 * the new entries win.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Briretec.Common.Utils;
using Briretec.Mos.License.Properties;
using NCalc;
using NCalc.Handlers;
using NCalc.LambdaCompilation;

namespace Briretec.Mos.License
{
   public class MonFeatureRules
   {
      public const string ChannelsKey = "Channels";
      public const string DevicesKey = "Devices";
      public const string TagsKey = "Tags";
      public const string ExpressionsKey = "Expressions";
      public const string TimeSeriesKey = "TimeSeries";
      public const string PriorityKey = "Priority";
      public const string DefaultPriority = "Type-0";

      /// <summary>
      /// Default limit of at most 16 tags. Channels and devices are unlimited ("true"), while
      /// Expressions and TimeSeries have no default and so fall back to ForbiddenRule.
      /// </summary>
      public static readonly Expression DefaultTagsRule = new Expression($"[{TagsKey}] <= 16");
      public static readonly Expression DefaultChannelsRule = new Expression("true");
      public static readonly Expression DefaultDevicesRule = new Expression("true");
      public static readonly Expression ForbiddenRule = new Expression("false");
      /// <summary>
      /// Compiled once and shared by every lookup of a missing key.
      /// </summary>
      public static readonly Func<MonRuleContext, bool> ForbiddenRuleLambda = ForbiddenRule.ToLambda<MonRuleContext, bool>();

      public string Priority { get; private set; }

      /// <summary>
      /// Sorted by key with the default comparer, so ToDisplayText lists rules alphabetically.
      /// Being immutable, the dictionary can be shared by copies; AddOrReplace swaps in a new one.
      /// </summary>
      ImmutableSortedDictionary<string, (string, Func<MonRuleContext, bool>)> _rules;

      /// <summary>
      /// The copy starts out sharing the same immutable dictionary; a later AddOrReplace on either
      /// instance replaces only that instance's reference.
      /// </summary>
      public MonFeatureRules(MonFeatureRules defaults) : this(defaults.Priority, defaults._rules)
      {

      }

      public MonFeatureRules(string priority, IDictionary<string, (string, Func<MonRuleContext, bool>)> defaults)
      {
         _ = defaults ?? throw new ArgumentNullException(nameof(defaults));
         _rules = defaults.ToImmutableSortedDictionary();
         Priority = priority;
      }

      /// <summary>
      /// Compiles each expression to a lambda here, at construction, keeping its original text for
      /// display.
      /// </summary>
      public MonFeatureRules(string priority, IDictionary<string, Expression> defaults) : this(priority, defaults.ToImmutableDictionary(x => x.Key, x => (x.Value.ExpressionString, x.Value.ToLambda<MonRuleContext, bool>())))
      {

      }

      public override string ToString()
      {
         return ToDisplayText();
      }

      public static MonFeatureRules CreateDefault()
      {
         var dic = new Dictionary<string, Expression>()
         {
            { TagsKey, DefaultTagsRule },
            { ChannelsKey, DefaultChannelsRule },
            { DevicesKey, DefaultDevicesRule }
         };
         return new MonFeatureRules(DefaultPriority, dic);
      }

      public static MonFeatureRules Parse(string text)
      {
         if (string.IsNullOrWhiteSpace(text))
         {
            // The exception message is just the parameter name.
            throw new ArgumentException(nameof(text));
         }

         // Splits the line using ' as the quote character, = between key and value, and , between
         // entries.
         var attributes = MonKeyValueParser.Parse(text, '\'', '=', ',');

         var dic = new MonOrderedDictionaryWrapper<string, Expression>();
         string strPriority = null;

         //Merge: where the key is found replace the value
         foreach ((string key, object valObj) in attributes)
         {
            string val = valObj.ToString();
            if (String.Equals(key, PriorityKey, StringComparison.OrdinalIgnoreCase))
            {
               strPriority = val;
            }
            else
            {
               var expression = new Expression(val);
               dic[key] = expression;
            }
         }

         if (strPriority == null)
         {
            throw new ArgumentException($"The priority for the rule is not specified in the input line ({text}).");
         }
         return new MonFeatureRules(strPriority, dic);
      }

      public (string, Func<MonRuleContext, bool>) GetRule(string key)
      {
         // An unknown key yields the always-false rule, so any availability check on such a key
         // fails.
         if (!_rules.TryGetValue(key, out (string expr, Func<MonRuleContext, bool> func) rule))
         {
            rule = (ForbiddenRule.ExpressionString, ForbiddenRuleLambda);
         }
         return rule;
      }

      public string ToDisplayText()
      {
         StringBuilder stb = new StringBuilder();
         bool first = true;
         foreach ((string key, (string expr, _)) in _rules)
         {
            if (!first)
            {
               stb.Append(", ");
            }
            // Priority is repeated after every rule; the defaults print as "Channels = 'true',
            // Priority = Type-0, Devices = 'true', Priority = Type-0, Tags = '[Tags] <= 16',
            // Priority = Type-0".
            stb.Append($"{key} = '{expr}', Priority = {Priority}");
            first = false;
         }
         return stb.ToString();
      }

      /// <summary>
      /// Throws on null or on a different priority (ordinal string compare). SetItems adds new keys
      /// and replaces existing ones, while keys only present here are kept.
      /// </summary>
      public void AddOrReplace(MonFeatureRules r)
      {
         if (r == null)
         {
            throw new ArgumentNullException(nameof(r));
         }
         if (r.Priority != Priority)
         {
            throw new ArgumentException($"Priority doesn't match (new = {r.Priority}, actual =  {Priority})");
         }

         _rules = _rules.SetItems(r._rules);
      }
   }
}
