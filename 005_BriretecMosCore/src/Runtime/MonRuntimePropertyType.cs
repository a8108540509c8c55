namespace Briretec.Mos.Core.Runtime {
    public enum MonRuntimePropertyType {
        Design,
        Diagnostics,
        Command
    }

    /// <summary>
    /// Selects the live state or the snapshot saved before the last update.
    /// </summary>
    public enum MonRuntimeStateType {
        Current,
        Previous
    }

    public enum MonRuntimeStructureChangedMode {
        Attach,
        Detach
    }
}
