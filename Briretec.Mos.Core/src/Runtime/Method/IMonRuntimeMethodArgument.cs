namespace Briretec.Mos.Core.Runtime.Method
{
    /// <summary>
    /// The runtime side of an input or output argument of a method.
    /// </summary>
    public interface IMonRuntimeMethodArgument : IMonRuntimeObject
    {
    }
}
