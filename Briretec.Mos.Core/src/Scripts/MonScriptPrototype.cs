/*
 * Base prototype for scripts. It stores the source text alongside the access data that the base
 * prototype keeps. The snapshot constructor copies Code from the original; the deserializing
 * constructor leaves it to the setter. Fill copies it back onto a newly created script.
 */
namespace Briretec.Mos.Core.Scripts
{
    using Common;
    using ObjectModel;
    using Security;

    public abstract class MonScriptPrototype<TOwner, TObject> : MonLocalClientAccessObjectPrototype<TOwner, TObject, MonTextId>,
        IMonScriptPrototype
        where TOwner : IMonSummaryTrackingObject
        where TObject : IMonUniqueObject<MonTextId>, IMonCommonScript, IMonLocalClientAccessObject, IMonTypedValueObject
    {
        protected MonScriptPrototype(TObject original, MonPrototypeSettings settings) : base(original, settings)
        {
            Code = original.Code;
        }

        protected MonScriptPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        /// <summary>
        /// Base data is filled first, then Code, so subclasses calling this before their own
        /// settings keep that order.
        /// </summary>
        protected override void Fill(TObject newObject)
        {
            base.Fill(newObject);

            newObject.Code = Code;
        }

        /// <summary>
        /// Script prototypes are always marked required, matching the scripts themselves.
        /// </summary>
        public override bool IsRequired => true;

        public string Code { get; set; }
    }
}
