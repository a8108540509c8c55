/*
 * Holds the per-device address and link settings of an IEC 60870 primary device as plain
 * field-backed properties, each guarded by the update-device permission and, for the integer ones,
 * by bound checks that take their limits from the constants declared here. The context-based
 * constructor fills the COT size, IOA size and maximum ASDU size from abstract defaults that each
 * concrete device type supplies. The CA size, originator address and queue size instead start from
 * constant field initializers.
 */
using System.ComponentModel;
using Briretec.Common;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Devices.IEC60870.Runtime;
using Briretec.Mos.Devices.IEC60870.Validation;
using Briretec.Mos.Devices.Metadata;
using Newtonsoft.Json;

namespace Briretec.Mos.Devices.IEC60870;

/// <summary>
/// Generic base for primary devices; the type parameters fix the parent, prototype, sub-device and
/// runtime types that the IEC 60870 device base is built on.
/// </summary>
[MonObjectMetadata(typeof(MonDeviceMetadata), "Iec60870PrimaryProperties")]
public abstract class MonIEC60870PrimaryDevice<TParent, TPrototype, TSubDevice, TRuntime>
  : MonIEC60870Device<TParent, TRuntime, TPrototype, MonSubDeviceCollection<IMonDeviceBase, IMonSubDevice>,
      TSubDevice>, IMonIEC60870PrimaryDevice
  where TParent : IMonTrackingObject, IMonContextDependent
  where TPrototype : IMonIEC60870PrimaryDevicePrototype
  where TSubDevice : IMonIEC60870SubDevice
  where TRuntime : IMonRuntimeIEC60870PrimaryDevice
{
#region Constructors

  /// <summary>
  /// Seeds the three settings whose defaults differ per subclass. The abstract getters run before
  /// the subclass constructor body, so overrides must not rely on subclass instance fields.
  /// </summary>
  protected MonIEC60870PrimaryDevice(IMonContext context, MonTextId id, MonInstanceOptions options)
    : base(context, id, options)
  {
    SizeOfCOT = DefaultSizeOfCOT;
    SizeOfIOA = DefaultSizeOfIOA;
    MaxASDUSize = DefaultMaxASDUSize;
  }

  /// <summary>
  /// Assigns no defaults, so in this constructor body only the field initializers apply: CA two
  /// octets, originator address 0, queue size 0.
  /// </summary>
  protected MonIEC60870PrimaryDevice(MonTextId id, MonObjectStamp stamp, TSubDevice[] subDevices)
    : base(id, stamp, subDevices)
  {
  }

#endregion

#region Public properties

  /// <summary>
  /// Initial value of the CA size field, which both constructors leave unchanged.
  /// </summary>
  public const MonSizeOfCA DEFAULT_SIZE_OF_CA = MonSizeOfCA.TwoOctets;
  [MonAspectSettings(RelatedProperties = new[] { nameof(SizeOfCA) })]
  private MonSizeOfCA _sizeOfCa = DEFAULT_SIZE_OF_CA;

  /// <summary>
  /// Changing any of these settings requires the Update Device permission.
  /// </summary>
  [MonPermission(MonDevicePermissions.UpdateDevice)]
  [MonCallerAccess]
  [DisplayName(SIZE_OF_CA_DISPLAY_NAME)]
  [MonSizeOfCommonAddressValidation]
  [Category("Address Settings")]
  public MonSizeOfCA SizeOfCA
  {
    get => _sizeOfCa;
    set => _sizeOfCa = value;
  }

  /// <summary>
  /// Starts unassigned and is set only by the context-based constructor from DefaultSizeOfCOT.
  /// </summary>
  [MonAspectSettings(RelatedProperties = new[] { nameof(SizeOfCOT) })]
  private MonSizeOfCOT _sizeOfCot;

  [MonPermission(MonDevicePermissions.UpdateDevice)]
  [MonCallerAccess]
  [DisplayName(SIZE_OF_COT_DISPLAY_NAME)]
  [Category("Address Settings")]
  public MonSizeOfCOT SizeOfCOT
  {
    get => _sizeOfCot;
    set => _sizeOfCot = value;
  }

  [MonAspectSettings(RelatedProperties = new[] { nameof(SizeOfIOA) })]
  private MonSizeOfIOA _sizeOfIoa;

  [MonPermission(MonDevicePermissions.UpdateDevice)]
  [MonCallerAccess]
  [DisplayName(SIZE_OF_IOA_DISPLAY_NAME)]
  [Category("Address Settings")]
  public MonSizeOfIOA SizeOfIOA
  {
    get => _sizeOfIoa;
    set => _sizeOfIoa = value;
  }

  [MonAspectSettings(RelatedProperties = new[] { nameof(MaxASDUSize) })]
  private int _maxAsduSize;

  /// <summary>
  /// The two validation attributes compare the value against MIN_MAX_ASDU_SIZE and
  /// MAX_MAX_ASDU_SIZE, which are 6 and 249.
  /// </summary>
  [MonPermission(MonDevicePermissions.UpdateDevice)]
  [MonCallerAccess]
  [DisplayName(MAX_ASDU_SIZE_DISPLAY_NAME)]
  [MonIntGreaterThanValidation(FieldName = MAX_ASDU_SIZE_DISPLAY_NAME, Second = MIN_MAX_ASDU_SIZE)]
  [MonIntLessThanValidation(FieldName = MAX_ASDU_SIZE_DISPLAY_NAME, Second = MAX_MAX_ASDU_SIZE)]
  [Category("General")]
  [MonSubCategory("Link")]
  public int MaxASDUSize
  {
    get => _maxAsduSize;
    set => _maxAsduSize = value;
  }

  /// <summary>
  /// Lower and upper bounds that the MaxASDUSize validators read; changing them changes the
  /// accepted range.
  /// </summary>
  public const int MIN_MAX_ASDU_SIZE = 6;
  public const int MAX_MAX_ASDU_SIZE = 249;

  /// <summary>
  /// Supplied by each concrete device and read only by the context-based constructor, so changing
  /// an override alters new instances but not devices built with the other constructor.
  /// </summary>
  protected abstract MonSizeOfCOT DefaultSizeOfCOT { get; }
  protected abstract MonSizeOfIOA DefaultSizeOfIOA { get; }
  protected abstract int DefaultMaxASDUSize { get; }

  public const int DEFAULT_ORIGINATOR_ADDRESS = 0;
  [MonAspectSettings(RelatedProperties = new[] { nameof(OriginatorAddress) })]
  private int _originatorAddress = DEFAULT_ORIGINATOR_ADDRESS;

  /// <summary>
  /// Checked against MIN_ORIGINATOR_ADDRESS and MAX_ORIGINATOR_ADDRESS, which are 0 and 254; the
  /// default of 0 equals the lower bound.
  /// </summary>
  [MonPermission(MonDevicePermissions.UpdateDevice)]
  [MonCallerAccess]
  [DisplayName(ORIGINATOR_ADDRESS_DISPLAY_NAME)]
  [MonIntGreaterThanValidation(FieldName = ORIGINATOR_ADDRESS_DISPLAY_NAME, Second = MIN_ORIGINATOR_ADDRESS)]
  [MonIntLessThanValidation(FieldName = ORIGINATOR_ADDRESS_DISPLAY_NAME, Second = MAX_ORIGINATOR_ADDRESS)]
  [Category("Address Settings")]
  public int OriginatorAddress
  {
    get => _originatorAddress;
    set => _originatorAddress = value;
  }

  /// <summary>
  /// Default of 0 equals MIN_MAX_QUEUE_SIZE.
  /// </summary>
  public const int DEFAULT_MAX_QUEUE_SIZE = 0;
  [MonAspectSettings(RelatedProperties = new[] { nameof(MaxQueueSize) })]
  private int _maxQueueSize = DEFAULT_MAX_QUEUE_SIZE;

  [MonPermission(MonDevicePermissions.UpdateDevice)]
  [MonCallerAccess]
  [DisplayName(MAX_QUEUE_SIZE_DISPLAY_NAME)]
  [MonIntGreaterThanValidation(FieldName = MAX_QUEUE_SIZE_DISPLAY_NAME, Second = MIN_MAX_QUEUE_SIZE)]
  [MonIntLessThanValidation(FieldName = MAX_QUEUE_SIZE_DISPLAY_NAME, Second = MAX_MAX_QUEUE_SIZE)]
  [Category("General")]
  [MonSubCategory("Main")]
  public int MaxQueueSize
  {
    get => _maxQueueSize;
    set => _maxQueueSize = value;
  }


  /// <summary>
  /// These strings serve as both the displayed names and the FieldName given to validators, so
  /// renaming one changes both.
  /// </summary>
  public const string SIZE_OF_CA_DISPLAY_NAME = "Size of CA";

  public const string SIZE_OF_COT_DISPLAY_NAME = "Size of COT";
  public const string SIZE_OF_IOA_DISPLAY_NAME = "Size of IOA";

  public const string MAX_ASDU_SIZE_DISPLAY_NAME = "Max. ASDU Size";


  public const string ORIGINATOR_ADDRESS_DISPLAY_NAME = "Originator Address";

  public const int MIN_ORIGINATOR_ADDRESS = 0;
  public const int MAX_ORIGINATOR_ADDRESS = 254;


  public const string MAX_QUEUE_SIZE_DISPLAY_NAME = "Max. Queue Size";

  /// <summary>
  /// Bounds for MaxQueueSize, from 0 to one million, read by its validators.
  /// </summary>
  public const int MIN_MAX_QUEUE_SIZE = 0;
  public const int MAX_MAX_QUEUE_SIZE = 1000000;

#endregion
}
