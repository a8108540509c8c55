using Briretec.Mos.Core.Scripts.Runtime.Js;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
    /// <summary>
    /// Empty marker object exposed to scripts as MosUtils.DoNothing.
    /// </summary>
    public sealed class MonJsDoNothing : MonJsObject
    {
    }
}
