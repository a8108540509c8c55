/*
 * Abstract base for the items that the driver bundles here are typed with, recording only each
 * item's arrival time in UTC.
 */
using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public abstract class MonScanBufferItem
    {
        #region Constructors

        protected MonScanBufferItem(DateTime arrivalTimeUtc)
        {
            ArrivalTimeUtc = arrivalTimeUtc;
        }

        #endregion

        #region Properties

        public DateTime ArrivalTimeUtc { get; }

        #endregion
    }
}
