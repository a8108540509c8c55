/*
 * Exposes tag groups and tags for the object tree. Configure rejects a null context and stores the
 * tag manager's two sequences as returned, with no copy or filtering done here.
 */
using System;
using System.Collections.Generic;

using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;

namespace Briretec.Mos.Core.DataModel
{
    public class MonTagManagerInfo : MonObjectTreeManagerInfo, IMonTagManagerInfo
    {
        public IEnumerable<MonTagGroup> Groups { get; set; }
        public IEnumerable<MonTag> Tags { get; set; }

        public override void Configure([NotNull] IMonContext context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));

            Groups = context.TagManager.Groups;
            Tags = context.TagManager.Tags;
        }
    }
}
