/*
 * Binds a SQL requester prototype and its options to a MonSqlScribanContext. Before each render it
 * clears the context's SQL parameters. It reports the parameters registered during the render as
 * name and value output pairs.
 */
using Briretec.Mos.Stores.DataConnectors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
  public class MonSqlScribanEntry : MonScribanEntryBase<MonSqlScribanContext>
  {
    public MonSqlScribanEntry(IMonSqlRequesterPrototype prototype, MonSqlQueryOptions options, IMonConnectorObtainService dsos,
      IMonParameterConverterService pcs ) :
      base(new MonSqlScribanContext(prototype, options, dsos, pcs))
    {
      if (prototype == null) throw new ArgumentNullException(nameof(prototype));
      if (dsos == null) throw new ArgumentNullException(nameof(dsos));
    }

    public override void BeforeRender()
    {
      base.BeforeRender();

      // Clears the SQL parameters before the template's Param calls register new ones for this
      // render.
      GetContext().ResetSqlParameters();
    }

    public override IEnumerable<IMonTemplateOutputParameter> GetOutputParameters()
    {
      // Uses each parameter's RawName as the output name. The MonTemplateOutputParameter
      // constructor throws if that name is null.
      return GetContext().GetParameters().Select(x => new MonTemplateOutputParameter(x.RawName, x.Value)).Cast<IMonTemplateOutputParameter>();
    }
  }
}
