// Plain in-process stand-in for the OPC UA stack: the handler a method node runs when it is called.
using System.Collections.Generic;

namespace Opc.Ua
{
    public delegate ServiceResult GenericMethodCalledEventHandler(
        ISystemContext context,
        MethodState method,
        IList<object> inputArguments,
        IList<object> outputArguments);
}
