// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101
{
    /// <summary>
    /// QOI values of an interrogation command: station interrogation or one of 16 groups.
    /// </summary>
    public static class QualifierOfInterrogation
    {
        public const byte STATION = 20;

        public const byte GROUP_1 = 21;

        public const byte GROUP_2 = 22;

        public const byte GROUP_3 = 23;

        public const byte GROUP_4 = 24;

        public const byte GROUP_5 = 25;

        public const byte GROUP_6 = 26;

        public const byte GROUP_7 = 27;

        public const byte GROUP_8 = 28;

        public const byte GROUP_9 = 29;

        public const byte GROUP_10 = 30;

        public const byte GROUP_11 = 31;

        public const byte GROUP_12 = 32;

        public const byte GROUP_13 = 33;

        public const byte GROUP_14 = 34;

        public const byte GROUP_15 = 35;

        public const byte GROUP_16 = 36;
    }
}
