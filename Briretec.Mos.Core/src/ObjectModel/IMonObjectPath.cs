using System.Collections.Generic;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A path to an object in the object tree
    /// </summary>
    public interface IMonObjectPath
    {
        /// <summary>
        /// The points of the path
        /// </summary>
        IList<MonWeakPathPoint> Points { get; }
    }
}
