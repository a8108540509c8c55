/*
 * A tracked script object whose code is set through Code from IMonCommonScript, or changed through
 * UpdateCode with an array of MonCodePatch values.
 */
using System.ComponentModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Scripts
{
    public interface IMonScript : IMonCommonScript, IMonSummaryTrackingObject, IMonProvideObjectMetaInfo,
            IMonContextDependent, IMonTrackingHelper, IMonTrackingObject, INotifyPropertyChanged,
            IMonHierarchicalNode<IMonTrackingObject>, IMonHierarchicalNode<IMonPropertyReferenceInfo>, IMonSlotIndexHolder
    {
        void UpdateCode(MonCodePatch[] patches);
    }
}
