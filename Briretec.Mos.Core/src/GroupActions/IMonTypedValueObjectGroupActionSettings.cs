using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Core.GroupActions
{
    /// <summary>
    /// A settings for the "Set Data Type" modification group action
    /// </summary>
    public interface IMonTypedValueObjectGroupActionSettings : IMonGroupActionSettingsBase
    {
        /// <summary>
        /// A flag showing whether the "Data Type" member will be modified
        /// </summary>
        bool ModifyDataType { get; set; }

        /// <summary>
        /// The "Data Type" member value
        /// </summary>
        MonDataType DataType { get; set; }

        /// <summary>
        /// A flag showing whether the "Is Strict" member will be modified
        /// </summary>
        bool ModifyIsStrict { get; set; }

        /// <summary>
        /// The "Is Strict" member value
        /// </summary>
        bool IsStrict { get; set; }
    }
}
