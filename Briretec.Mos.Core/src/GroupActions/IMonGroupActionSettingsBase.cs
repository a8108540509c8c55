using Briretec.Mos.Core.Metadata;

namespace Briretec.Mos.Core.GroupActions
{
    /// <summary>
    /// A basic group action settings. Contains "Apply to Subgroups" flag
    /// </summary>
    public interface IMonGroupActionSettingsBase
    {
        /// <summary>
        /// A flag showing whether operation will be recursive
        /// </summary>
        bool ApplyToSubgroups { get; set; }
    }
}
