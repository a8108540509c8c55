/*
 * Shared base for prototypes of triggers owned by an expression and keyed by text identifier. One
 * constructor snapshots a live trigger; the other rebuilds from serialized identifier, children
 * and settings.
 */
namespace Briretec.Mos.Core.Scripts
{
    using Common;
    using ObjectModel;

    public abstract class MonExpressionTriggerPrototype<T> : MonObjectPrototype<MonExpression, T, MonTextId>,
        IMonExpressionTriggerPrototype
        where T : IMonExpressionTrigger, IMonUniqueObject<MonTextId>
    {
        protected MonExpressionTriggerPrototype(T original, MonPrototypeSettings settings) : base(original, settings)
        {

        }

        protected MonExpressionTriggerPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }
    }
}
