/*
 * Describes a script expression by id, uid, path and comment, each of which can be set only inside
 * this assembly.
 */
namespace Briretec.Mos.Core.Scripts.Runtime.Jint
{
    public sealed class MonJintExpressionInfo
    {
        #region Public Properties

        public string id { get; internal set; }

        public string uid { get; internal set; }

        public string path { get; internal set; }

        public string comment { get; internal set; }

        #endregion
    }
}
