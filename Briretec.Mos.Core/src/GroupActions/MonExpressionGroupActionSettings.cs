/*
 * Editable settings for an expression group action, grouped by category for a property grid. Each
 * Modify flag enables one change. Each Clear flag is read only when its Modify flag is on, and it
 * makes MonExpressionGroupAction empty the modules or triggers instead of applying the ModuleIds
 * or Triggers lists. The data type and strictness overrides only forward to the base class and add
 * the General category attribute. CanPerform reports whether any change is enabled.
 */
using System;
using System.ComponentModel;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Metadata;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.GroupActions
{
    [MonObjectMetadata(typeof(MonObjectMetadata), "ExpressionGroupActionSettingsProperties", "ExpressionGroupActionSettingsPropertiesOrder")]
    public class MonExpressionGroupActionSettings : MonClientPermissionGroupActionSettings
    {
        [Category("General")]
        public override bool ModifyDataType
        {
            get => base.ModifyDataType;
            set => base.ModifyDataType = value;
        }

        [Category("General")]
        public override MonDataType DataType
        {
            get => base.DataType;
            set => base.DataType = value;
        }

        [Category("General")]
        public override bool ModifyIsStrict
        {
            get => base.ModifyIsStrict;
            set => base.ModifyIsStrict = value;
        }

        [Category("General")]
        public override bool IsStrict
        {
            get => base.IsStrict;
            set => base.IsStrict = value;
        }

        /// <summary>
        /// Ids of the modules to link; MonExpressionPreparedGroupActionSettings turns them into
        /// modules when ModifyModules is on and ClearModules is off.
        /// </summary>
        private MonTextId[] _moduleIds;

        private bool _modifyTriggers;

        private bool _modifyModules;

        private bool _clearTriggers;

        private bool _clearModules;

        [Category("Modules")]
        [DisplayName("Modify \"Modules\"")]
        public bool ModifyModules
        {
            get => _modifyModules;
            set
            {
                _modifyModules = value;
                RaisePropertyChanged("ModifyModules");
            }
        }

        /// <summary>
        /// Read only when ModifyModules is also set, and it then takes precedence over ModuleIds.
        /// </summary>
        [Category("Modules")]
        [DisplayName("Reset \"Modules\"")]
        public bool ClearModules
        {
            get => _clearModules;
            set
            {
                _clearModules = value;
                RaisePropertyChanged("ClearModules");
            }
        }

        [Category("Modules")]
        public MonTextId[]? ModuleIds
        {
            get => _moduleIds;
            set
            {
                _moduleIds = value;
                RaisePropertyChanged("ModuleIds");
            }
        }

        [Category("Triggers")]
        [DisplayName("Modify \"Triggers\"")]
        public bool ModifyTriggers
        {
            get => _modifyTriggers;
            set
            {
                _modifyTriggers = value;
                RaisePropertyChanged("ModifyTriggers");
            }
        }

        /// <summary>
        /// Read only when ModifyTriggers is set; it takes precedence over Triggers and deletes
        /// every existing trigger.
        /// </summary>
        [Category("Triggers")]
        [DisplayName("Reset \"Triggers\"")]
        public bool ClearTriggers
        {
            get => _clearTriggers;
            set
            {
                _clearTriggers = value;
                RaisePropertyChanged("ClearTriggers");
            }
        }

        /// <summary>
        /// Starts as an empty array, not null, so Prepare copies an empty list and no triggers
        /// change unless prototypes are added.
        /// </summary>
        private IMonGroupActionExpressionTrigger[] _triggers = Array.Empty<IMonGroupActionExpressionTrigger>();

        [Category("Triggers")]
        public IMonGroupActionExpressionTrigger[] Triggers
        {
            get => _triggers;
            set
            {
                _triggers = value;
                RaisePropertyChanged("Triggers");
            }
        }

        private bool _modifyExecutionQueueSize;

        /// <summary>
        /// Defaults to the expression's own default queue size, so turning on the flag without
        /// editing the value writes that default.
        /// </summary>
        private int _executionQueueSize = Scripts.MonExpression.DEFAULT_EXECUTION_QUEUE_SIZE;

        [Category("Advanced")]
        [DisplayName("Modify \"Execution Queue Size\"")]
        public bool ModifyExecutionQueueSize
        {
            get => _modifyExecutionQueueSize;
            set
            {
                _modifyExecutionQueueSize = value;
                RaisePropertyChanged("ModifyExecutionQueueSize");
            }
        }

        [Category("Advanced")]
        [DisplayName("Execution Queue Size")]
        public int ExecutionQueueSize
        {
            get => _executionQueueSize;
            set
            {
                _executionQueueSize = value;
                RaisePropertyChanged("ExecutionQueueSize");
            }
        }

        /// <summary>
        /// True when any expression-specific change is enabled; otherwise the base class decides.
        /// </summary>
        public override bool CanPerform()
        {
            if (ModifyModules || ModifyTriggers || ModifyExecutionQueueSize)
            {
                return true;
            }

            return base.CanPerform();
        }
    }
}
