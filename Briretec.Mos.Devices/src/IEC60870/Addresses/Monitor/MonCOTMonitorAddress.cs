namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
#region Usings

using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
#endregion
/// <summary>
/// Sealed, so the protected constructor below can only be called from inside this class. The type
/// argument binds this address to the COT prototype type.
/// </summary>
public sealed class MonCOTMonitorAddress : MonMonitorDataAddress<MonCOTMonitorAddressPrototype>
{
    //--Methods-----------------------------------------------
    public override MonCOTMonitorAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
    {
        // Each call returns a new prototype tied to this address and the given settings.
        return new MonCOTMonitorAddressPrototype(this, settings);
    }

    /// <summary>
    /// Creates the address with its data type and ASDU type by default; the prototype then sets
    /// the values it carries.
    /// </summary>
    internal MonCOTMonitorAddress(IMonContext context, MonInstanceOptions options)
        : base(context, MonDataType.Word, MonMonitorASDUType.M_SP, options)
    {
    }

    //--Protected Constructors--------------------------------------
    // -----------------------------------------------------------------------------------------------
    /** Initializes a new instance of the @ref MonCOTMonitorAddress class.
    * @param stamp  The stamp.
    * @param dataType The data type.
    */
    // -----------------------------------------------------------------------------------------------
    protected MonCOTMonitorAddress(MonObjectStamp stamp, MonDataType dataType)
        : base(stamp, dataType)
    {
    }

    /// <summary>
    /// Always COT. Apart from the prototype type, this value is the only difference from the
    /// Timestamp, Quality and Transient addresses.
    /// </summary>
    public override MonMonitorASDUOption Option
    {
        get
        {
            return MonMonitorASDUOption.COT;
        }
    }
}
}
