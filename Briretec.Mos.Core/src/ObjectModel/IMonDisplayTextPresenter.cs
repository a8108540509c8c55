using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Provides a display text of a tracked object
    /// </summary>
    public interface IMonDisplayTextPresenter : IMonTrackingHelper, IMonCommonDisplayTextPresenter
    {
        /// <summary>
        /// Raises the display text change
        /// </summary>
        void RaiseDisplayText();
    }
}
