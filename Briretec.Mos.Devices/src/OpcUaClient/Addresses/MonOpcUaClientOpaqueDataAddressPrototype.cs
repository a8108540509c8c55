using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Newtonsoft.Json;


namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
  /// <summary>
  /// Represents prototype for <see cref="MonOpcUaClientOpaqueDataAddress"/>.
  /// Specify this type when you want to specify the datasource for tags that use the OpcUaClient protocol. 
  /// </summary>
  public sealed class MonOpcUaClientOpaqueDataAddressPrototype
    : MonOpcUaClientDataAddressPrototype<MonOpcUaClientOpaqueDataAddress>, IMonOpcUaClientOpaqueDataAddressPrototype
  {
    /// <summary>
    /// Arrays are compared by their contents, because reference equality would treat equal byte
    /// strings as different.
    /// </summary>
    private readonly MonOpcUaClientDataAddressUtils.MonByteArrayEqualityComparer _equalityComparer =
      new MonOpcUaClientDataAddressUtils.MonByteArrayEqualityComparer();

    private Byte[] _address = MonOpcUaClientOpaqueDataAddress.DEFAULT_ADDRESS;

    internal MonOpcUaClientOpaqueDataAddressPrototype(
      MonOpcUaClientOpaqueDataAddress original,
      MonPrototypeSettings settings)
      : base(original, settings)
    {
      // The reference is copied and not cloned, so later changes to the contents of the original
      // array also show up in this prototype.
      this.Address = original.Address;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MonOpcUaClientOpaqueDataAddressPrototype"/> class.
    /// </summary>
    /// <param name="settings">Settings to specify additional properties of created object.</param>
    public MonOpcUaClientOpaqueDataAddressPrototype(MonPrototypeSettings settings)
      : base(Array.Empty<IMonObjectPrototype>(), settings, MonOpcUaClientDataAddressUtils.DefaultDatatype)
    {
    }

    /// <summary>
    /// Used by Newtonsoft.Json during deserialization. Address keeps the empty default unless the
    /// serializer sets it through the property.
    /// </summary>
    [JsonConstructor]
    private MonOpcUaClientOpaqueDataAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings, MonDataType dataType)
      : base(childPrototypes, settings, dataType)
    {
    }

    /// <summary>
    /// Fills <see cref="MonOpcUaClientOpaqueDataAddress" />.
    /// </summary>
    /// <param name="newObject">Object <see cref="MonOpcUaClientOpaqueDataAddress" /> to fill.</param>
    protected override void Fill(MonOpcUaClientOpaqueDataAddress newObject)
    {
      base.Fill(newObject);

      // The new object gets the same array reference, so the address and its prototype share the
      // bytes.
      newObject.Address = this.Address;
    }

    /// <summary>
    /// Creates the instance of <see cref="MonOpcUaClientOpaqueDataAddress" /> to fill.
    /// </summary>
    /// <param name="owner">The owner of tags.</param>
    /// <param name="newId">New id.</param>
    /// <param name="options">The options.</param>
    /// <returns>
    /// An instance of <see cref="MonOpcUaClientOpaqueDataAddress" />.
    /// </returns>
    protected override MonOpcUaClientOpaqueDataAddress CreateObject(MonTag owner, MonSingleId newId, MonInstanceOptions options)
    {
      var result = new MonOpcUaClientOpaqueDataAddress(owner.Context, options);

      // The tag attaches the new address together with the prototype's data type, because the
      // constructor here does not take a data type.
      owner.SetDataAddressCore(result, this.DataType);

      return result;
    }

    /// <summary>
    /// Checks equality of prototype and itself.
    /// </summary>
    /// <param name="prot">Prototype to check.</param>
    /// <param name="trigger">Trigger to turn off when result is false.</param>
    protected override void EqualsCore(IMonDataAddressPrototype prot, MonImmutableFalse trigger)
    {
      base.EqualsCore(prot, trigger);

      // A prototype of a different type is never equal, so the trigger is turned off before
      // Address is read.
      if (!(prot is MonOpcUaClientOpaqueDataAddressPrototype typed))
      {
        trigger.TurnOff();

        return;
      }

      // Two prototypes count as equal only when their byte contents match, which keeps equality in
      // line with the hash below.
      trigger.TurnOffIf(() => !this._equalityComparer.Equals(this.Address, typed.Address));
    }

    /// <summary>
    /// Gets unique code for prototype and uses it in result list.
    /// </summary>
    /// <param name="objects">List to add to.</param>
    protected override void GetHashCodeCore(IList<object> objects)
    {
      base.GetHashCodeCore(objects);

      // Each byte goes into the hash list in order, so equal contents give equal hashes. A 3-byte
      // address adds 3 entries, and a null Address would throw.
      foreach (var value in this.Address)
      {
        objects.Add(value);
      }
    }

    /// <summary>
    /// Gets or sets Address.
    /// </summary>
    public Byte[] Address
    {
      get
      {
        return this._address;
      }

      set
      {
        this._address = value;
      }
    }
  }
}
