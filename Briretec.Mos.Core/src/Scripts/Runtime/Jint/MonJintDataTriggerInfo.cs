/*
 * Holds one value state and an array of value states, both set only from within this assembly.
 */
namespace Briretec.Mos.Core.Scripts.Runtime.Jint
{
    public sealed class MonJintDataTriggerInfo
    {
        #region Public Properties

        public MonJintValueStateInfo state { get; internal set; }

        public MonJintValueStateInfo[] states { get; internal set; }

        #endregion
    }
}
