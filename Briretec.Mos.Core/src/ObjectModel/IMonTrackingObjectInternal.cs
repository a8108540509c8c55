/*
 * Adds internal hooks for a tracked object: setting its context and parent, stamping it within a
 * transaction, transaction callbacks, reference handling and access to its runtime instance.
 */
using System;
using System.Reflection;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.ObjectModel
{
    internal interface IMonTrackingObjectInternal : IMonTrackingObject
    {
        void SetContext([NotNull] IMonContext context);

        void SetNullParent();

        /// <summary>
        /// SetParent requires a non-null parent, so clearing the parent goes through SetNullParent
        /// instead.
        /// </summary>
        void SetParent([NotNull] IMonTrackingObject parent);

        void GenerateStamp(MonTransaction transaction);

        IMonReferenceInfoCollector GetReferenceCollector();

        void SetIsMoving(bool suspend);

        bool IsMoving();

        void AfterOpenTransactionCallback(MonOpenTransactionArgs e);

        void BeforeCloseTransactionCallback(MonCloseTransactionArgs e);

        void Initialized(MonInitializationOrigin origin);

        IMonRuntimeObject GetRuntimeInstance();

        void ResetReference(MonPropertyReferenceInfo refinfo);

        Enum[] GetDynamicPermissions(MemberInfo memberInfo);

        /// <summary>
        /// The signature matches EventHandler&lt;MonStateChangedEventArgs&gt;, so this method can
        /// be subscribed directly to such an event.
        /// </summary>
        void StateChangingHandler(object sender, MonStateChangedEventArgs e);

        bool IsLocal { get; }

        /// <summary>
        /// The generation of the object; -1 while it is not given.
        /// </summary>
        long Generation { get; }
    }
}
