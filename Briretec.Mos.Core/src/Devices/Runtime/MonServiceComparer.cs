/*
 * Compares device services by their integer Priority through MonKeyComparer; the shared static
 * Instance lets callers reuse one comparer instead of creating new ones.
 */
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonServiceComparer : MonKeyComparer<IMonDeviceServiceBase, int>
    {
        #region Constructors

        public MonServiceComparer()
            : base(s => s.Priority)
        {
            
        }
        #endregion

        #region Public consts, read only & static fields

        public static readonly MonServiceComparer Instance = new MonServiceComparer();
        #endregion
    }
}
