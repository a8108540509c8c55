/*
 * Builds the root Scriban object that templates render against. The constructor registers the
 * print, utils, crypto and text helpers and the context, each under an x-prefixed and a
 * mos_-prefixed name, and imports has_flag. Derived entries supply GetOutputParameters and may
 * override BeforeRender to prepare state before a render. The stage lives on the shared context.
 */
using System;
using System.Collections.Generic;
using Scriban;
using Scriban.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  public readonly struct MonTemplateOutputParameter : IMonTemplateOutputParameter
  {
    public MonTemplateOutputParameter(string name, object value)
    {
      // A null name throws, while a null value is allowed.
      Name = name ?? throw new ArgumentNullException(nameof(name));
      Value = value;
    }

    public string Name { get; }

    public object Value { get; }
  }

  public abstract class MonScribanEntryBase<T> : ScriptObject, IMonScribanEntryBase<T>
    where T : MonScribanContextBase
  {
    public const string DataAccessRead = "da-read";
    public const string DataAccessWrite = "da-write";
    public const string HistoricalAccessRead = "ha-read";

    private readonly T _context;

    public abstract IEnumerable<IMonTemplateOutputParameter> GetOutputParameters();

    protected MonScribanEntryBase(T context)
    {
      // The final true marks each entry read-only, so a template cannot overwrite the helper
      // names.
      SetValue("xprint", MonScribanPrint.Instance, true);
      SetValue("mos_print", MonScribanPrint.Instance, true);

      SetValue("xutils", MonScribanUtils.Instance, true);
      SetValue("mos_utils", MonScribanUtils.Instance, true);

      SetValue("xcrypto", MonScribanCrypto.Instance, true);
      SetValue("mos_crypto", MonScribanCrypto.Instance, true);

      SetValue("xtext", MonScribanText.Instance, true);
      SetValue("mos_text", MonScribanText.Instance, true);

      // The same context object is reachable under ctx and context, and GetContext returns it to
      // .NET callers.
      SetValue("ctx", context, true);
      SetValue("context", context, true);

      this.Import("has_flag", new Func<Enum, string, bool>(HasFlagCore));

      _context = context;
    }

    public virtual void BeforeRender()
    {
    }

    public void SetStage(MonStageInfo stage)
    {
      GetContext().Stage = stage;
    }

    private static bool HasFlagCore(Enum @enum, string item)
    {
      // The flag name is parsed case-insensitively against the value's own enum type. An unknown
      // name throws instead of returning false.
      var e = Enum.Parse(@enum.GetType(), item, true);

      return @enum.HasFlag((Enum)e);
    }

    public MonStageInfo GetStage()
    {
      return GetContext().Stage;
    }

    public T GetContext()
    {
      return _context;
    }
  }
}
