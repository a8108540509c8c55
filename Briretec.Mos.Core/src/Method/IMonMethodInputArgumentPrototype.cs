namespace Briretec.Mos.Core.Method
{
    /// <summary>
    /// The prototype of an input argument.
    /// </summary>
    public interface IMonMethodInputArgumentPrototype : IMonMethodArgumentPrototype
    {
    }
}
