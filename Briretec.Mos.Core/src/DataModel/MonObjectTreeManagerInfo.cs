using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.DataModel.Composer;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.DataModel
{
    /// <summary>
    /// Base of the tree sections; the slot number is the one the section's manager was stored
    /// under, read back from the "slot" member of its stored record.
    /// </summary>
    public abstract class MonObjectTreeManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        /// <summary>
        /// -1 until the section is read from a stored record.
        /// </summary>
        [JsonProperty(MonJsonDataComposer.SLOT_PROPERTY_NAME)]
        public int SlotNumber { get; set; } = MonDataSection<IMonSlotIndexHolder>.UNDEFINED_SLOT_NUMBER;

        public abstract void Configure(IMonContext context);
    }
}
