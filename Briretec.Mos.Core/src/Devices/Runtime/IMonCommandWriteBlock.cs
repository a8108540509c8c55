/*
 * Write block whose target is a runtime command property.
 */
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public interface IMonCommandWriteBlock : IMonWriteBlock
    {
        MonRuntimeCommandProperty Command { get; }
    }
}
