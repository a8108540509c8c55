/*
 * Maps each tracking-object type to a factory that builds its runtime object.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Runtime
{
    public interface IMonRuntimeInstanceResolver
    {
        Dictionary<Type, Func<IMonTrackingObject, IMonRuntimeObject>> Runtimes { get; }
    }
}
