// Stand-in for NCalc.LambdaCompilation (not served here; NCalcSync lacks ToLambda): turns an
// NCalc logical expression into a LINQ expression tree over a context parameter.
using System;
using System.Linq;
using System.Reflection;
using NCalc.Visitors;
using LinqExpression = System.Linq.Expressions.Expression;
using ParameterExpression = System.Linq.Expressions.ParameterExpression;

namespace NCalc.LambdaCompilation
{
    internal sealed class LambdaExpressionVisitor : ILogicalExpressionVisitor<LinqExpression>
    {
        /// <summary>
        /// Numeric types from narrowest to widest; mixed operands are widened to the wider one.
        /// </summary>
        private static readonly Type[] NumericTypes = { typeof(int), typeof(long), typeof(double), typeof(decimal) };

        private readonly ParameterExpression _context;

        public LambdaExpressionVisitor(ParameterExpression context)
        {
            _context = context;
        }

        public LinqExpression Visit(TernaryExpression expression)
        {
            return Condition(expression.LeftExpression.Accept(this), expression.MiddleExpression.Accept(this), expression.RightExpression.Accept(this));
        }

        public LinqExpression Visit(BinaryExpression expression)
        {
            LinqExpression left = expression.LeftExpression.Accept(this);
            LinqExpression right = expression.RightExpression.Accept(this);

            switch (expression.Type)
            {
                case BinaryExpressionType.And:
                    return LinqExpression.AndAlso(ToBoolean(left), ToBoolean(right));
                case BinaryExpressionType.Or:
                    return LinqExpression.OrElse(ToBoolean(left), ToBoolean(right));
                case BinaryExpressionType.Equal:
                case BinaryExpressionType.NotEqual:
                case BinaryExpressionType.Lesser:
                case BinaryExpressionType.LesserOrEqual:
                case BinaryExpressionType.Greater:
                case BinaryExpressionType.GreaterOrEqual:
                    return Compare(expression.Type, left, right);
                case BinaryExpressionType.Plus:
                    if (left.Type == typeof(string) || right.Type == typeof(string))
                    {
                        return LinqExpression.Call(typeof(string).GetMethod(nameof(string.Concat), new[] { typeof(object), typeof(object) }),
                            LinqExpression.Convert(left, typeof(object)), LinqExpression.Convert(right, typeof(object)));
                    }
                    Widen(ref left, ref right);
                    return LinqExpression.Add(left, right);
                case BinaryExpressionType.Minus:
                    Widen(ref left, ref right);
                    return LinqExpression.Subtract(left, right);
                case BinaryExpressionType.Times:
                    Widen(ref left, ref right);
                    return LinqExpression.Multiply(left, right);
                case BinaryExpressionType.Div:
                    // As in NCalc, integers are divided as real numbers: 10 / 4 is 2.5.
                    if (left.Type != typeof(decimal) && right.Type != typeof(decimal))
                    {
                        left = ToNumber(left, typeof(double));
                        right = ToNumber(right, typeof(double));
                    }
                    Widen(ref left, ref right);
                    return LinqExpression.Divide(left, right);
                case BinaryExpressionType.Modulo:
                    Widen(ref left, ref right);
                    return LinqExpression.Modulo(left, right);
                case BinaryExpressionType.Exponentiation:
                    return LinqExpression.Power(ToNumber(left, typeof(double)), ToNumber(right, typeof(double)));
                case BinaryExpressionType.BitwiseAnd:
                    WidenIntegers(ref left, ref right);
                    return LinqExpression.And(left, right);
                case BinaryExpressionType.BitwiseOr:
                    WidenIntegers(ref left, ref right);
                    return LinqExpression.Or(left, right);
                case BinaryExpressionType.BitwiseXOr:
                    WidenIntegers(ref left, ref right);
                    return LinqExpression.ExclusiveOr(left, right);
                case BinaryExpressionType.LeftShift:
                    return LinqExpression.LeftShift(ToInteger(left), ToNumber(right, typeof(int)));
                case BinaryExpressionType.RightShift:
                    return LinqExpression.RightShift(ToInteger(left), ToNumber(right, typeof(int)));
                default:
                    throw new InvalidOperationException($"The operator {expression.Type} can't be compiled.");
            }
        }

        public LinqExpression Visit(UnaryExpression expression)
        {
            LinqExpression operand = expression.Expression.Accept(this);
            switch (expression.Type)
            {
                case UnaryExpressionType.Not:
                    return LinqExpression.Not(ToBoolean(operand));
                case UnaryExpressionType.Negate:
                    return LinqExpression.Negate(ToNumber(operand, operand.Type));
                case UnaryExpressionType.Positive:
                    return ToNumber(operand, operand.Type);
                case UnaryExpressionType.BitwiseNot:
                    return LinqExpression.Not(ToInteger(operand));
                default:
                    throw new InvalidOperationException($"The operator {expression.Type} can't be compiled.");
            }
        }

