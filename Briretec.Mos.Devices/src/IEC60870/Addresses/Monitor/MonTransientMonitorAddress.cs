namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
#region Usings

using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
#endregion
/// <summary>
/// Sealed, so the protected constructor below can only be called from inside this class. The type
/// argument binds this address to the transient prototype type.
/// </summary>
public sealed class MonTransientMonitorAddress : MonMonitorDataAddress<MonTransientMonitorAddressPrototype>
{
    //--Methods-----------------------------------------------
    public override MonTransientMonitorAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
    {
        // Each call builds a separate prototype from this address and the given settings.
        return new MonTransientMonitorAddressPrototype(this, settings);
    }

    /// <summary>
    /// Creates the address with its data type and ASDU type by default; the prototype then sets
    /// the values it carries.
    /// </summary>
    internal MonTransientMonitorAddress(IMonContext context, MonInstanceOptions options)
        : base(context, MonDataType.Boolean, MonMonitorASDUType.M_ST, options)
    {
    }

    //--Protected Constructors--------------------------------------
    // -----------------------------------------------------------------------------------------------
    /** Initializes a new instance of the @ref MonTransientMonitorAddress class.
    * @param stamp  The stamp.
    * @param dataType The data type.
    */
    // -----------------------------------------------------------------------------------------------
    protected MonTransientMonitorAddress(MonObjectStamp stamp, MonDataType dataType)
        : base(stamp, dataType)
    {
    }

    /// <summary>
    /// Always Transient. Apart from the prototype type, this value is the only difference from the
    /// COT, Timestamp and Quality addresses.
    /// </summary>
    public override MonMonitorASDUOption Option
    {
        get
        {
            return MonMonitorASDUOption.Transient;
        }
    }
}
}
