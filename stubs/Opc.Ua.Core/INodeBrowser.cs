// Plain in-process stand-in for the OPC UA stack: returns the references of a browsed node one by one.
using System;

namespace Opc.Ua
{
    public interface INodeBrowser : IDisposable
    {
        /// <summary>The next reference, or null when there are no more.</summary>
        IReference Next();
    }
}
