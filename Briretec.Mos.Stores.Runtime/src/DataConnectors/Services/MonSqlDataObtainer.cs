/*
 * Obtains SQL requester data for columnar addresses that all share one set of column names. The
 * first address attached fixes the name collection. After that, CanBeAttachedCore admits only
 * addresses whose collection is equal to it, so one query's columns can serve every address in the
 * obtainer. GetOriginValuesOrder maps the prototype's query kind and sort order onto the order in
 * which source values are read.
 */
using System;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Collections;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonSqlDataObtainer<TDevice> : MonRequesterDataObtainer<TDevice>
        where TDevice : IMonSqlRequesterPrototype
    {
        /// <summary>
        /// Stays null until the first attach; it is the reference collection that later candidate
        /// addresses must equal.
        /// </summary>
        private MonValueCollection<string> _nameCollection;

        public MonSqlDataObtainer(uint updateRate, MonAggregatedCount constraint,
            IMonRuntimeBlockDevice owner) : base(updateRate, constraint, owner)
        {
        }

        protected sealed override void CanBeAttachedCore(IMonConnectorAddressPrototype address,
            MonImmutableTrue signal)
        {
            if (!(address is IMonColumnarAddressPrototype value))
                return;

            var nameCollection = value.GetColumnNameCollection();

            // Before any attach, every columnar address is accepted; after it, only an equal
            // column-name collection is accepted.
            if (_nameCollection is null || _nameCollection.Equals(nameCollection))
            {
                signal.TurnOn();
            }
        }

        protected sealed override void AfterAttachInterceptor(
            MonObtainerAttach<IMonConnectorAddressPrototype> info)
        {
            base.AfterAttachInterceptor(info);

            if (_nameCollection is null)
            {
                // This depends on CanBeAttachedCore having admitted only columnar addresses, since
                // the result of the as-cast is used without a check.
                var address = info.Address as IMonColumnarAddressPrototype;
                _nameCollection = address.GetColumnNameCollection();
            }
        }

        /// <summary>
        /// Custom query templates keep query order; otherwise None and Descending read direct and
        /// Ascending reversed, and any other sort order throws.
        /// </summary>
        protected override MonSourceValuesOrder GetOriginValuesOrder(TDevice prototype)
        {
            // The custom-template check comes first, so for such prototypes the SortOrder is never
            // read.
            if (prototype is IMonCustomQueryTemplatePrototype) return MonSourceValuesOrder.QueryOrder;
            return prototype.SortOrder switch
            {
                MonSortOrder.None => MonSourceValuesOrder.Direct,
                MonSortOrder.Descending => MonSourceValuesOrder.Direct,
                MonSortOrder.Ascending => MonSourceValuesOrder.Reverse,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public override int Order => 0;
    }
}
