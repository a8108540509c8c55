/*
 * Abstract prototype that captures the IEC 60870 settings of a device object and writes them onto
 * a newly built object. The copy constructor reads sixteen settings from an existing object. Fill
 * lets the base class fill its own state first, then assigns the same sixteen settings. Adding a
 * setting means updating the property list, the copy constructor and Fill together, or the value
 * will not survive a round trip.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Devices.IEC60870
{
    public abstract class MonIEC60870DevicePrototype<TOwner, TObject> : MonEventDevicePrototype<TOwner, TObject>, IMonIEC60870DevicePrototype, IMonCommonIEC60870Device
        where TOwner : IMonSummaryTrackingObject
        where TObject : IMonIEC60870Device
    {
    protected MonIEC60870DevicePrototype(TObject original, MonPrototypeSettings settings)
        : base(original, settings)
    {
        TimeSyncInterval = original.TimeSyncInterval;
        TimeSyncMode = original.TimeSyncMode;
        DeviceTimeZone = original.DeviceTimeZone;
        TimeSyncInitialization = original.TimeSyncInitialization;
        GIInterval = original.GIInterval;
        GIMode = original.GIMode;
        GIInitialization = original.GIInitialization;
        CIInterval = original.CIInterval;
        CIMode = original.CIMode;
        CIInitialization = original.CIInitialization;
        CommonAddress = original.CommonAddress;
        EnableReads = original.EnableReads;
        TestInterval = original.TestInterval;
        TestMode = original.TestMode;
        DiscardOldest = original.DiscardOldest;
        CommandWaitTime = original.CommandWaitTime;
    }

    /// <summary>
    /// Used when only an id and child prototypes are known, so every setting keeps its type
    /// default: zero intervals and address, false flags, a null time zone and zero-valued enums.
    /// Note that the base call takes settings before the child array, unlike this constructor's own
    /// parameter order.
    /// </summary>
    protected MonIEC60870DevicePrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
        : base(originalId, settings, childPrototypes)
    {
    }

    protected override void Fill(TObject newObject)
    {
        // The base state is filled before the IEC values are copied, so these assignments are the
        // last writes to these members in this method.
        base.Fill(newObject);

        newObject.TimeSyncInterval = TimeSyncInterval;
        newObject.TimeSyncMode = TimeSyncMode;
        newObject.DeviceTimeZone = DeviceTimeZone;
        newObject.TimeSyncInitialization = TimeSyncInitialization;
        newObject.GIInterval = GIInterval;
        newObject.GIMode = GIMode;
        newObject.GIInitialization = GIInitialization;
        newObject.CIInterval = CIInterval;
        newObject.CIMode = CIMode;
        newObject.CIInitialization = CIInitialization;
        newObject.CommonAddress = CommonAddress;
        newObject.EnableReads = EnableReads;
        newObject.TestInterval = TestInterval;
        newObject.TestMode = TestMode;
        newObject.DiscardOldest = DiscardOldest;
        newObject.CommandWaitTime = CommandWaitTime;
    }

    /// <summary>
    /// Intervals, address and wait time are copied exactly as given, with no range or sign check in
    /// this class.
    /// </summary>
    public int TimeSyncInterval { get; set; }

    public MonIEC60870Schedule TimeSyncMode { get; set; }

    /// <summary>
    /// Left null by the id-based constructor, and Fill passes that null on unchanged.
    /// </summary>
    public string DeviceTimeZone { get; set; }

    public MonIEC60870Initialization TimeSyncInitialization { get; set; }

    public int GIInterval { get; set; }

    public MonIEC60870Schedule GIMode { get; set; }

    public MonIEC60870Initialization GIInitialization { get; set; }

    public int CIInterval { get; set; }

    public MonIEC60870Schedule CIMode { get; set; }

    public MonIEC60870Initialization CIInitialization { get; set; }

    public int TestInterval { get; set; }

    public MonIEC60870Schedule TestMode { get; set; }

    public int CommonAddress { get; set; }

    public bool EnableReads { get; set; }

    public bool DiscardOldest { get; set; }

    public int CommandWaitTime { get; set; }
}
}
