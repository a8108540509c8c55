/*
 * A runtime trigger object with a label and an unsigned update rate.
 */
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime
{
    public interface IMonRuntimeExpressionTrigger : IMonRuntimeObject
    {
        string Label { get; }
        uint UpdateRate { get; }
    }
}
