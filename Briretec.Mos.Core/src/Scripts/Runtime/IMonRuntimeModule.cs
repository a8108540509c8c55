/*
 * A runtime script module with a name, an error flag and a CodeChanged event.
 */
using System;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime
{
    public interface IMonRuntimeModule : IMonRuntimeObject, IMonRuntimeHierarchy
    {
        event EventHandler CodeChanged;

        string Name { get; }

        bool HasError { get; }
    }
}
