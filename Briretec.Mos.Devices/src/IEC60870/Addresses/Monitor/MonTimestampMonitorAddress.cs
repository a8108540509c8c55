namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
#region Usings

using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
#endregion
/// <summary>
/// Sealed, so the protected constructor below can only be called from inside this class. The type
/// argument binds this address to the timestamp prototype type.
/// </summary>
public sealed class MonTimestampMonitorAddress : MonMonitorDataAddress<MonTimestampMonitorAddressPrototype>
{
    //--Methods-----------------------------------------------
    public override MonTimestampMonitorAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
    {
        // Each call builds a separate prototype from this address and the given settings.
        return new MonTimestampMonitorAddressPrototype(this, settings);
    }

    /// <summary>
    /// Creates the address with its data type and ASDU type by default; the prototype then sets
    /// the values it carries.
    /// </summary>
    internal MonTimestampMonitorAddress(IMonContext context, MonInstanceOptions options)
        : base(context, MonDataType.DateTime, MonMonitorASDUType.M_SP, options)
    {
    }

    //--Protected Constructors--------------------------------------
    // -----------------------------------------------------------------------------------------------
    /** Initializes a new instance of the @ref MonTimestampMonitorAddress class.
    * @param stamp  The stamp.
    * @param dataType The data type.
    */
    // -----------------------------------------------------------------------------------------------
    protected MonTimestampMonitorAddress(MonObjectStamp stamp, MonDataType dataType)
        : base(stamp, dataType)
    {
    }

    /// <summary>
    /// Always Timestamp. Apart from the prototype type, this value is the only difference from the
    /// COT, Quality and Transient addresses.
    /// </summary>
    public override MonMonitorASDUOption Option
    {
        get
        {
            return MonMonitorASDUOption.Timestamp;
        }
    }
}
}
