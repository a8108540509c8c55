/*
 * A parent-child tree contract for runtime objects. Children are attached and detached with
 * pipeline parameters, and a node can leave its parent or be given a new one. Events report child
 * id changes and structure changes. Children can be enumerated, copied into an array, or found by
 * object type and id.
 */
using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Runtime
{
    public interface IMonRuntimeHierarchy
    {
        event EventHandler<MonObjectIdChangedEventArgs> ChildIdChanging;
        event EventHandler<MonObjectIdChangedEventArgs> ChildIdChanged;
        event EventHandler<MonRuntimeStructureChangedArgs> StructureChanged;

        void Attach(MonPipelineParameters @params, [NotNull] IMonRuntimeObject child);
        void Detach(MonPipelineParameters @params, [NotNull] IMonRuntimeObject child);
        void DetachFromParent(MonPipelineParameters @params);
        /// <summary>
        /// newParent is annotated CanBeNull, so null is an accepted argument.
        /// </summary>
        void SetParent([CanBeNull] IMonRuntimeHierarchy newParent);

        void CopyChildNodes<T>(out T[] list) where T : IMonRuntimeHierarchy;
        void SavePreviousSnapshot();
        void GoAction();

        IEnumerable<T> ChildNodes<T>() where T : IMonRuntimeHierarchy;
        IEnumerable<T> ChildNodesThroughNext<T>() where T : IMonRuntimeHierarchy;

        bool IsRoot { get; }
        IMonRuntimeObject FindChild(MonObjectType type, MonIdBase id);
    }
}
