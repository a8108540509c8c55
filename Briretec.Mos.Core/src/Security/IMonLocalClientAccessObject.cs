/*
 * An object holding per-role client access entries, with nullable reference checks on for the
 * file. CreatePermission adds an entry for a role. Entries are removed singly, by list, by index
 * range or all at once, and LocalPermissions exposes the current array.
 */
#nullable enable
using System.Collections.Generic;
using System.ComponentModel;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Security
{
    public interface IMonLocalClientAccessObject : IMonSummaryTrackingObject, IMonProvideObjectMetaInfo, IMonContextDependent,
            IMonTrackingHelper, IMonTrackingObject, INotifyPropertyChanged, IMonHierarchicalNode<IMonTrackingObject>,
            IMonHierarchicalNode<IMonPropertyReferenceInfo>, IMonSlotIndexHolder, IMonCommonLocalClientAccessObject,
            IMonHierarchicalNodeInternal<MonStampId, MonLocalClientAccessInfo>, IMonHierarchicalNode<MonLocalClientAccessInfo>
    {

        MonLocalClientAccessInfo[] LocalPermissions { get; }
        MonLocalClientAccessInfo CreatePermission(MonRole role);
        void DeletePermission(MonLocalClientAccessInfo accessInfo);
        void DeletePermissions(IList<MonLocalClientAccessInfo> permissions);
        void DeletePermissions(int index, int count);
        void ClearPermissions();
    }

    /// <summary>
    /// A separate internal interface, not derived from IMonLocalClientAccessObject, that creates an
    /// entry for a role with instance options.
    /// </summary>
    internal interface IMonSpecialClientAccessObjectInternal
    {
        MonLocalClientAccessInfo CreatePermissionInternal(MonRole role, MonInstanceOptions options);
    }
}
