using System.Reflection;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.ObjectModel.References
{
    /// <summary>
    /// Contains information about a reference
    /// </summary>
    public interface IMonPropertyReferenceInfo : IMonUniqueObject<MonReferenceId>, IMonSummaryTrackingObject, IMonProvideObjectMetaInfo, IMonContextDependent, IMonTrackingHelper
    {
        /// <summary>
        /// Resets refenence info
        /// </summary>
        void Reset();

        /// <summary>
        /// The owner of reference target object 
        /// </summary>
        IMonTrackingObject PropertyOwner { get; }

        /// <summary>
        /// The reference property
        /// </summary>
        PropertyInfo Property { get; }
    }
}
