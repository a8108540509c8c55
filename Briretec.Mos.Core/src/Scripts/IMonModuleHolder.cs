/*
 * Holds script modules linked into an object. Include takes plain MonModule instances, while
 * Modules and Exclude work with MonLinkedModule entries. To remove a module, pass items read from
 * Modules.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Scripts
{
    public interface IMonModuleHolder : IMonSummaryTrackingObject, IMonProvideObjectMetaInfo, IMonContextDependent,
            IMonTrackingHelper, IMonTrackingObject, INotifyPropertyChanged, IMonHierarchicalNode<IMonTrackingObject>,
            IMonHierarchicalNode<IMonPropertyReferenceInfo>, IMonSlotIndexHolder
    {

        void Include(IList<MonModule> modules);

        void Exclude(IList<MonLinkedModule> modules);

        MonLinkedModule[] Modules { get; }
    }

    /// <summary>
    /// An internal variant that includes a single module with instance options and returns the
    /// linked entry.
    /// </summary>
    internal interface IMonModuleHolderInternal : IMonModuleHolder
    {
        MonLinkedModule IncludeInternal(MonModule module, MonInstanceOptions options);
    }
}
