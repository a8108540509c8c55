using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Stores.Connectors;
using Briretec.Mos.Stores.Pgsql.DataAddresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Influx.DataAddresses {
  public sealed class NorriliaInfluxConnectorTagAddressPrototype :
    NorriliaDatabaseConnectorAddressPrototype<NorriliaInfluxConnectorTagAddress>,
    INorriliaInfluxConnectorTagAddressPrototype
  {
    internal NorriliaInfluxConnectorTagAddressPrototype (
      NorriliaInfluxConnectorTagAddress original,
      NorriliaPrototypeSettings settings) : base (original, settings) { }

    /// <summary>
    /// Newtonsoft.Json deserializes through this constructor, matching parameters to property
    /// names.
    /// </summary>
    [JsonConstructor]
    private NorriliaInfluxConnectorTagAddressPrototype (
      INorriliaObjectPrototype[] childPrototypes,
      NorriliaPrototypeSettings settings,
      NorriliaDataType dataType) :
      base (childPrototypes, settings, dataType) { }

    /// <summary>
    /// Null tuples give null child prototypes, and the data type is always the address default.
    /// </summary>
    public NorriliaInfluxConnectorTagAddressPrototype (
      NorriliaPrototypeSettings settings,
      [CanBeNull] NorriliaInfluxConnectorTagAddressTuplePrototype[] tuples) : this (
      tuples?.Cast<INorriliaObjectPrototype>().ToArray (), settings, NorriliaInfluxConnectorTagAddress.DefaultDataType) { }

    public NorriliaInfluxConnectorTagAddressPrototype (
      NorriliaPrototypeSettings settings) : this (settings, null) { }

    protected override NorriliaInfluxConnectorTagAddress CreateObject (
      NorriliaTag owner,
      NorriliaSingleId newId,
      NorriliaInstanceOptions options) {
      var ret = new NorriliaInfluxConnectorTagAddress (owner.Context, options);
      // Binds the new address to its tag with this prototype's data type before it is returned.
      owner.SetDataAddressCore (ret, this.DataType);
      return ret;
    }

    protected override void EqualsCore (INorriliaDataAddressPrototype prot,
      NorriliaImmutableFalse trigger) {
      base.EqualsCore (prot, trigger);
      // Any other prototype type never matches.
      if (!(prot is NorriliaInfluxConnectorTagAddressPrototype other)) { trigger.TurnOff (); return; }
      // Beyond the base checks, two prototypes match only when their address keys are equal.
      trigger.TurnOffIf (() => !Equals (NorriliaInfluxConnectorUtils.GetAddressKey (this), NorriliaInfluxConnectorUtils.GetAddressKey (other)));
    }

    protected override void GetHashCodeCore (IList<object> objects) {
      base.GetHashCodeCore (objects);
      // Hashes the same address key that EqualsCore compares.
      objects.Add (NorriliaInfluxConnectorUtils.GetAddressKey (this).GetHashCode ());
      objects.Add (this.FieldKey);
    }

    public override String ToString () {
      return NorriliaDatabaseConnectorUtils.GetDisplayText (this);
    }
  }
}
