/*
 * Records a change to one field or property of a tracked object, applied through reflection, with
 * its old and new values. Each constructor sets only one of the two members, and every step checks
 * the field first, then falls back to the property. Undo writes OldValue and Redo writes NewValue
 * on the stored object. Replay skips a detached or deleted target, otherwise resolves the target
 * again from the path captured at construction and writes NewValue there, keeping that object for
 * later steps. No collection event is raised.
 */
using System.Collections.Generic;
using System.Reflection;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Transactions
{
    internal sealed class MonFlexibleUpdateOperation : MonOperationBase
    {
        #region PRIVATE FIELDS

        /// <summary>
        /// Not readonly because ReproduceCore replaces it with the object resolved from _path.
        /// </summary>
        private IMonTrackingHelper _targetObject;
        private readonly FieldInfo _fieldInfo;
        private readonly PropertyInfo _propertyInfo;
        private readonly IMonContext _context;
        /// <summary>
        /// Captured once at construction so replay can locate the matching object in _context.
        /// </summary>
        private readonly MonStrongPath _path;

        #endregion

        #region INTERNAL INITIALIZATION
        public MonFlexibleUpdateOperation(IMonContext context, IMonTrackingHelper targetObject, [NotNull] FieldInfo fieldInfo, object newValue, object oldValue, string[] relatedProperties)
        {
            if (fieldInfo == null)
            {
                throw new System.ArgumentNullException(nameof(fieldInfo));
            }

            _targetObject = targetObject;
            _fieldInfo = fieldInfo;
            NewValue = newValue;
            OldValue = oldValue;
            RelatedProperties = relatedProperties;

            _context = context;
            // The target must also implement IMonTrackingObject, or this cast throws
            // InvalidCastException.
            _path = MonPathUtils.GetObjectPath((IMonTrackingObject)targetObject);
        }

        public MonFlexibleUpdateOperation(IMonContext context, IMonTrackingHelper targetObject, [NotNull] PropertyInfo propertyInfo, object newValue, object oldValue, string[] relatedProperties)
        {
            if (propertyInfo == null)
            {
                throw new System.ArgumentNullException(nameof(propertyInfo));
            }

            _targetObject = targetObject;
            _propertyInfo = propertyInfo;
            NewValue = newValue;
            OldValue = oldValue;
            RelatedProperties = relatedProperties;

            _context = context;
            // Same path capture as the field constructor; only the reflected member differs.
            _path = MonPathUtils.GetObjectPath((IMonTrackingObject)targetObject);
        }
        #endregion

        #region PUBLIC PROPERTIES

        public object OldValue { get; private set; }

        public object NewValue { get; private set; }

        /// <summary>
        /// Extra properties affected by this change.
        /// </summary>
        [CanBeNull]
        public string[] RelatedProperties { get; }

        #endregion

        #region PROTECTED METHODS

        protected override MonObjectState GetAffectedObjectState(object affectedObject)
        {
            return MonObjectState.Modified;
        }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Re-establish the old value.
        /// </summary>
        protected override void UndoCore()
        {
            if (_fieldInfo != null)
            {
                // FieldInfo.SetValue writes the field directly without running any property
                // setter, whereas the PropertyInfo branch invokes the setter.
                _fieldInfo.SetValue(_targetObject, OldValue);
            }
            else
            {
                _propertyInfo.SetValue(_targetObject, OldValue);
            }
        }

        /// <summary>
        /// Set the new value.
        /// </summary>
        protected override void RedoCore()
        {
            if (_fieldInfo != null)
            {
                _fieldInfo.SetValue(_targetObject, NewValue);
            }
            else
            {
                _propertyInfo.SetValue(_targetObject, NewValue);
            }
        }

        /// <inheritdoc />
        protected override void ReproduceCore(MonTransactionDescriptor descriptor)
        {
            // The state check reads the stored object before it is replaced, so it reflects the
            // object from construction or from the previous replay.
            if (_targetObject.State.Current == MonObjectState.Detached ||
               _targetObject.State.Current == MonObjectState.Deleted)
            {
                return;
            }

            // From here on, Undo, Redo and the affected-object list all use the resolved object.
            _targetObject = (IMonTrackingHelper)MonPathUtils.FindIdenticalObject(_path, _context);

            if (_fieldInfo != null)
            {
                _fieldInfo.SetValue(_targetObject, NewValue);
            }
            else
            {
                _propertyInfo.SetValue(_targetObject, NewValue);
            }
        }

        /// <summary>
        /// Always a single-element list holding the current target.
        /// </summary>
        protected override IEnumerable<IMonTrackingHelper> GetAffectedObjectsProtected()
        {
            return new[] { _targetObject };
        }

        #endregion

        #region PUBLIC METHODS

        public override string ToString()
        {
            var memberName = _fieldInfo != null ? _fieldInfo.Name : _propertyInfo.Name;
            // A null NewValue is shown using the NULL resource text.
            return $"Set field {_targetObject}.{memberName} to {NewValue ?? Briretec.Mos.Core.Properties.Resources.NULL}";
        }

        #endregion
    }
}
