/*
 * Prototype that carries a custom requester's Template. The copy constructor snapshots it from the
 * source object, and Fill writes it into each newly created object after the base fill has run.
 */
using Briretec.Common;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using MoreLinq;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.DataConnectors
{
    public abstract class MonCustomSqlRequesterPrototype<TOrigin> : MonSqlRequesterPrototype<TOrigin>, IMonCustomSqlRequesterPrototype where TOrigin:IMonCustomSqlRequester
    {
        protected MonCustomSqlRequesterPrototype(TOrigin original, MonPrototypeSettings settings) : base(original, settings)
        {
            this.Template = original.Template;
        }

        /// <summary>
        /// The subclass's JSON constructor uses this path. Template is not assigned here and is
        /// left to the property setter.
        /// </summary>
        protected MonCustomSqlRequesterPrototype(MonTextId originalId, IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(originalId, childPrototypes, settings)
        {
        }

        protected override void Fill(TOrigin newObject)
        {
            base.Fill(newObject);
            newObject.Template = this.Template;
        }

        public string Template { get; set; }
    }
}
