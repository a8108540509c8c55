namespace Briretec.Mos.Devices.IEC60870.Addresses.Monitor
{
#region Usings

using Briretec.Mos.Core;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
#endregion
/// <summary>
/// Sealed, so the protected constructor below can only be called from inside this class. The type
/// argument binds this address to the quality prototype type.
/// </summary>
public sealed class MonQualityMonitorAddress : MonMonitorDataAddress<MonQualityMonitorAddressPrototype>
{
    //--Methods-----------------------------------------------
    public override MonQualityMonitorAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
    {
        // Each call returns a new prototype tied to this address and the given settings.
        return new MonQualityMonitorAddressPrototype(this, settings);
    }

    /// <summary>
    /// Creates the address with its data type and ASDU type by default; the prototype then sets
    /// the values it carries.
    /// </summary>
    internal MonQualityMonitorAddress(IMonContext context, MonInstanceOptions options)
        : base(context, MonDataType.Byte, MonMonitorASDUType.M_SP, options)
    {
    }

    //--Protected Constructors--------------------------------------
    // -----------------------------------------------------------------------------------------------
    /** Initializes a new instance of the @ref MonQualityMonitorAddress class.
    * @param stamp  The stamp.
    * @param dataType The data type.
    */
    // -----------------------------------------------------------------------------------------------
    protected MonQualityMonitorAddress(MonObjectStamp stamp, MonDataType dataType)
        : base(stamp, dataType)
    {
    }

    /// <summary>
    /// Always Quality. Apart from the prototype type, this value is the only difference from the
    /// COT, Timestamp and Transient addresses.
    /// </summary>
    public override MonMonitorASDUOption Option
    {
        get
        {
            return MonMonitorASDUOption.Quality;
        }
    }
}
}
