/*
 * Tracks a path for a runtime object and calls a derived-class handler when that path changes
 * between action cycles. Each snapshot update recomputes the current path from the creator and
 * compares it by string value with the path saved at the last GoActionCore. Because _previousPath
 * starts null, the first snapshot that yields a non-null path always triggers the handler.
 */
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Security.Runtime;
using Briretec.Mos.Core.Transactions;

namespace Briretec.Mos.Core.Runtime
{
    public abstract class MonRuntimeMovingObject<TDesignObject, TPrototype, TRTInfo>
        : MonRuntimeLocalClientAccessObject<TDesignObject, TPrototype, TRTInfo>
        where TDesignObject : IMonTrackingHelper, IMonLocalClientAccessObject, IMonTypedValueObject
        where TPrototype : IMonTypedValueObjectPrototype
        where TRTInfo : MonRuntimeInfo
    {
        private string _previousPath;
        private string _currentPath;

        #region Ctor

        protected MonRuntimeMovingObject([NotNull] TDesignObject creator)
            : base(creator)
        {
        }

        #endregion

        #region Overriden

        protected override void GoActionCore()
        {
            base.GoActionCore();
            // Shifting happens only here, so within one cycle every snapshot whose path differs
            // from the last saved one calls the handler again.
            _previousPath = _currentPath;
        }

        protected override void UpdateSnapshotCore(TDesignObject creator, TPrototype prevPrototype,
            TPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            // Computed after the base update so that the typed-value and text id properties
            // already hold the new snapshot's values.
            _currentPath = GetObviousPath(KnownCreator);
            // String inequality compares by value; a null path equals a null previous path and
            // raises nothing.
            if (_previousPath != _currentPath) ObjectPathChangedHandler();
        }

        #endregion

        #region Members

        protected abstract string GetObviousPath(TDesignObject knownCreator);
        protected abstract void ObjectPathChangedHandler();

        #endregion

        #region Non-Public Properties

        public string Path => _currentPath;

        #endregion
    }
}
