/*
 * The minimal script contract: the source text in Code, readable and writable.
 */
namespace Briretec.Mos.Core.Scripts
{
    public interface IMonCommonScript
    {
        string Code { get; set; }
    }
}
