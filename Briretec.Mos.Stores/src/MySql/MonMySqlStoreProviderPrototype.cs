/*
 * Snapshots a MySQL store provider as a prototype and rebuilds providers from it. One constructor
 * captures a live provider, and the JSON constructor restores a prototype from its original id,
 * child prototypes and settings. CreateObject asks the owning store manager to create the provider
 * with the new id and options, and Fill defers entirely to the base class.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Stores.StandardSql;
using Newtonsoft.Json;
using PostSharp.Aspects;
using PostSharp.Aspects.Configuration;
using PostSharp.Extensibility;


namespace Briretec.Mos.Stores.MySql
{
  public sealed class MonMySqlStoreProviderPrototype
    : MonStandardSqlStoreProviderPrototype<MonMySqlStoreProvider>,
      IMonMySqlStoreProviderPrototype
  {
    internal MonMySqlStoreProviderPrototype(
      MonMySqlStoreProvider original,
      MonPrototypeSettings settings
      )
      : base(
        original,
        settings
      )
    {
    }


    /// <summary>
    /// Newtonsoft.Json uses this when deserializing. Because it is private, other code must build
    /// prototypes from a live provider through the internal constructor.
    /// </summary>
    [JsonConstructor]
    private MonMySqlStoreProviderPrototype(
      MonTextId originalId,
      IMonObjectPrototype [] childPrototypes,
      MonPrototypeSettings settings
      )
      : base(
        originalId,
        childPrototypes,
        settings
      )
    {
    }


    protected override MonMySqlStoreProvider CreateObject(
      MonStoreManager owner,
      MonTextId newId,
      MonInstanceOptions options
      )
    {
      return owner.CreateStoreProviderInternal<MonMySqlStoreProvider>(
        newId,
        options
      );
    }


    protected override void Fill(MonMySqlStoreProvider newObject)
    {
      base.Fill(newObject);
    }
  }
}
