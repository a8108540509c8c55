using System;
using System.Linq;
using Briretec.Mos.Core.DataModel.Composer;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Utils;
using Xunit;

namespace Briretec.Mos.Tests.Core
{
    /// <summary>
    /// The composer writes a context as one JSON slot per object and reads the slots back into
    /// the same tree in a new context, with every object's stamp.
    /// </summary>
    [Collection(MonTestContext.CollectionName)]
    public class MonJsonDataComposerTests
    {
        [Fact]
        public void WritesAndReadsBackTheData()
        {
            var uid = Guid.NewGuid();
            var context = MonTestContext.CreateDefault(uid);
            MonTestContext.Call(context.TagManager, nameof(MonTagManager.CreateGroup), new MonTextId("G1"));
            MonTestContext.Call(context.TagManager.Groups.Single(), nameof(MonTagGroup.CreateTag), new MonTextId("T1"));
            MonTestContext.Set(context.TagManager.Groups.Single().Tags.Single(), nameof(MonTag.Comment), "boiler");

            var slots = MonTestContext.ToSlots(MonJsonDataComposer.Server.DecomposeAll(context));
            var loaded = MonTestContext.Load(uid, uid, slots);

            Assert.Equal(context.Unwrap().Select(x => x.Stamp), loaded.Unwrap().Select(x => x.Stamp));
            var tag = Assert.Single(Assert.Single(loaded.TagManager.Groups).Tags);
            Assert.Equal("boiler", tag.Comment);
            Assert.Equal(MonObjectState.Unchanged, tag.State.Current);
            Assert.Same(loaded, tag.Context);
            Assert.Equal(MonUser.SuperUserId, Assert.Single(loaded.SecurityManager.Users).ID);

            // Objects read back are tracked like the others: a change to them is recorded.
            MonTestContext.Set(tag, nameof(MonTag.Comment), "pump");
            loaded.ChangeTracker.CommitChanges();
            Assert.Equal("pump", (string)loaded.Saved[tag.Stamp]["Comment"]);
        }

        [Fact]
        public void DeletedGroupListsItsTagAsDeadEachTimeItIsDecomposed()
        {
            var context = MonTestContext.CreateDefault(Guid.NewGuid());
            MonTestContext.Call(context.TagManager, nameof(MonTagManager.CreateGroup), new MonTextId("G1"));
            var group = context.TagManager.Groups.Single();
            MonTestContext.Call(group, nameof(MonTagGroup.CreateTag), new MonTextId("T1"));
            var tag = group.Tags.Single();
            context.ChangeTracker.CommitChanges();
            MonTestContext.Call(context.TagManager, "DeleteGroups", new[] { group.ID }, new[] { group.Stamp });

            // A save that failed is tried again with the same changes.
            MonJsonDataComposer.Server.DecomposeOnlyWithChanges(context, new[] { group }, null);
            var again = MonJsonDataComposer.Server.DecomposeOnlyWithChanges(context, new[] { group }, null);

            Assert.Equal(new IMonTrackingObject[] { tag, group }, again.DeadObjects);
        }

        [Fact]
        public void LinksNamedByTheStampOfWhatTheyLinkAreReadBack()
        {
            // A link's ID is the stamp of the object it links, which the data leaves out: a module
            // included in an expression, a role's permission on a tag.
            var uid = Guid.NewGuid();
            var context = MonTestContext.CreateDefault(uid);
            MonTestContext.Call(context.ScriptManager, nameof(MonScriptManager.CreateModule), new MonTextId("M1"));
            MonTestContext.Call(context.ScriptManager, nameof(MonScriptManager.CreateExpression), new MonTextId("E1"));
            var module = context.ScriptManager.Modules.Single();
            MonTestContext.Call(context.ScriptManager.Expressions.Single(), "Include",
                new[] { module.ID }, new[] { module.Stamp });
            MonTestContext.Call(context.SecurityManager, nameof(MonSecurityManager.CreateRole), new MonTextId("R1"));
            MonTestContext.Call(context.TagManager, nameof(MonTagManager.CreateGroup), new MonTextId("G1"));
            MonTestContext.Call(context.TagManager.Groups.Single(), nameof(MonTagGroup.CreateTag), new MonTextId("T1"));
            var role = context.SecurityManager.Roles.Single(x => x.ID.Text == "R1");
            MonTestContext.Call(context.TagManager.Groups.Single().Tags.Single(), nameof(MonTag.CreatePermission), role);

            var loaded = MonTestContext.Load(uid, uid, MonTestContext.ToSlots(MonJsonDataComposer.Server.DecomposeAll(context)));

            var link = Assert.Single(Assert.Single(loaded.ScriptManager.Expressions).Modules);
            Assert.Same(Assert.Single(loaded.ScriptManager.Modules), link.Module);
            Assert.Equal(module.Stamp, link.ID.Stamp);
            var permission = Assert.Single(Assert.Single(Assert.Single(loaded.TagManager.Groups).Tags).LocalPermissions);
            Assert.Same(loaded.SecurityManager.Roles.Single(x => x.ID.Text == "R1"), permission.Role);
            Assert.Equal(role.Stamp, permission.ID.Stamp);
        }
    }
}
