namespace Briretec.Mos.Core.Runtime {
    public enum MonRuntimePropertyType {
        Design,
        Diagnostics,
        Command,
        // Names under which part 006 (OPC UA client access) asks for the same kinds.
        Mos = Design,
        Engineering = Diagnostics,
        OpcUa = Command
    }

    /// <summary>
    /// Selects the live state or the snapshot saved before the last update.
    /// </summary>
    public enum MonRuntimeStateType {
        Current,
        Previous,
        // Names under which part 006 (Core.Runtime) asks for the live state.
        Snapshot = Current,
        Known = Current,
        Origin = Current,
        Offline = Current,
        Default = Current,
        Prototype = Current,
        // Names under which part 011 (stores runtime) asks for the live state.
        Compiled = Current,
        Running = Current,
        Created = Current,
        Design = Current,
        // Names under which part 007 (devices runtime) asks for the live state.
        Commissioned = Current
    }

    public enum MonRuntimeStructureChangedMode {
        Attach,
        Detach
    }
}
