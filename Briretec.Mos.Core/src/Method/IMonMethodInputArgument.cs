namespace Briretec.Mos.Core.Method
{
    /// <summary>
    /// An input argument of an expression's method.
    /// </summary>
    public interface IMonMethodInputArgument : IMonMethodArgument
    {
    }
}
