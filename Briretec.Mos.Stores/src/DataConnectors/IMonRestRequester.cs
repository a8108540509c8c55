/*
 * REST requester with editable arrays of parameters and namespace-table items. Each collection has
 * two add overloads, one without arguments and one taking values, and two removals, one by an item
 * list and one by an index-and-count range.
 */
using Briretec.Mos.Core.Devices;
using System.Collections.Generic;

namespace Briretec.Mos.Stores.DataConnectors
{
    public interface IMonRestRequester : IMonCommonRestRequester, IMonAbstractFileRequester, IMonCustomQueryTemplate
    {
        IMonRestParameter[] Parameters { get; }
        IMonNsTableItem[] NsTable { get; }

        IMonRestParameter AddParameter();

        IMonRestParameter AddParameter(string name, string value, MonRestParameterKind kind);

        void RemoveParameters(IList<IMonRestParameter> @params);

        void RemoveParameters(int index, int count);

        IMonNsTableItem AddNsItem();

        IMonNsTableItem AddNsItem(string prefix, string uri);

        void RemoveNsItems(IList<IMonNsTableItem> nsItems);

        void RemoveNsItems(int index, int count);
    }
}
