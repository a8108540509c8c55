using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A tracked object together with its meta information, its context and its tracking helper
    /// </summary>
    public interface IMonSummaryTrackingObject : IMonProvideObjectMetaInfo, IMonContextDependent, IMonTrackingHelper, IMonTrackingObject
    {
    }
}
