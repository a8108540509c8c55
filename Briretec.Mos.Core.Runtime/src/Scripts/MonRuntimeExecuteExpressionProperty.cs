/*
 * Exposes a writable boolean "Execute" command property on a runtime expression, where writing a
 * value runs the expression's script instead of storing the value. The owner passed to the base
 * constructor is also kept as the expression to run.
 */
using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts;
using Briretec.Mos.Core.Scripts.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts
{
    public sealed class MonRuntimeExecuteExpressionProperty : MonRuntimeCommandProperty
    {
        readonly IMonRuntimeExpression _expression;

        public const string PROPERTY_NAME = "Execute";
        public const string TRIGGER_ID = "_execute";

        public MonRuntimeExecuteExpressionProperty(IMonRuntimeExpression owner) : base(owner)
        {
            _expression = owner;
        }

        public override bool CheckGlobalAccess => false;

        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            // Each write builds fresh arguments stamped with the current UTC time and TRIGGER_ID,
            // then runs the script. The written value itself is never passed on.
            MonRuntScriptArgs args = new MonRuntScriptArgs(TRIGGER_ID, true, DateTime.UtcNow, false);
            _expression.RunScript(args, null);

            return (MonRuntimeValueStatus)MonValueStatus.Good;
        }

        public override string Name => PROPERTY_NAME;
        public override bool IsReadOnly => false;
        public override Type ObjectType => typeof(bool);
        public override bool CommitIsRequired => false;
        public override string DisplayName => PROPERTY_NAME;
        public override bool Exclusive => false;

        /// <summary>
        /// Both conversions return the value unchanged.
        /// </summary>
        protected override object ConvertTo(object originValue) => originValue;
        protected override object ConvertBack(object value) => value;
    }
}
