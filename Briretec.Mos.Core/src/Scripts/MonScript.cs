/*
 * Base for script objects that carry source code and can be edited incrementally. Code reads and
 * writes a private backing property that starts empty. UpdateCode applies diff-match-patch patches
 * to the current text and stores the result through the property-caller helper rather than the
 * plain setter.
 */
namespace Briretec.Mos.Core.Scripts
{
    using System.ComponentModel;
    using System.Linq;
    using DiffMatchPatch;

    using Aspects;
    using Common;
    using Briretec.Mos.Core.Runtime;
    using ObjectModel;
    using Security;

    public abstract class MonScript<TParent, TRTObject, TPrototype> : MonLocalClientAccessObject<TParent, TRTObject, TPrototype>,
        IMonScript
        where TParent : IMonContextDependent, IMonTrackingObject
        where TRTObject : IMonRuntimeObject
        where TPrototype : IMonLocalClientAccessObjectPrototype, IMonTypedValueObjectPrototype
    {
        protected MonScript(IMonContext context, MonTextId id, MonInstanceOptions options) : base(context, id, options)
        {

        }

        protected MonScript(MonTextId id, MonLocalClientAccessInfo[] localPermissions, MonObjectStamp stamp) : base(id, localPermissions, stamp)
        {

        }

        /// <summary>
        /// Every script reports itself as required.
        /// </summary>
        public override bool IsRequired => true;

        [MonAspectSettings(SkipWarning = true)]
        [DisplayName("Code")]
        public virtual string Code
        {
            get => _code;
            set => _code = value;
        }

        /// <summary>
        /// Starts as an empty string, so a new script's code is never null until assigned. The
        /// aspect setting ties changes here to Code.
        /// </summary>
        [MonAspectSettings(RelatedProperties = new[] { nameof(Code) })]
        private string _code { get; set; } = string.Empty;

        [MonAspectSettings(SkipWarning = true)]
        [DisplayName("Update code")]
        public virtual void UpdateCode(MonCodePatch[] patches)
        {
            // Patches apply against the current Code. For example, a patch replacing "b" with "x"
            // turns "abc" into "axc".
            var diffMatchPatch = new diff_match_patch();
            // Element 0 of the patch_apply result holds the patched text.
            object[] results = diffMatchPatch.patch_apply(patches.Select(x => x.Patch).ToList(), Code);
            // Set as the replay of a property update, so the change is recorded.
            Transactions.MonPropertyCallerInfo.Set(this, nameof(Code), results[0]);
        }
    }
}
