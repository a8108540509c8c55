using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.Scripts;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Xunit;

namespace Briretec.Mos.Tests.CoreRuntime
{
    public class MonRuntimeExpressionTests
    {
        /// <summary>
        /// A tag T1 and an expression E1 with a data trigger "src" on it, running with the given code.
        /// </summary>
        private static (MonTestServerContext Context, MonRuntimeTag Tag, MonRuntimeExpression Expression) Start(string code)
        {
            var context = MonTestServerContext.Create();
            MonTag tag = null;
            MonExpression expression = null;
            context.Edit(() =>
            {
                tag = context.TagManager.CreateTag(new MonTextId("T1"));
                tag.DataType = MonDataType.Double;
                expression = context.ScriptManager.CreateExpression(new MonTextId("E1"));
                expression.DataType = MonDataType.Double;
                expression.Code = code;
                expression.AddDataTrigger(new MonTextId("src"), tag);
            });

            context.StartRuntime();
            Assert.True(context.RuntimeContext.TryGetObject(tag.Stamp, out MonRuntimeTag runtimeTag));
            Assert.True(context.RuntimeContext.TryGetObject(expression.Stamp, out MonRuntimeExpression runtimeExpression));
            return (context, runtimeTag, runtimeExpression);
        }

        [Fact]
        public void ScriptRunsOverTheValueOfItsTriggerTag()
        {
            var (context, tag, expression) = Start("var s = context.data.get('src').state; return s.value * 2 + 1;");
            using (context)
            {
                tag.SetValueAndRaiseWhenGood(20.5, 20.5, MonValueStatus.Good, DateTime.UtcNow);

                expression.GetValueState(out var state);
                Assert.Equal(42.0, state.ActualValue);
                Assert.True(state.Status.IsGood());
            }
        }

        [Fact]
        public void ScriptReadsTagsByPathAndReturnsAValueState()
        {
            var (context, tag, expression) = Start(
                "var t = MosUtils.getTagValueState('T1'); var v = new ValueState(); v.value = t.value + 1; v.status = t.status; return v;");
            using (context)
            {
                tag.SetValueAndRaiseWhenGood(1.5, 1.5, MonValueStatus.Good, DateTime.UtcNow);

                expression.GetValueState(out var state);
                Assert.Equal(2.5, state.ActualValue);
                Assert.True(state.Status.IsGood());
            }
        }

        [Fact]
        public void DoNothingKeepsTheLastValue()
        {
            var (context, tag, expression) = Start(
                "var s = context.data.get('src').state; if (s.value > 10) return MosUtils.doNothing; return s.value;");
            using (context)
            {
                tag.SetValueAndRaiseWhenGood(3.0, 3.0, MonValueStatus.Good, DateTime.UtcNow);
                tag.SetValueAndRaiseWhenGood(30.0, 30.0, MonValueStatus.Good, DateTime.UtcNow);

                expression.GetValueState(out var state);
                Assert.Equal(3.0, state.ActualValue);
            }
        }

        [Fact]
        public void AFailingScriptMakesTheValueBadAndIsLogged()
        {
            var (context, tag, expression) = Start("return notDeclaredAnywhere * 2;");
            using (context)
            {
                tag.SetValueAndRaiseWhenGood(3.0, 3.0, MonValueStatus.Good, DateTime.UtcNow);

                expression.GetValueState(out var state);
                Assert.True(state.Status.IsBad());
                Assert.NotNull(state.Error);
                Assert.Contains(context.LogItems, x => x.Contains("Failed to execute expression") && x.Contains("notDeclaredAnywhere"));
            }
        }

        [Fact]
        public void AResultOfAnotherTypeIsConvertedToTheDataTypeOfTheExpression()
        {
            var (context, tag, expression) = Start("return 'not a number';");
            using (context)
            {
                tag.SetValueAndRaiseWhenGood(3.0, 3.0, MonValueStatus.Good, DateTime.UtcNow);

                expression.GetValueState(out var state);
                Assert.Equal(MonValueStatus.BadTypeMismatch, state.Status.Meaning);
            }
        }

        [Fact]
        public void RunAndWaitReturnsOutputLargerThanThePipeBuffer()
        {
            var (context, tag, expression) = Start(
                "return MosProcess.runAndWait('/usr/bin/head', '-c 100000 /dev/zero', 10000).output.length;");
            using (context)
            {
                tag.SetValueAndRaiseWhenGood(1.0, 1.0, MonValueStatus.Good, DateTime.UtcNow);

                expression.GetValueState(out var state);
                Assert.Equal(100000.0, state.ActualValue);
            }
        }
    }
}
