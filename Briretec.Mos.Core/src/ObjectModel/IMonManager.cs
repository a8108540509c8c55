using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A root manager of an object tree
    /// </summary>
    public interface IMonManager : IMonTrackingObject, IMonContextDependent, IMonTrackingHelper
    {
        /// <summary>
        /// Fills the manager from the specified object tree
        /// </summary>
        /// <param name="objectTree">The object tree</param>
        void Fill(IMonObjectTreeInfo objectTree);
    }
}
