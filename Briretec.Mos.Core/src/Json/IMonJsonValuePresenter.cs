using Briretec.Mos.Core.Infrastructure;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    /// <summary>
    /// Provides methods for retrieving a value stored in some object of type <see cref="MonJsonValue"/>
    /// </summary>
    public interface IMonJsonValuePresenter
    {
        /// <summary>
        /// Gets a value stored in some object of type <see cref="MonJsonValue"/>
        /// </summary>
        /// <returns>A value stored in some object of type <see cref="MonJsonValue"/> 
        /// or a null if current object contains other data type</returns>
        object GetUnknownValue();
    }
}
