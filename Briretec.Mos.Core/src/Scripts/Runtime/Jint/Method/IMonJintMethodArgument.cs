using Briretec.Mos.Core.Devices.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime.Jint.Method
{
    /// <summary>
    /// Wraps a method argument passed to Jint. Value is writable, so a script can hand a result
    /// back through it.
    /// </summary>
    public interface IMonJintMethodArgument
    {
        /// <summary>
        /// Gets the value. Can be updated.
        /// </summary>
        object Value { get; set; }
        /// <summary>
        /// Gets the string description of the data type
        /// </summary>
        string DataType { get; }
        /// <summary>
        /// Gets the string representation of the value
        /// </summary>
        string Description { get; }
    }
}
