using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Tags;
using Xunit;

namespace Briretec.Mos.Tests.Core
{
    /// <summary>
    /// Object paths lead back to their object: a strong path to the very object (its stamp), a weak
    /// path to the object of the same ids and types, in any context holding it.
    /// </summary>
    [Collection(MonTestContext.CollectionName)]
    public class MonPathUtilsTests
    {
        [Fact]
        public void PathsFindTheSameObjectAgain()
        {
            var context = MonTestContext.CreateDefault(Guid.NewGuid());
            MonTestContext.Call(context.TagManager, nameof(MonTagManager.CreateGroup), new MonTextId("G1"));
            var group = Assert.Single(context.TagManager.Groups);
            MonTestContext.Call(group, nameof(MonTagGroup.CreateTag), new MonTextId("T1"));
            var tag = Assert.Single(group.Tags);

            Assert.Same(tag, MonPathUtils.FindIdenticalObject(tag.GetObjectPath(), context));
            Assert.Same(tag, MonPathUtils.FindSimilarObject<MonTag>(tag.GetObjectWeakPath(), context));
            Assert.Same(tag, MonPathUtils.FindSimilarObject<MonTag>("G1.T1".TransformToTagPath(), context));
            Assert.Null(MonPathUtils.FindSimilarObject<MonTag>("G1.T2".TransformToTagPath(), context));

            var admin = MonPathUtils.FindSimilarObject<MonUser>(MonPathUtils.GetUserWeakPath("admin"), context);
            Assert.Same(admin, MonPathUtils.FindIdenticalObject(admin.GetObjectPath(), context));
        }
    }
}
