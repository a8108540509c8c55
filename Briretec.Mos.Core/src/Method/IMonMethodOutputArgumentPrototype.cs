namespace Briretec.Mos.Core.Method
{
    /// <summary>
    /// The prototype of an output argument.
    /// </summary>
    public interface IMonMethodOutputArgumentPrototype : IMonMethodArgumentPrototype
    {
    }
}
