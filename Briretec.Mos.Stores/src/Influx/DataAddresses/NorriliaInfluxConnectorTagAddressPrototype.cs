/*
 * A prototype for an Influx connector tag address. It can be built from an existing address,
 * deserialized by Newtonsoft.Json through the private constructor, or made from optional tuple
 * prototypes using the default data type. It is later turned into a concrete address on a tag.
 * Equality and hashing extend the base checks with the key from
 * MonInfluxConnectorUtils.GetAddressKey.
 */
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
  public sealed class MonInfluxConnectorTagAddressPrototype :
    MonDatabaseConnectorAddressPrototype<MonInfluxConnectorTagAddress>,
    IMonInfluxConnectorTagAddressPrototype
  {
    internal MonInfluxConnectorTagAddressPrototype (
      MonInfluxConnectorTagAddress original,
      MonPrototypeSettings settings) : base (original, settings) { }

    [JsonConstructor]
    private MonInfluxConnectorTagAddressPrototype (
      IMonObjectPrototype[] childPrototypes,
      MonPrototypeSettings settings,
      MonDataType dataType) :
      base (childPrototypes, settings, dataType) { }

    /// <summary>
    /// Tuples become the child prototypes. Null tuples pass null children. The data type is always
    /// MonInfluxConnectorTagAddress.DefaultDataType.
    /// </summary>
    public MonInfluxConnectorTagAddressPrototype (
      MonPrototypeSettings settings,
      [CanBeNull] MonInfluxConnectorTagAddressTuplePrototype[] tuples) : this (
      tuples?.Cast<IMonObjectPrototype>().ToArray (), settings, MonInfluxConnectorTagAddress.DefaultDataType) { }

    public MonInfluxConnectorTagAddressPrototype (
      MonPrototypeSettings settings) : this (settings, null) { }

    protected override MonInfluxConnectorTagAddress CreateObject (
      MonTag owner,
      MonSingleId newId,
      MonInstanceOptions options) {
      var ret = new MonInfluxConnectorTagAddress (owner.Context, this.DataType, options);
      // The new address is attached to the owner tag with this prototype's data type before it is
      // returned.
      owner.SetDataAddressCore (ret, this.DataType);
      return ret;
    }

    protected override void EqualsCore (IMonDataAddressPrototype prot,
      MonImmutableFalse trigger) {
      base.EqualsCore (prot, trigger);
      // A prototype of any other type is never equal, so the trigger is turned off and the key
      // comparison is skipped.
      if (!(prot is MonInfluxConnectorTagAddressPrototype other)) { trigger.TurnOff (); return; }
      trigger.TurnOffIf (() => !Equals (MonInfluxConnectorUtils.GetAddressKey (this), MonInfluxConnectorUtils.GetAddressKey (other)));
    }

    protected override void GetHashCodeCore (IList<object> objects) {
      base.GetHashCodeCore (objects);
      // Equal prototypes share an address key, so its hash is added alongside the base values.
      objects.Add (MonInfluxConnectorUtils.GetAddressKey (this).GetHashCode ());
      objects.Add (this.FieldKey);
    }

    public override String ToString () {
      // Display text comes from the shared database-connector helper.
      return MonDatabaseConnectorUtils.GetDisplayText (this);
    }
  }
}
