/*
 * Holds a Jint script's execution state: trigger and expression details, trigger data by key, a
 * shared bundle, a token, the signal time, and named method arguments. Each keyed store is an
 * immutable dictionary replaced on every change, so arrays taken from it earlier do not change
 * afterwards. Code outside the assembly can set only token; expression is set only in this class.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Briretec.Mos.Core.Scripts.Runtime.Jint.Method;

namespace Briretec.Mos.Core.Scripts.Runtime.Jint
{
    public sealed class MonJintExecutionContext
    {
        #region Public Properties

        public string currentTrigger { get; internal set; }

        /// <summary>
        /// Информация о выполняемом скрипте
        /// </summary>
        public MonJintExpressionInfo expression { get; private set; } = new MonJintExpressionInfo();

        /// <summary>
        /// Информация о событии выполнения скрипта
        /// </summary>
        public ImmutableDictionary<string, MonJintDataTriggerInfo> data { get; internal set; } = ImmutableDictionary<string, MonJintDataTriggerInfo>.Empty;

        /// <summary>
        /// Вспомогательный пакет данных
        /// </summary>
        public ConcurrentDictionary<string, object> bundle { get; internal set; }

        public object token { get; set; }

        /// <summary>
        /// The time of the signal that started this run.
        /// </summary>
        public DateTime SignalTime { get; internal set; }

        #endregion

        #region Method Arguments

        private ImmutableDictionary<string, MonJintMethodInputArgumentInfo> _inputArguments =
            ImmutableDictionary<string, MonJintMethodInputArgumentInfo>.Empty;

        private ImmutableDictionary<string, MonJintMethodOutputArgumentInfo> _outputArguments =
            ImmutableDictionary<string, MonJintMethodOutputArgumentInfo>.Empty;

        internal void AddOrUpdateInputArgument(string key, MonJintMethodInputArgumentInfo info)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            // SetItem adds a new key or replaces an existing entry, unlike AddData, which keeps
            // the first entry for a key.
            _inputArguments = _inputArguments.SetItem(key, info);
        }

        internal bool GetInputArgument(string key, out MonJintMethodInputArgumentInfo info)
        {
            return _inputArguments.TryGetValue(key, out info);
        }

        internal bool ContainsInputArguments(string key)
        {
            return _inputArguments.ContainsKey(key);
        }

        /// <summary>
        /// Returned in the dictionary's own order, which is not insertion order; only the outputs
        /// are sorted, by Index.
        /// </summary>
        internal KeyValuePair<string, MonJintMethodInputArgumentInfo>[] GetInputsArguments()
        {
            return _inputArguments.ToArray();
        }

        internal void AddOrUpdateOutputArgument(string key, MonJintMethodOutputArgumentInfo info)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (info == null)
                throw new ArgumentNullException(nameof(info));

            // An existing key is replaced here as well, and the Index on the new info decides
            // where it appears in GetOutputsArguments.
            _outputArguments = _outputArguments.SetItem(key, info);
        }

        internal void RemoveOutputArgument(string key)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            // Removing a key that is not there changes nothing.
            _outputArguments = _outputArguments.Remove(key);
        }

        internal bool GetOutputArgument(string key, out MonJintMethodOutputArgumentInfo info)
        {
            return _outputArguments.TryGetValue(key, out info);
        }

        internal bool ContainsOutputArguments(string key)
        {
            return _outputArguments.ContainsKey(key);
        }

        /// <summary>
        /// The output arguments in the order of their Index, the order the method returns them.
        /// </summary>
        internal KeyValuePair<string, MonJintMethodOutputArgumentInfo>[] GetOutputsArguments()
        {
            // OrderBy is stable, so entries with equal Index values keep the dictionary's
            // unspecified order; ties are not rejected.
            return _outputArguments.OrderBy(x => x.Value.Index).ToArray();
        }

        #endregion


        #region Internal Methods

        internal void AddData(string key, MonJintDataTriggerInfo info)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // An existing key keeps its first info, and later adds with the same key are silently
            // dropped.
            if (!data.ContainsKey(key))
            {
                data = data.Add(key, info);
            }
        }

        internal void RemoveData(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            // Does nothing if the key is absent.
            data = data.Remove(key);
        }

        #endregion
    }
}
