/*
 * Maps each runtime interface type to a factory that wraps a tracking object in its runtime
 * object, covering OPC UA managers and aliases and script expressions and modules. A caller looks
 * up the wanted interface type and passes the matching model object.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Runtime
{
    public sealed class MeldeNorRuntimeInstanceResolver : IMonRuntimeInstanceResolver
    {
        /// <summary>
        /// The getter builds a new dictionary on every access. Each factory casts its argument to
        /// the concrete model type, so passing any other object throws InvalidCastException.
        /// </summary>
        public Dictionary<Type, Func<IMonTrackingObject, IMonRuntimeObject>> Runtimes =>
            new Dictionary<Type, Func<IMonTrackingObject, IMonRuntimeObject>>
            {
                { typeof(Briretec.Mos.Core.OpcUa.Runtime.IMonRuntimeOpcUaManager), x => new OpcUa.MonRuntimeOpcUaManager((Briretec.Mos.Core.OpcUa.MonOpcUaManager)x) },
                { typeof(Briretec.Mos.Core.Scripts.Runtime.IMonRuntimeExpression), x => new Scripts.MonRuntimeExpression((Briretec.Mos.Core.Scripts.MonExpression)x) },
                { typeof(Briretec.Mos.Core.Scripts.Runtime.IMonRuntimeModule), x => new Scripts.MonRuntimeModule((Briretec.Mos.Core.Scripts.MonModule)x) },
                { typeof(Briretec.Mos.Core.OpcUa.Runtime.IMonRuntimeOpcUaAlias), x => new OpcUa.MonRuntimeOpcUaAlias((Briretec.Mos.Core.OpcUa.MonOpcUaAlias)x) }
            };
    }
}
