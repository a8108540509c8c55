/*
 * Gives scripts read-only listings of a tag group found by path: the IDs of its tags, their
 * stamps, or the IDs of its child groups. Each method resolves the path against the creator's
 * context and returns null when no group matches. Callers can therefore tell a missing group from
 * an empty one, which yields an empty array.
 */
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Scripts.Runtime.Js;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
    public class MonJsTagsConfig : MonJsDependingObject
    {
        public MonJsTagsConfig(IMonRuntimeObject target) : base(target)
        {
        }

        public string[] GetTagNames(string groupPath)
        {
            var pathResult = groupPath.TransformToTagGroupPath();
            var context = ((IMonContextDependent)Target.GetCreator()).Context;

            var group = pathResult.FindSimilarObject<IMonTagGroup>(context);

            if (group == null)
            {
                return null;
            }

            // Both this method and GetTagStamps walk group.Tags, so for an unchanged group their
            // entries line up by position.
            return group.Tags.Select(x => x.ID.Text).ToArray();
        }

        public MonObjectStamp[] GetTagStamps(string groupPath)
        {
            var pathResult = groupPath.TransformToTagGroupPath();
            var context = ((IMonContextDependent)Target.GetCreator()).Context;

            var group = pathResult.FindSimilarObject<IMonTagGroup>(context);

            if (group == null)
            {
                return null;
            }

            return group.Tags.Select(x => x.Stamp).ToArray();
        }

        public string[] GetGroupNames(string path)
        {
            var pathResult = path.TransformToTagGroupPath();
            var context = ((IMonContextDependent)Target.GetCreator()).Context;

            var group = pathResult.FindSimilarObject<IMonTagGroup>(context);

            if (group == null)
            {
                return null;
            }

            return group.Groups.Select(x => x.ID.Text).ToArray();
        }
    }
}
