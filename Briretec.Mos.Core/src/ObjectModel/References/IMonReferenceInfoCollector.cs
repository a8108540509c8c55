using System.Collections.Generic;
using System.Reflection;

namespace Briretec.Mos.Core.ObjectModel.References
{
    /// <summary>
    /// Internal collector of property references, reached through GetReferenceCollector. A
    /// reference is added with its owner, value and property, and removed by owner and property
    /// alone. Its total is recalculated on every start, so it is not persisted between runs.
    /// </summary>
    internal interface IMonReferenceInfoCollector : IEnumerable<IMonPropertyReferenceInfo>
    {
        /// <summary>
        /// Adds reference to the specified object to the collection
        /// </summary>
        /// <param name="propertyOwner">The reference object owner</param>
        /// <param name="value">The reference object</param>
        /// <param name="property">The property that contains the reference</param>
        void AddReference(IMonTrackingObject propertyOwner, object value, PropertyInfo property);

        /// <summary>
        /// Removes reference to the specified object from the collection
        /// </summary>
        /// <param name="propertyOwner">The reference object owner</param>
        /// <param name="property">The property that contains the reference</param>
        void RemoveReference(IMonTrackingObject propertyOwner, PropertyInfo property);

        /// <summary>
        /// Gets a number of references in the collection
        /// <remarks>Each time MOS starts the number of references is recalculated</remarks>
        /// </summary>
        int TotalReferences { get; }
    }
}
