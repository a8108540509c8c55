/*
 * Common base for expression triggers, giving them the post-action final priority, the Scripts
 * access category and a text Label taken from the current id.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.License;

namespace Briretec.Mos.Core.Scripts.Runtime
{
    public abstract class MonRuntimeExpressionTrigger<TObject, TPrototype> : MonRuntimeObject<TObject, TPrototype, MonRuntimeInfo>, IMonRuntimeExpressionTrigger
        where TPrototype : IMonExpressionTriggerPrototype
        where TObject : IMonExpressionTrigger
    {
        protected MonRuntimeExpressionTrigger(TObject creator)
            : base(creator)
        {
        }

        public abstract uint UpdateRate { get; }

        public override MonRuntimeActionPriority FinalActionPriority => MonRuntimeActionPriority.PostAction;

        public override Permissions.MonClientAccessCategory Category => Permissions.MonClientAccessCategory.Scripts;

        /// <summary>
        /// Throws InvalidCastException when the current id is not a MonTextId.
        /// </summary>
        public string Label => ((MonTextId)(object)GetId(MonRuntimeStateType.Current)).Text;
    }
}
