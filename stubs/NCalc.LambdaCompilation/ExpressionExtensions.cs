// Stand-in for NCalc.LambdaCompilation (not served here; NCalcSync lacks ToLambda): compiles an
// NCalc expression to a delegate over the members of a context type.
using System;
using LinqExpression = System.Linq.Expressions.Expression;
using ParameterExpression = System.Linq.Expressions.ParameterExpression;

namespace NCalc.LambdaCompilation
{
    public static class ExpressionExtensions
    {
        /// <summary>
        /// Compiles the expression to a delegate. Each identifier names a property or field of
        /// <typeparamref name="TContext"/> (an exact match first, then one that differs in case);
        /// a function is <c>if</c> or a method of <see cref="Math"/>.
        /// </summary>
        /// <exception cref="ArgumentException">The expression can't be parsed.</exception>
        /// <exception cref="InvalidOperationException">The expression can't be compiled over the context.</exception>
        public static Func<TContext, TResult> ToLambda<TContext, TResult>(this Expression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException(nameof(expression));
            }
            if (expression.HasErrors())
            {
                throw new ArgumentException($"Unable to parse the expression '{expression.ExpressionString}': {expression.Error?.Message}");
            }

            ParameterExpression context = LinqExpression.Parameter(typeof(TContext), "context");
            LinqExpression body = expression.LogicalExpression.Accept(new LambdaExpressionVisitor(context));
            if (body.Type != typeof(TResult))
            {
                body = LinqExpression.Convert(body, typeof(TResult));
            }
            return LinqExpression.Lambda<Func<TContext, TResult>>(body, context).Compile();
        }
    }
}
