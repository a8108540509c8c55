using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Core.GroupActions
{
    /// <summary>
    /// A settings for the "Grant History Access" modification group action.
    /// </summary>
    public interface IMonHistoryObjectGroupActionSettings
    {
        /// <summary>
        /// A flag showing whether "History Access" will be modified.
        /// </summary>
        bool ModifyHistoryAccessRights { get; set; }

        /// <summary>
        /// A settings of "History Access" member
        /// </summary>
        MonHistoryAccessRights HistoryAccessRights { get; set; }
    }
}
