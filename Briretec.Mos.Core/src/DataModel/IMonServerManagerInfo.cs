/*
 * Server manager view in the object tree, exposing the settable Web API access mode and a slot
 * number.
 */
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.ServerManagement;

namespace Briretec.Mos.Core.DataModel
{
    public interface IMonServerManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        MonWebApiAccessMode WebApiAccess { get; set; }
    }
}
