using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;

namespace Briretec.Mos.Devices.Runtime.IEC60870
{
    public abstract class MonIEC60870DriverBundle : MonDriverBundle<MonAsduItem>
    {
        /// <summary>
        /// The given master is stored as UnknownMaster and cannot be replaced later.
        /// </summary>
        protected MonIEC60870DriverBundle(Master master)
        {
            UnknownMaster = master;
        }

        public Master UnknownMaster
        {
            get; private set;
        }

        /// <summary>
        /// Each concrete bundle supplies this StartDT state.
        /// </summary>
        public abstract bool StartDT
        {
            get;
        }

        /// <summary>
        /// Qualifier of interrogation sent with a general interrogation: station interrogation.
        /// </summary>
        public byte GeneralInterrogation => QualifierOfInterrogation.STATION;

        /// <summary>
        /// Qualifier sent with a counter interrogation: the general counter group.
        /// </summary>
        public MonQualifierOfCounterInterrogation CounterInterrogation => MonQualifierOfCounterInterrogation.GeneralGroup;
    }
}
