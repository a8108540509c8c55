/*
 * Wraps a REST requester prototype and its options in a MonScribanRestContext that has no
 * parameter converter, and reports the headers and query parameters gathered in that context as
 * template output parameters.
 */
using Briretec.Mos.Stores.DataConnectors;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  public readonly struct MonRestTemplateOutputParameter : IMonTemplateOutputParameter
  {
    public MonRestTemplateOutputParameter(string name, object value, bool isHeader, bool isContent)
    {
      Name = name;
      Value = value;
      IsHeader = isHeader;
      IsContent = isContent;
    }

    public string Name { get; }

    public object Value { get; }

    public bool IsHeader { get; }

    public bool IsContent { get; }
  }

  public class MonScribanRestEntry : MonScribanEntryBase<MonScribanRestContext>
  {
    public MonScribanRestEntry(IMonRestRequesterPrototype prototype, MonRestRequestOptions options, IMonConnectorObtainService dsos) :
      base(new MonScribanRestContext(prototype, options, dsos, null))
    {
    }

    public override IEnumerable<IMonTemplateOutputParameter> GetOutputParameters()
    {
      var c = GetContext();

      // Headers keep the isContent flag of each item, so a header entry can be marked as content.
      var headers = c.Headers.GetItems().Select(x => new MonRestTemplateOutputParameter(x.name, x.value, true, x.isContent));
      var parameters = c.QueryParams.GetItems().Select(x => new MonRestTemplateOutputParameter(x.name, x.value, false, false));

      // Headers come first and query parameters follow. Both sequences are lazy, so the context's
      // items are read only when the result is enumerated.
      return headers.Concat(parameters).Cast<IMonTemplateOutputParameter>();
    }
  }
}
