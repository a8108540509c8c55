// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// Cause of transmission, the low six bits of the COT field.
    /// </summary>
    public enum CauseOfTransmission
    {
        Periodic = 1,
        BackgroundScan = 2,
        Spontaneous = 3,
        Initialized = 4,
        Request = 5,
        Activation = 6,
        ActivationCon = 7,
        Deactivation = 8,
        DeactivationCon = 9,
        ActivationTermination = 10,
        ReturnInfoRemote = 11,
        ReturnInfoLocal = 12,
        FileTransfer = 13,
        InterrogatedByStation = 20,
        InterrogatedByGroup1 = 21,
        InterrogatedByGroup2 = 22,
        InterrogatedByGroup3 = 23,
        InterrogatedByGroup4 = 24,
        InterrogatedByGroup5 = 25,
        InterrogatedByGroup6 = 26,
        InterrogatedByGroup7 = 27,
        InterrogatedByGroup8 = 28,
        InterrogatedByGroup9 = 29,
        InterrogatedByGroup10 = 30,
        InterrogatedByGroup11 = 31,
        InterrogatedByGroup12 = 32,
        InterrogatedByGroup13 = 33,
        InterrogatedByGroup14 = 34,
        InterrogatedByGroup15 = 35,
        InterrogatedByGroup16 = 36,
        RequestedByGeneralCounter = 37,
        RequestedByGroup1Counter = 38,
        RequestedByGroup2Counter = 39,
        RequestedByGroup3Counter = 40,
        RequestedByGroup4Counter = 41,
        UnknownTypeId = 44,
        UnknownCauseOfTransmission = 45,
        UnknownCommonAddressOfAsdu = 46,
        UnknownInformationObjectAddress = 47
    }
}
