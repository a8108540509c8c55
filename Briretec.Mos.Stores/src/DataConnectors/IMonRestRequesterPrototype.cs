/*
 * Read-only prototype of the REST requester. Its parameters come back split into HTTP headers and
 * query params, matching the two MonRestParameterKind values, along with the namespace table.
 */
using System.Collections.Generic;

namespace Briretec.Mos.Stores.DataConnectors
{
    public interface IMonRestRequesterPrototype : IMonCommonRestRequester, IMonAbstractFileRequesterPrototype, IMonCustomQueryTemplatePrototype
    {
        IEnumerable<IMonRestParameterPrototype> GetHttpHeaders();

        IEnumerable<IMonRestParameterPrototype> GetQueryParams();

        IEnumerable<IMonNsTableItemPrototype> GetNsTable();
    }
}
