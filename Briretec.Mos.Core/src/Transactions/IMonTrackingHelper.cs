/*
 * Holds a state chain and raises collection-changed, property-changing and property-changed
 * notifications from prepared event arguments; the collection call also takes the affected
 * collection.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Transactions
{
    public interface IMonTrackingHelper
    {
        MonStateChain State { get; }

        void RaiseCollectionChanged(
            IEnumerable<IMonTrackingObject> collection, IMonCollectionChangedArgs<IMonTrackingObject> args);

        void RaiseNotifyPropertyChanging(MonPropertyChangingEventArgs args);

        void RaiseNotifyPropertyChanged(PropertyChangedEventArgs args);
    }
}
