/*
 * List actions, remove causes and ready/busy states.
 */
namespace Briretec.Mos.Core.Runtime {
    public enum MonReadyBusyListAction {
        Added,
        Updated,
        Removed
    }

    /// <summary>
    /// Only two distinct values exist: Dead and RemoveCauseTagIsDead equal Kill, and Detached and
    /// NewValueReceived equal MoveOrUpdate. A switch therefore cannot tell aliases apart.
    /// </summary>
    public enum MonReadyBusyRemoveCause {
        MoveOrUpdate,
        Kill,
        Dead = Kill,
        RemoveCauseTagIsDead = Kill,
        Detached = MoveOrUpdate,
        NewValueReceived = MoveOrUpdate
    }

    public enum MonReadyBusyState {
        ReadyToUse,
        Busy
    }
}
