/*
 * Address part that carries a readable and settable bit index.
 */
namespace Briretec.Mos.Core.DataAddress
{
    public interface IMonCommonBitIndexerDataAddress
    {
        uint BitIndex { get; set; }
    }
}
