/*
 * Plugs MySQL-specific address prototypes into the shared time-series address parser base by
 * overriding its factory methods for custom, hash and path addresses. Each override passes the
 * settings straight into a new MySQL prototype and keeps no state of its own.
 */
using System.ComponentModel.DataAnnotations;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.Common.Validation;
using Briretec.Mos.Stores.Metadata;
using Briretec.Mos.Stores.MySql.TsAddresses;
using Briretec.Mos.Stores.StandardSql;
using Newtonsoft.Json;


namespace Briretec.Mos.Stores.MySql
{
  /// <summary>
  /// MonMySqlStoreProvider.ParseAddress creates a new instance for every parse, so no parser
  /// instance is reused between calls.
  /// </summary>
  public class MonMySqlStoreAddressParser
    : MonTimeSeriesDbStoreAddressParser<IMonMySqlStoreAddressPrototype>
  {
    /// <summary>
    /// The settings are forwarded unchanged, and a new prototype is returned on each call.
    /// </summary>
    protected override IMonTimeSeriesDbStoreCustomAddressPrototype CreateCustomAddress
      (
      MonPrototypeSettings settings
      )
    {
      return new MonMySqlStoreCustomAddressPrototype(settings);
    }


    protected override IMonTimeSeriesDbStoreHashAddressPrototype CreateHashAddress
      (
      MonPrototypeSettings settings
      )
    {
      return new MonMySqlStoreHashAddressPrototype(settings);
    }


    protected override IMonTimeSeriesDbStorePathAddressPrototype CreatePathAddress
      (
      MonPrototypeSettings settings
      )
    {
      return new MonMySqlStorePathAddressPrototype(settings);
    }
  }
}
