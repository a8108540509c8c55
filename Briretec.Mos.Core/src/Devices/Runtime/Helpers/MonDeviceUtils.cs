using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Helpers
{
    /// <summary>
    /// хелп класс для работы с устройствами
    /// </summary>
    public static class MonDeviceUtils
    {
        /// <summary>
        /// это костыль на костыле, но поделать с ним нечего
        /// устройства не могут вернуть значения при неудачном выходе, поэтому придется обрабатывать это в runtime MOS изнутри
        /// </summary>
        public static MonRuntimeValueStatus TranslateCauseOfRestore(MonRuntimeValueStatus causeOfRestore, MonRuntimeValueStatus standardStatus)
        {
            // Disabled and initial statuses mean no real failure cause, so the standard status is
            // reported instead.
            if (causeOfRestore == MonMosUtils.DisabledStatus || causeOfRestore == MonMosUtils.InitialStatus)
            {
                return standardStatus;
            }

            // Any other cause wins over the standard status.
            return causeOfRestore;
        }
    }
}
