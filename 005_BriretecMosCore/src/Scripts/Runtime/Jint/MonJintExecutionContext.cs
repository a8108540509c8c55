using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;

namespace Briretec.Mos.Core.Scripts.Runtime.Jint
{
    /// <summary>
    /// The lowercase member names form the object shape that scripts see.
    /// </summary>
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

        #endregion


        #region Internal Methods

        /// <summary>
        /// Adding an existing key is ignored and keeps the first info. Each change swaps in a new
        /// immutable dictionary, so readers holding the old one see a consistent snapshot.
        /// </summary>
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

            // Removing a missing key does nothing.
            data = data.Remove(key);
        }

        #endregion
    }
}
