namespace Briretec.Mos.Core.Runtime {
    public enum MonRuntimePropertyType {
        Design,
        Diagnostics,
        Command,
        // Names under which Briretec.Mos.Core.Runtime (OPC UA client access) asks for the same kinds.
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
        // Names under which Briretec.Mos.Core.Runtime (Core.Runtime) asks for the live state.
        Snapshot = Current,
        Known = Current,
        Origin = Current,
        Offline = Current,
        Default = Current,
        Prototype = Current,
        // Names under which Briretec.Mos.Stores.Runtime (stores runtime) asks for the live state.
        Compiled = Current,
        Running = Current,
        Created = Current,
        Design = Current,
        // Names under which Briretec.Mos.Devices.Runtime (devices runtime) asks for the live state.
        Commissioned = Current
    }

    public enum MonRuntimeStructureChangedMode {
        Attach,
        Detach
    }
}
