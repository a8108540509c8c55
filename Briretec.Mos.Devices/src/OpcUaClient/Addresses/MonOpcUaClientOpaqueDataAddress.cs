using System;
using System.ComponentModel;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Transactions;
using MonPermissionAttribute = Briretec.Mos.Core.Infrastructure.MonPermissionAttribute;


namespace Briretec.Mos.Devices.OpcUaClient.Addresses
{
  /// <summary>
  /// Represents object that contains data required for OpcUaClient opaque data address.
  /// Specify this type when you want to specify the datasource for tags that use the OpcUaClient protocol. 
  /// </summary>
  public sealed class MonOpcUaClientOpaqueDataAddress
    : MonOpcUaClientDataAddress<MonOpcUaClientOpaqueDataAddressPrototype>, IMonOpcUaClientOpaqueDataAddress
  {
    /// <summary>
    /// The attribute name to display for this attribute.
    /// </summary>
    public const string ADDRESS_DISPLAY_NAME = "Address";

    /// <summary>
    /// The default value for Address attribute.
    /// </summary>
    public static readonly Byte[] DEFAULT_ADDRESS = Array.Empty<Byte>();

    /// <summary>
    /// The aspect setting links this field to the Address property so the aspect treats changes to
    /// one as changes to the other.
    /// </summary>
    [MonAspectSettings(RelatedProperties = new[] { nameof(Address) })]
    private Byte[] _address = MonOpcUaClientOpaqueDataAddress.DEFAULT_ADDRESS;

    /// <summary>
    /// Gets prototype related to this object.
    /// </summary>
    /// <param name="settings">Settings to specify kind of prototype.</param>
    /// <returns>Prototype related to the object.</returns>
    public override MonOpcUaClientOpaqueDataAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
    {
      // The prototype takes a copy of the current Address reference, so it shares the array rather
      // than cloning it.
      return new MonOpcUaClientOpaqueDataAddressPrototype(this, settings);
    }

    /// <summary>
    /// Compares this object to the other data address instance.
    /// Allows determine whether sort order of two instances is specific.
    /// </summary>
    /// <param name="other">Other data address instance to compare.</param>
    /// <returns>Result of comparison.</returns>
    public override int CompareTo(IMonDataAddressBase other)
    {
      // The base result comes first. Opaque fields only break ties between addresses that are
      // equal at base level.
      var result = base.CompareTo(other);

      var otherAddress = other as IMonOpcUaClientOpaqueDataAddress;

      // Any other kind of address keeps only the base result, so mixed kinds never reach the byte
      // comparison below.
      if (otherAddress == null)
      {
        return result;
      }

      if (result != 0)
      {
        return result;
      }

      // Bytes are compared through their Base64 text with ordinal rules, so equal byte arrays give
      // zero and the order stays stable between runs. A null Address would throw here, so Address
      // must stay non-null.
      result = String.Compare(Convert.ToBase64String(this.Address), Convert.ToBase64String(otherAddress.Address), StringComparison.Ordinal);

      if (result != 0)
      {
        return result;
      }

      // When two addresses have the same bytes, the data type name decides, ignoring case, so
      // "Int32" and "int32" compare as equal.
      return String.Compare(this.DataType.Name, otherAddress.DataType.Name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Gets type of address object.
    /// </summary>
    public override MonOpcUaClientDataAddressSortOrder OpcUaClientDataAddressType
    {
      // Opaque is the sort group for this address kind, and the base comparison is expected to
      // order the address kinds by it before any bytes are compared.
      get { return MonOpcUaClientDataAddressSortOrder.Opaque; }
    }

    /// <summary>
    /// Gets or sets Address.
    /// </summary>
    [MonCallerAccess]
    [MonPermission(MonTagPermissions.UpdateTag)]
    [DisplayName(ADDRESS_DISPLAY_NAME)]
    public Byte[] Address
    {
      get
      {
        return this._address;
      }

      set
      {
        // The array is stored by reference, so changing its contents later changes this address
        // without going through the setter.
        this._address = value;
      }
    }

    /// <summary>
    /// Creates the address with the data type by default; the prototype then sets the type and
    /// the values it carries.
    /// </summary>
    internal MonOpcUaClientOpaqueDataAddress(IMonContext context, MonInstanceOptions options)
        : this(context, MonOpcUaClientDataAddressUtils.DefaultDatatype, options, default(PostSharp.Aspects.ConstructorDepth))
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MonOpcUaClientOpaqueDataAddress"/> class.
    /// </summary>
    /// <param name="context">Mos execution context.</param>
    /// <param name="dataType">Type of data.</param>
    /// <param name="options">Options specific for instance.</param>
    /// <param name="__depth">PostSharp Argument.</param>
    protected MonOpcUaClientOpaqueDataAddress(IMonContext context, MonDataType dataType, MonInstanceOptions options, PostSharp.Aspects.ConstructorDepth __depth)
      : base(context, dataType, options)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MonOpcUaClientOpaqueDataAddress"/> class.
    /// </summary>
    /// <param name="stamp">Object stamp that must be used to create object.</param>
    /// <param name="dataType">Type of data.</param>
    /// <param name="__depth">PostSharp Argument.</param>
    protected MonOpcUaClientOpaqueDataAddress(MonObjectStamp stamp, MonDataType dataType, PostSharp.Aspects.ConstructorDepth __depth)
      : base(stamp, dataType)
    {
    }

  }
}
