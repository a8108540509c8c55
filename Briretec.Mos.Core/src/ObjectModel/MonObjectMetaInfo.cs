/*
 * Per-object bookkeeping for the object model: a process-wide unique serial, a slot index, origin
 * depth and type, life-cycle flags and the current validation mode. BeginValidation returns a
 * disposable scope that switches the mode and restores the old one on Dispose. While the mode is
 * Deferred, Validate runs the MonDeferValidationTuple entries queued in DeferValidators, and
 * disposing the scope drops them.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Briretec.Mos.Core.DataModel.Buffer;
using Briretec.Mos.Core.Validation;
namespace Briretec.Mos.Core.ObjectModel
{
    public sealed class MonObjectMetaInfo : IMonValidationMetaProvider
    {
        private bool _isInitialized;
        private bool _isAlive;
        /// <summary>
        /// Shared by every instance and incremented atomically, so concurrent constructors each get
        /// a distinct serial, the first being 1.
        /// </summary>
        private static long _nextSerial;
        public IList<MonDeferValidationTuple> DeferValidators { get; } = new List<MonDeferValidationTuple>();
        public MonValidationMode ValidationMode { get; set; } = MonValidationMode.Ignored;
        /// <summary>
        /// Starts at the data section's undefined slot number until a slot is assigned.
        /// </summary>
        public int SlotIndex { get; set; } = MonDataSection<IMonSlotIndexHolder>.UNDEFINED_SLOT_NUMBER;
        public MonObjectMetaInfo()
        {
            SerialNumber = Interlocked.Increment(ref _nextSerial);
        }
        /// <summary>
        /// Wrap the scope in a using block: the mode change lasts until Dispose, so a scope that is
        /// never disposed leaves this object in the new mode.
        /// </summary>
        public MonObjectMetaInfo.IMonValidationScope BeginValidation(MonValidationMode mode)
        {
            return new MonObjectMetaInfo.MonValidationScope(this, mode);
        }
        /// <summary>
        /// Copies the validation mode, depth and origin type from the options; calling it again
        /// overwrites all three.
        /// </summary>
        public void Initialize([Briretec.Mos.Core.Annotations.NotNull] MonInstanceOptions instanceOptions)
        {
            if (instanceOptions == null)
            {
                throw new ArgumentNullException("instanceOptions");
            }
            ValidationMode = instanceOptions.ValidationMode;
            DepthFromOrigin = instanceOptions.DepthFromOrigin;
            OriginType = instanceOptions.OriginType;
        }
        public bool IsInitialized
        {
            get { return _isInitialized; }
            internal set { _isInitialized = value; }
        }
        public bool IsAlive
        {
            get { return _isAlive; }
            internal set
            {
                _isAlive = value;
            }
        }
        public bool ValidationInProgress { get; set; }
        public bool IsHiddenInSearchResult { get; set; }
        public int DepthFromOrigin { get; private set; }
        public MonOriginType OriginType { get; private set; }
        public byte ComposerStep { get; set; }
        public byte HandleStage { get; set; }
        public long SerialNumber { get; }
        public interface IMonValidationScope : IDisposable
        {
            void Validate();
        }
        private sealed class MonValidationScope : MonObjectMetaInfo.IMonValidationScope, IDisposable
        {
            private readonly MonObjectMetaInfo _metaInfo;
            private readonly MonValidationMode _previousMode;
            public MonValidationScope([Briretec.Mos.Core.Annotations.NotNull] MonObjectMetaInfo metaInfo, MonValidationMode mode)
            {
                _metaInfo = metaInfo ?? throw new ArgumentNullException("metaInfo");
                // Saved so Dispose can put back the outer mode; nested scopes therefore unwind in
                // reverse order, each restoring the mode that was current when it began.
                _previousMode = _metaInfo.ValidationMode;
                _metaInfo.ValidationMode = mode;
            }
            public void Validate()
            {
                // Does nothing unless the mode is Deferred. Entries are checked in list order and
                // the list is not emptied here, so a second call runs them all again.
                if (_metaInfo.ValidationMode == MonValidationMode.Deferred)
                {
                    foreach (MonDeferValidationTuple monDeferValidationTuple in _metaInfo.DeferValidators)
                    {
                        try
                        {
                            monDeferValidationTuple.Validator.ValidateValue(monDeferValidationTuple.Owner, monDeferValidationTuple.NewValue);
                        }
                        catch (Exception innerException)
                        {
                            // The first failing entry stops the loop; its exception becomes the
                            // inner exception of a MonValidationException carrying that entry's
                            // validator, value, property and owner.
                            throw new MonValidationException(monDeferValidationTuple.Validator, monDeferValidationTuple.NewValue, innerException.Message, innerException, monDeferValidationTuple.PropertyInfo, monDeferValidationTuple.Owner);
                        }
                    }
                }
            }
            public void Dispose()
            {
                // The queue is cleared only if the mode is still Deferred at disposal, and this
                // happens before the previous mode is restored.
                if (_metaInfo.ValidationMode == MonValidationMode.Deferred)
                {
                    _metaInfo.DeferValidators.Clear();
                }
                _metaInfo.ValidationMode = _previousMode;
            }
        }
    }
}