        public LinqExpression Visit(ValueExpression expression)
        {
            return LinqExpression.Constant(expression.Value);
        }

        public LinqExpression Visit(Function function)
        {
            string name = function.Identifier.Name;
            LinqExpression[] args = function.Parameters.Select(p => p.Accept(this)).ToArray();

            if (string.Equals(name, "if", StringComparison.OrdinalIgnoreCase))
            {
                if (args.Length != 3)
                {
                    throw new InvalidOperationException("The function if takes three arguments.");
                }
                return Condition(args[0], args[1], args[2]);
            }

            // Other functions are the methods of Math that take real numbers, as Abs, Max or Round.
            MethodInfo method = typeof(Math).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)
                                     && m.GetParameters().Length == args.Length
                                     && m.GetParameters().All(p => p.ParameterType == typeof(double)));
            if (method != null)
            {
                return LinqExpression.Call(method, args.Select(a => ToNumber(a, typeof(double))));
            }
            throw new InvalidOperationException($"The function {name} with {args.Length} arguments is not known.");
        }

        public LinqExpression Visit(Identifier identifier)
        {
            try
            {
                return LinqExpression.PropertyOrField(_context, identifier.Name);
            }
            catch (ArgumentException ex)
            {
                throw new InvalidOperationException($"The parameter {identifier.Name} is not a member of {_context.Type.Name}.", ex);
            }
        }

        public LinqExpression Visit(LogicalExpressionList list)
        {
            throw new InvalidOperationException("A list of values can't be compiled.");
        }

        private static LinqExpression Condition(LinqExpression test, LinqExpression ifTrue, LinqExpression ifFalse)
        {
            if (ifTrue.Type != ifFalse.Type)
            {
                Widen(ref ifTrue, ref ifFalse);
            }
            return LinqExpression.Condition(ToBoolean(test), ifTrue, ifFalse);
        }

        private static LinqExpression Compare(BinaryExpressionType type, LinqExpression left, LinqExpression right)
        {
            if (IsNumeric(left.Type) && IsNumeric(right.Type))
            {
                Widen(ref left, ref right);
            }
            else if (left.Type == typeof(string) && right.Type == typeof(string)
                     && type != BinaryExpressionType.Equal && type != BinaryExpressionType.NotEqual)
            {
                // Strings are ordered by their characters: compare the result of CompareOrdinal to 0.
                left = LinqExpression.Call(typeof(string).GetMethod(nameof(string.CompareOrdinal), new[] { typeof(string), typeof(string) }), left, right);
                right = LinqExpression.Constant(0);
            }
            else if (left.Type != right.Type)
            {
                throw new InvalidOperationException($"Values of {left.Type.Name} and {right.Type.Name} can't be compared.");
            }

            switch (type)
            {
                case BinaryExpressionType.Equal:
                    return LinqExpression.Equal(left, right);
                case BinaryExpressionType.NotEqual:
                    return LinqExpression.NotEqual(left, right);
                case BinaryExpressionType.Lesser:
                    return LinqExpression.LessThan(left, right);
                case BinaryExpressionType.LesserOrEqual:
                    return LinqExpression.LessThanOrEqual(left, right);
                case BinaryExpressionType.Greater:
                    return LinqExpression.GreaterThan(left, right);
                default:
                    return LinqExpression.GreaterThanOrEqual(left, right);
            }
        }

        private static bool IsNumeric(Type type)
        {
            return Array.IndexOf(NumericTypes, type) >= 0;
        }

        private static void Widen(ref LinqExpression left, ref LinqExpression right)
        {
            Type type = NumericTypes[Math.Max(Array.IndexOf(NumericTypes, NumericOperand(left).Type), Array.IndexOf(NumericTypes, NumericOperand(right).Type))];
            left = ToNumber(left, type);
            right = ToNumber(right, type);
        }

        private static void WidenIntegers(ref LinqExpression left, ref LinqExpression right)
        {
            left = ToInteger(left);
            right = ToInteger(right);
            Widen(ref left, ref right);
        }

        private static LinqExpression NumericOperand(LinqExpression value)
        {
            if (!IsNumeric(value.Type))
            {
                throw new InvalidOperationException($"A value of {value.Type.Name} is not a number.");
            }
            return value;
        }

        private static LinqExpression ToNumber(LinqExpression value, Type type)
        {
            NumericOperand(value);
            return value.Type == type ? value : LinqExpression.Convert(value, type);
        }

        private static LinqExpression ToInteger(LinqExpression value)
        {
            if (value.Type != typeof(int) && value.Type != typeof(long))
            {
                throw new InvalidOperationException($"A value of {value.Type.Name} is not an integer.");
            }
            return value;
        }

        private static LinqExpression ToBoolean(LinqExpression value)
        {
            if (value.Type != typeof(bool))
            {
                throw new InvalidOperationException($"A value of {value.Type.Name} is not a boolean.");
            }
            return value;
        }
    }
}
