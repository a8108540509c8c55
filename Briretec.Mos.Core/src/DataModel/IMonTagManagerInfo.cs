/*
 * Tag manager view in the object tree, exposing tag groups and tags as separate read-only
 * sequences, plus a slot number.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Tags;

namespace Briretec.Mos.Core.DataModel
{
    public interface IMonTagManagerInfo : IMonObjectTreeManagerInfo, IMonSlotIndexHolder
    {
        IEnumerable<MonTagGroup> Groups { get; }

        IEnumerable<MonTag> Tags { get; }
    }
}
