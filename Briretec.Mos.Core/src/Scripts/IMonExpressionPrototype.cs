namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    /// The prototype of an expression: the script text and the expression settings.
    /// </summary>
    public interface IMonExpressionPrototype : IMonScriptPrototype, IMonCommonExpression
    {
    }
}
