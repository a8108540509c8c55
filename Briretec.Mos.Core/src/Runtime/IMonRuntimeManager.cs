namespace Briretec.Mos.Core.Runtime
{
    /// <summary>
    /// Marks the runtime side of a manager (the root objects of the runtime tree).
    /// </summary>
    public interface IMonRuntimeManager : IMonRuntimeObject
    {
    }
}
