using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// One reversible edit; the wrappers below run the core change first and then move the state of
    /// each affected object.
    /// </summary>
    public abstract class MonOperationBase : IMonOperationBase
    {
        #region PROTECTED ABSTRACT METHODS

        /// <summary>
        /// Applies the <see cref="MonOperationBase"/>, converting from the redo to the undo state.
        /// </summary>
        protected abstract void UndoCore();

        /// <summary>
        /// Redoes the <see cref="MonOperationBase"/> when possible, converting from the unto to the redo state.
        /// </summary>
        protected abstract void RedoCore();

        /// <summary>
        /// Get the state for the affected object after a merge.
        /// </summary>
        /// <param name="affectedObject">The affected object being merged.</param>
        protected abstract MonObjectState GetAffectedObjectState(object affectedObject);

        /// <summary>
        /// Reproduces the <see cref="MonOperationBase"/>.
        /// </summary>
        protected abstract void ReproduceCore(MonTransactionDescriptor descriptor);

        #endregion

        #region PROTECTED VIRTUAL METHODS

        /// <summary>
        /// Called again after every core step, so operations that replace their item list during
        /// reproduce report the new list.
        /// </summary>
        protected abstract IEnumerable<IMonTrackingHelper> GetAffectedObjectsProtected();

        #endregion

        #region INTERNAL METHODS

        /// <summary>
        /// Applies the <see cref="MonOperationBase"/>, converting from the redo to the undo state.
        /// </summary>
        internal void Undo()
        {
            // Calling the core method.
            UndoCore();

            // Converting the state to the undo state.
            GetAffectedObjectsProtected().ToList().ForEach(p => p.State.UndoState());
        }

        /// <summary>
        /// Redoes the <see cref="MonOperationBase"/> when possible, converting from the unto to the redo state.
        /// </summary>
        internal void Redo()
        {
            // Calling the core method.
            RedoCore();

            // Converting the state to the redo state.
            GetAffectedObjectsProtected().ToList().ForEach(p => p.State.RedoState());
        }

        /// <summary>
        /// Reproduce forces each affected object to the state this operation assigns, rather than
        /// stepping through undo or redo.
        /// </summary>
        internal void Reproduce(MonTransactionDescriptor descriptor)
        {
            ReproduceCore(descriptor);
            // Runs after ReproduceCore so that only the items actually handled there get the
            // forced state.
            GetAffectedObjectsProtected().ToList().ForEach(p => p.State.ForcedState(GetAffectedObjectState(p)));
        }

        /// <summary>
        /// Records the post-merge state of one object as its new state.
        /// </summary>
        internal void SetNewState([NotNull] IMonTrackingHelper affectedObject)
        {
            if (affectedObject == null)
            {
                throw new System.ArgumentNullException(nameof(affectedObject));
            }

            affectedObject.State.SetNewState(GetAffectedObjectState(affectedObject));
        }

        #endregion

        #region IMonOperationBase

        IEnumerable<IMonTrackingObject> IMonOperationBase.AffectedItems => GetAffectedObjectsProtected().Cast<IMonTrackingObject>();

        void IMonOperationBase.Undo() => Undo();

        void IMonOperationBase.Redo() => Redo();

        void IMonOperationBase.SuccessfulCompletion()
        {
        }

        #endregion

        #region PUBLIC PROPERTIES

        /// <summary>
        /// A fresh array on each read.
        /// </summary>
        public IMonTrackingHelper[] AffectedObjects => GetAffectedObjectsProtected().ToArray();

        #endregion
    }
}
