/*
 * A MySQL custom time-series address whose only behaviour of its own is producing a matching MySQL
 * custom-address prototype from itself and the given settings. Both constructors pass their
 * arguments straight to the shared base.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Common.Addresses;
using Briretec.Mos.Stores.MySql;
using Newtonsoft.Json;
using PostSharp.Extensibility;


namespace Briretec.Mos.Stores.MySql.TsAddresses
{
  public sealed class MonMySqlStoreCustomAddress
    : MonTimeSeriesDbStoreCustomAddress<MonMySqlStoreCustomAddressPrototype>,
      IMonMySqlStoreAddress
  {
    internal MonMySqlStoreCustomAddress(
      IMonContext context,
      MonInstanceOptions options
      )
      : base(
        context,
        options
      )
    {
    }


    /// <summary>
    /// Because the class is sealed, this protected constructor is reachable only from within this
    /// class itself.
    /// </summary>
    protected MonMySqlStoreCustomAddress(
      MonObjectStamp stamp
      )
      : base(
        stamp
      )
    {
    }


    #region Methods

    /// <summary>
    /// Returns a new prototype on every call rather than a cached one.
    /// </summary>
    public override MonMySqlStoreCustomAddressPrototype GetKnownPrototype
      (
      MonPrototypeSettings settings
      )
    {
      return new MonMySqlStoreCustomAddressPrototype(
        this,
        settings
      );
    }

    #endregion
  }
}
