/*
 * Empty abstract root shared by the script-facing wrapper classes here.
 */
namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
    public abstract class MonJsObject
    {
        protected MonJsObject()
        {
        }
    }
}
