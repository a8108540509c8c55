/*
 * Contract for objects that carry a settable integer slot number.
 */
namespace Briretec.Mos.Core.DataModel.Buffer
{
    public interface IMonSlotIndexHolder
    {
        int SlotNumber { get; set; }
    }
}
