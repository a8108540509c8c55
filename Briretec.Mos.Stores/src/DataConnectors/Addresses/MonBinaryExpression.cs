/*
 * Models a binary operator node that holds one operator and two non-null operand nodes. For the
 * equality, hash and ordering hooks it overrides, this class adds only the operator Type; Left and
 * Right are not touched there. AsText renders just the operator symbol taken from the supplied
 * display options, and ToString uses the default options.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonBinaryExpression : MonExpressionNode
    {
        public MonBinaryExpression(
            MonExpressionOperator type,
            MonExpressionNode left,
            MonExpressionNode right)
        {
            Type = type;

            // Both operands are required, but Type is not validated here; an undefined operator
            // value only fails later, in AsText.
            Left = left ?? throw new ArgumentNullException(nameof(left));
            Right = right ?? throw new ArgumentNullException(nameof(right));
        }

        protected override void EqualsImpl(MonExpressionNode other, MonImmutableFalse edge)
        {
            edge.Cast<MonBinaryExpression>(this, other)
                .ShouldFalseWhen(o => o.Type);
        }

        protected override void GetHashCodeImpl(IList<object> list)
        {
           list.Add(Type);
        }

        protected override void CompareToImpl(MonComparisionEdge edge, MonExpressionNode other)
        {
            // Ordering uses the operator's underlying integer value, so nodes sort in enum
            // declaration order.
            edge.Load<MonBinaryExpression>(this, other)
                .WithComparision(x => (int)x.Type);
        }

        public override string AsText(IMonExpressionDisplayOptions options)
        {
            // Only the operator text is produced, e.g. And yields options.AndOperator; operands
            // are not rendered by this method.
            return Type switch
            {
                MonExpressionOperator.And => options.AndOperator,
                MonExpressionOperator.Or => options.OrOperator,
                MonExpressionOperator.Equal => options.EqualOperator,
                MonExpressionOperator.NotEqual => options.NotEqualOperator,
                MonExpressionOperator.Greater => options.GreaterOperator,
                MonExpressionOperator.GreaterOrEqual => options.GreaterOrEqualOperator,
                MonExpressionOperator.Lesser => options.LesserOperator,
                MonExpressionOperator.LesserOrEqual => options.LesserOrEqualOperator,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        public override string ToString()
        {
            return AsText(MonExpressionDisplayOptions.Default);
        }

        /// <summary>
        /// Only the logical And and Or report true; every comparison operator returns false.
        /// </summary>
        public bool ShouldBeEnclosed() => Type == MonExpressionOperator.And || Type == MonExpressionOperator.Or;

        public MonExpressionOperator Type { get; }

        public MonExpressionNode Left { get; }

        public MonExpressionNode Right { get; }
    }
}
