/*
 * Gives a runtime object that mirrors a design-time typed value object a data type and a
 * strictness flag. Each snapshot update compares the previous and current prototypes and sets a
 * change flag when the data type or strictness differs. It then pushes the new values into two
 * runtime properties, which FillProperties publishes. AfterFinalActionCore clears the flag, so
 * derived classes can read IsTypedValueChanged only within one update-to-final-action cycle.
 */
using System.Linq.Expressions;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Common.Runtime
{
    public abstract class MonRuntimeTypedValueObject<TOriginal, TPrototype, TInfo> : MonRuntimeObject<TOriginal,
        TPrototype, TInfo>, IMonRuntimeTypedValueObject
        where TOriginal : IMonTypedValueObject, IMonTrackingHelper
        where TPrototype : IMonTypedValueObjectPrototype
        where TInfo : MonRuntimeInfo
    {
        /// <summary>
        /// Set in UpdateSnapshotCore and reset in AfterFinalActionCore; it is never cleared by a
        /// later snapshot that shows no change, so it stays true until the final action.
        /// </summary>
        private bool _typedValueChanged;
        private readonly MonRuntimeDataTypeProperty _dataType;
        private readonly MonRuntimeSimpleDesignProperty _isStrict;

        #region Ctor

        protected MonRuntimeTypedValueObject([NotNull] TOriginal creator) : base(creator)
        {
            _dataType = new MonRuntimeDataTypeProperty(this);
            // The strict property is a projection of the creator's IsStrict design property, not
            // an independent value.
            _isStrict = this.CreateDesignPropertyProjection(
                creator.GetPropertyInfo(_ => ((IMonTypedValueObject) _).IsStrict));
        }

        #endregion

        #region Overriden

        protected override void UpdateSnapshotCore(TOriginal creator, TPrototype prevPrototype,
            TPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
            // && binds tighter than ||, so this reads as four alternatives. On the first snapshot
            // (prevPrototype null) it counts as a change when a data type is set or the object is
            // not strict. After that it counts only when DataType or IsStrict differs from the
            // previous prototype; for example, IsStrict going from true to false sets the flag.
            if (prevPrototype != null && curPrototype.DataType != prevPrototype.DataType ||
                prevPrototype == null && curPrototype.DataType != null ||
                prevPrototype != null && curPrototype.IsStrict != prevPrototype.IsStrict ||
                prevPrototype == null && !curPrototype.IsStrict)
                _typedValueChanged = true;

            _dataType.UpdateValue(curPrototype.DataType);

            _isStrict.UpdateValue(curPrototype.IsStrict);
        }

        protected override void AfterFinalActionCore()
        {
            base.AfterFinalActionCore();
            // Reset after the base hook so the next cycle starts without a pending change.
            _typedValueChanged = false;
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);
            properties.Add(_dataType);
            properties.Add(_isStrict);
        }

        #endregion

        #region Non-Public Properties

        public abstract MonDataType DataType { get; }

        protected bool IsTypedValueChanged => _typedValueChanged;

        public bool Strict
        {
            get
            {
                // Reads the current snapshot, not the design object, so the value lags design
                // edits until the next UpdateSnapshot replaces the current prototype.
                GetKnownState(MonRuntimeStateType.Current, out TPrototype protBuff);
                return protBuff.IsStrict;
            }
        }

        #endregion
    }
}
