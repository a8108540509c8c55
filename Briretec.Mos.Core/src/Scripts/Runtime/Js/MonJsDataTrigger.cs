/*
 * Script-side view of a data trigger's values. States holds the latest batch of value states and
 * State the last of them. Hidden SetValue overloads replace that batch from CLR value states.
 */
using System.Linq;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
    public sealed class MonJsDataTrigger : MonJsDependingObject
    {
        [MonJsLicensedMember("scripts", "Sequences")]
        public MonJsValueState[] States { get; private set; } = System.Array.Empty<MonJsValueState>();

        public MonJsDataTrigger(IMonRuntimeObject target)
           : base(target)
        {
        }

        /// <summary>
        /// Returns null when States is empty, otherwise the last entry; for a batch of three
        /// states, that is the third.
        /// </summary>
        public MonJsValueState State => States?.Length > 0 ? States.Last() : null;

        [MonJsLicensedMember("scripts", "Sequences")]
        public MonJsValueState[] GetStates()
        {
            return States;
        }

        [MonJsIgnoreMember]
        public void SetValue([CanBeNull] MonJsValueState[] values) => States = values ?? System.Array.Empty<MonJsValueState>();

        [MonJsIgnoreMember]
        public void SetValue([CanBeNull] System.Collections.Generic.IEnumerable<Tags.Runtime.MonFinalValueState> values)
        {
            if (values != null)
            {
                // Each MonFinalValueState becomes a new MonJsValueState, and the array overload
                // then stores them; a null sequence clears States to empty.
                SetValue(values.Select(fs => MonJsValueState.CreateFromClr(fs)).ToArray());
            }
            else
            {
                States = System.Array.Empty<MonJsValueState>();
            }
        }

        [MonJsIgnoreMember]
        public void SetValue([CanBeNull] MonFinalValueState value) => SetValue(new[] { value });
    }
}
