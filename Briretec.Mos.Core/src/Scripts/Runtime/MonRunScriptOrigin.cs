/*
 * Why a script run started; ValueChanged is 0, the default.
 */
namespace Briretec.Mos.Core.Scripts.Runtime {
    public enum MonRunScriptOrigin {
        ValueChanged,
        Other
    }
}
