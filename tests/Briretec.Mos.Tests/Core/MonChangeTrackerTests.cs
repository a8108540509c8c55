using System;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Tags;
using Xunit;

namespace Briretec.Mos.Tests.Core
{
    /// <summary>
    /// Changes recorded in transactions are undone and redone by the change tracker, and a commit
    /// saves the objects they changed and folds their states.
    /// </summary>
    [Collection(MonTestContext.CollectionName)]
    public class MonChangeTrackerTests
    {
        [Fact]
        public void RecordedChangeCommitsAndUndoes()
        {
            var context = MonTestContext.CreateDefault(Guid.NewGuid());
            MonTestContext.Call(context.TagManager, nameof(MonTagManager.CreateTag), new MonTextId("T1"));
            var tag = context.TagManager.Tags.Single();
            MonTestContext.Set(tag, nameof(MonTag.Comment), "boiler");

            context.ChangeTracker.UndoAll();
            Assert.Empty(context.TagManager.Tags);
            context.ChangeTracker.RedoAll();
            Assert.Equal("boiler", Assert.Single(context.TagManager.Tags).Comment);

            context.ChangeTracker.CommitChanges();
            Assert.Equal("boiler", (string)context.Saved[tag.Stamp]["Comment"]);
            Assert.Equal(MonObjectState.Added, tag.State.Current);
            Assert.Equal(0, context.ChangeTracker.UndoStackCount);

            MonTestContext.Set(tag, nameof(MonTag.Comment), "pump");
            Assert.True(tag.State.IsModified);
            context.ChangeTracker.UndoLast();
            Assert.Equal("boiler", tag.Comment);
            Assert.Equal(MonObjectState.Added, tag.State.Current);
        }
    }
}
