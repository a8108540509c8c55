namespace Briretec.Mos.Core.Scripts
{
    /// <summary>
    /// Marks a trigger of an expression, or a trigger template that a group action adds to
    /// expressions.
    /// </summary>
    public interface IMonCommonExpressionTrigger
    {
    }
}
