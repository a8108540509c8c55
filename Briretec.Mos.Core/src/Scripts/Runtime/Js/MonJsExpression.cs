/*
 * Script-facing view of a runtime expression that reads the id, stamp, value state and comment
 * from the expression on each access. The path is stored locally and stays null until SetPath is
 * called.
 */
using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
    public sealed class MonJsExpression : MonJsObject
    {
        private string _path;
        private readonly IMonRuntimeExpression _expression;

        public MonJsExpression([NotNull] IMonRuntimeExpression expression)
        {
            _expression = expression ?? throw new ArgumentNullException(nameof(expression));
        }

        public string Id => _expression.GetId(MonRuntimeStateType.Current).ToString();

        /// <summary>
        /// Base64 text of the creator object's Stamp.
        /// </summary>
        public string Uid => _expression.GetCreator().Stamp.ToBase64();

        public string Path => _path;

        public MonJsValueState CurrentState
        {
            get
            {
                // Each read fetches the expression's current value state and builds a new
                // MonJsValueState from it.
                _expression.GetValueState(out MonFinalValueState fs);
                var state = MonJsValueState.CreateFromClr(fs);
                return state;
            }
        }

        public string Comment
        {
            get
            {
                IMonRuntimeObject expression = _expression;
                expression.GetState(MonRuntimeStateType.Current, out IMonObjectPrototype prototype);
                // Throws InvalidCastException if the current prototype is not a
                // MonExpressionPrototype.
                return ((MonExpressionPrototype)prototype).Comment;
            }
        }

        [MonJsIgnoreMember]
        public void SetPath(string newPath)
        {
            _path = newPath;
        }
    }
}
