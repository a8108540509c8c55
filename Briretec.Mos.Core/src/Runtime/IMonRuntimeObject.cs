/*
 * The lifecycle contract for one runtime object in the hierarchy. It is run with a server-start
 * flag, and it is killed or marked dead with a server-stop flag. It keeps a snapshot that is
 * updated through BeforeUpdateSnapshot, UpdateSnapshot and AfterUpdateSnapshot, with changing and
 * changed events. Final actions have their own before and after hooks and a priority. State and id
 * are read for a chosen MonRuntimeStateType.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;

namespace Briretec.Mos.Core.Runtime
{
    public interface IMonRuntimeObject : IMonRuntimeHierarchy
    {
        event EventHandler AfterDead;
        event EventHandler<MonRuntimeObjectSnapshotChangingEventArgs> SnapshotChanging;
        event EventHandler<MonRuntimeObjectSnapshotChangedEventArgs> SnapshotChanged;

        void BeforeUpdateSnapshot();
        void UpdateSnapshot();
        void AfterUpdateSnapshot();
        void FinalAction();
        /// <summary>
        /// MonRuntimeStateType has only two distinct values, Current (0) and Previous (1). Every
        /// other name, such as Snapshot or Compiled, equals Current, so passing one of those sends
        /// the same value 0.
        /// </summary>
        void GetState(MonRuntimeStateType stateType, out IMonObjectPrototype prototype);
        void GetState<[MeansImplicitUse]T>(MonRuntimeStateType stateType, out T prototype) where T : IMonObjectPrototype; 

        void Run(bool serverStart);
        void Kill();
        void Dead(bool serverStop);


        IMonContext Context { get; }
        void Log(string message, MonLogEventType type);
        MonObjectStamp Stamp { get; }
        IMonRuntimeHierarchy Parent { get; }
        MonObjectType ObjectType { get; }
        bool IsDead { get; }
        bool IsRunning { get; }

        MonRuntimeActionPriority FinalActionPriority { get; }
        MonRuntimeActionPriority RunPriority { get; }

        bool IsValidDTParent();
        void SaveDtParent();
        MonIdBase GetId(MonRuntimeStateType stateType);

        MonWeakPath GetDTParentPath();
        MonObjectStamp GetDTParentStamp();
        MonRuntimeInfo GetInfo();
        IEnumerable<MonRuntimeObjectProperty> GetProperties();
        IMonTrackingObject GetCreator();
        MonClientAccessCategory Category { get; }

        MonRuntimeContext RuntimeContext { get; }

        void InitializeInstance(MonRuntimeContext runtimeContext);

        void BeforeFinalAction();
        void AfterFinalAction();
        void FinalStageInternal();
    }

    /// <summary>
    /// ReadyToUse is 0, so a default MonReadyBusyState reads as ReadyToUse.
    /// </summary>
    public interface IMonRuntimeReadyBusyObject
    {
        MonReadyBusyState State { get; set; }
    }
}
