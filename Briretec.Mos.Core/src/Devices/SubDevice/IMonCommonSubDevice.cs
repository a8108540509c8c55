using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Devices.SubDevice
{
    /// <summary>
    /// A leaf part of a device which is not responsible for a connection to the peer device
    /// </summary>
    public interface IMonCommonSubDevice : IMonCommonDevice
    {
        /// <summary>
        /// A priority of reading/writing values. 
        /// </summary>
        int Priority { get; set; }
    }
}
