using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    /// The prototype of a script: it keeps the source text.
    /// </summary>
    public interface IMonScriptPrototype : IMonObjectPrototype, IMonCommonScript
    {
    }
}
