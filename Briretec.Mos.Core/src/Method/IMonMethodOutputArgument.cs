namespace Briretec.Mos.Core.Method
{
    /// <summary>
    /// An output argument of an expression's method.
    /// </summary>
    public interface IMonMethodOutputArgument : IMonMethodArgument
    {
    }
}
