/*
 * Node contract that also lets attributes be refreshed from a system context.
 */
using Opc.Ua;

namespace Briretec.Mos.Core.Runtime.OpcUa.Variables
{
    public interface IMonOpcUaVariable : IMonOpcUaNode
    {
        void UpdateAttributes(ISystemContext systemContext);
    }
}
