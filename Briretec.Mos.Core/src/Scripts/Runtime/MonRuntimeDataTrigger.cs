/*
 * Connects an expression's data trigger to a runtime data source. It resolves the source on each
 * snapshot, moves its ValueChanged and PropertyChanged subscriptions when the source changes, and
 * asks the parent expression to run its script on value changes. _previousDataSource and
 * _currentDataSource, together with _dataSourceChanged, let FinalActionCore detach the old source
 * and attach the new one only when the reference actually changed. The update rate is cached from
 * the source and refreshed when the source reports an UpdateRate change.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataSources.Runtime;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Permissions;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Scripts.Runtime.Js;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.License;
using NLog;

namespace Briretec.Mos.Core.Scripts.Runtime
{
    public sealed class MonRuntimeDataTrigger : MonRuntimeExpressionTrigger<MonDataTrigger, MonDataTriggerPrototype>
    {
        private IMonRuntimeDataSource _previousDataSource;
        private IMonRuntimeDataSource _currentDataSource;
        private readonly MonJsDataTrigger _jsObject;
        /// <summary>
        /// Set by UpdateSnapshotCore when the resolved source differs by reference from
        /// _previousDataSource, and cleared at the end of every FinalActionCore.
        /// </summary>
        private bool _dataSourceChanged;
        /// <summary>
        /// Stays 0 when the trigger is created without a source, and is refreshed from the source's
        /// PropertyChanged event.
        /// </summary>
        private uint _updateRate;

        public MonRuntimeDataTrigger(MonDataTrigger creator)
            : base(creator)
        {
            _jsObject = new MonJsDataTrigger(this);
            if (creator.Source != null)
                _updateRate = creator.Source.UpdateRate;
        }

        protected override void GoActionCore()
        {
            base.GoActionCore();

            // Remembers the source in effect at this point; UpdateSnapshotCore compares against
            // it, and FinalActionCore unsubscribes from it if it was replaced.
            _previousDataSource = _currentDataSource;
        }

        protected override void UpdateSnapshotCore(
            MonDataTrigger creator,
            MonDataTriggerPrototype prevPrototype,
            MonDataTriggerPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            if (creator.Source != null)
            {
                // A source that is configured but not found in the runtime context is treated as
                // an error rather than a silent detach.
                if (!RuntimeContext.TryGetObject(creator.Source.Stamp, out _currentDataSource))
                    throw new SomethingWentWrongException(nameof(creator.Source));
            }
            else
            {
                _currentDataSource = null;
            }

            if (!ReferenceEquals(_currentDataSource, _previousDataSource))
            {
                _dataSourceChanged = true;
            }
        }

        protected override void RunCore(bool isStarting)
        {
        }

        protected override void DeadCore(bool isStopping)
        {
            // Stopping unsubscribes the current source, so its events no longer reach this
            // trigger.
            if (_currentDataSource != null)
                StopListeningDataSource(_currentDataSource);
        }

        protected override void FinalActionCore()
        {
            base.FinalActionCore();

            if (_dataSourceChanged)
            {
                if (_previousDataSource != null)
                    StopListeningDataSource(_previousDataSource);

                if (_currentDataSource != null)
                {
                    StartListenDataSource(_currentDataSource);

                    IMonRuntimeExpression expr = Parent as IMonRuntimeExpression;

                    // Array-typed sources require the scripts/Arrays license for the parent
                    // expression's id.
                    if (_currentDataSource.DataType.IsArray)
                    {
                        RuntimeContext.LicenseManager.CheckAvailability(
                            "scripts", "Arrays", expr?.GetId(MonRuntimeStateType.Current).ToString());
                    }

                    // do not run scripts of untriggered source
                    if (expr != null && _previousDataSource != null)
                    {
                        // When a new source replaces another, the script runs once, asynchronously
                        // and not as init, labeled with this trigger.
                        MonRuntScriptArgs args = new(this.Label, true, DateTime.UtcNow, false);
                        expr.RunScript(args);
                    }
                }
            }

            _dataSourceChanged = false;
        }

        private void DataSourceValueChanged(object sender, MonDataSourceValuesChanged e)
        {
            if (Parent is IMonRuntimeExpression expr)
            {
                // Runs the script synchronously with origin ValueChanged and the changed values
                // from the event; nothing happens if the parent is not an expression.
                MonRuntScriptArgs args = new(this.Label, false, DateTime.UtcNow, MonRunScriptOrigin.ValueChanged, e.Values, false);
                expr.RunScript(args);
            }
        }

        private void DataSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IMonRuntimeDataSource.UpdateRate))
            {
                // Re-cached so that UpdateRate reflects the source before the parent re-evaluates
                // its own rate.
                _updateRate = _currentDataSource.UpdateRate;

                if (Parent is IMonRuntimeExpression expression)
                {
                    expression.CheckUpdateRate();
                }
            }
            else if (e.PropertyName == nameof(IMonRuntimeDataSource.DataType) && _currentDataSource.DataType.IsArray)
            {
                IMonRuntimeExpression expr = Parent as IMonRuntimeExpression;
                RuntimeContext.LicenseManager.CheckAvailability(
                    "scripts", "Arrays", expr?.GetId(MonRuntimeStateType.Current).ToString());
            }
        }

        private void StopListeningDataSource([Annotations.NotNull] IMonRuntimeDataSource source)
        {
            source.PropertyChanged -= DataSourcePropertyChanged;
            source.ValueChanged -= DataSourceValueChanged;
        }

        private void StartListenDataSource([Annotations.NotNull] IMonRuntimeDataSource source)
        {
            // Reads the value before hooking the events, so JsObject starts out with the source's
            // present state.
            source.GetValueState(out MonFinalValueState fs);
            _jsObject.SetValue(fs);
            source.ValueChanged += DataSourceValueChanged;
            source.PropertyChanged += DataSourcePropertyChanged;
        }

        public override uint UpdateRate => _updateRate;

        public MonJsDataTrigger JsObject => _jsObject;

        public void GetDataSource(out IMonRuntimeDataSource dataSource)
        {
            // Yields null when no source is configured.
            dataSource = _currentDataSource;
        }
    }
}
