namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Settings of object prototyping: the depth and whether the recreated objects skip validation.
    /// </summary>
    public sealed class MonPrototypeSettings
    {
        /// <summary>
        /// Prototypes the object with its whole subtree.
        /// </summary>
        public static readonly MonPrototypeSettings Deep = new MonPrototypeSettings(MonPrototypeMode.Deep, false);

        /// <summary>
        /// Prototypes the object alone, without its children.
        /// </summary>
        public static readonly MonPrototypeSettings Lite = new MonPrototypeSettings(MonPrototypeMode.Lite, false);

        public MonPrototypeSettings(MonPrototypeMode mode, bool ignoreValidation)
        {
            Mode = mode;
            IgnoreValidation = ignoreValidation;
        }

        public MonPrototypeMode Mode { get; }

        public bool IgnoreValidation { get; }
    }
}
