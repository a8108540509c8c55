/*
 * Two design properties let a runtime REST store provider edit its creator's secret string and
 * HTTP headers. Each keeps the owning runtime provider and converts between the stored value and
 * the string shown to the editor. On set, each writes straight to the object returned by
 * GetCreator and reports Good; both require a commit.
 */
using System;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Stores.Rest;
using Briretec.Mos.Stores.Runtime.Rest;

namespace Briretec.Mos.Stores.Runtime.Rest
{
    public sealed class MonRuntimeRestSecretStringProperty : MonRuntimeDesignProperty
    {
        private readonly MonRuntimeRestStoreProvider _runtimeRestProvider;

        public MonRuntimeRestSecretStringProperty(MonRuntimeRestStoreProvider owner) : base(owner)
        {
            _runtimeRestProvider = owner;
        }

        #region Overrides of MonRuntimeDesignProperty

        /// <summary>
        /// The source value is ignored and a fixed mask is returned, so reading the property never
        /// exposes the stored secret.
        /// </summary>
        protected override object? ConvertTo(object? sourceValue)
        {
            return "(Secret)";
        }

        protected override object ConvertBack(object actualValue)
        {
            // The entered value passes through unchanged, and SetValueCore stores its ToString()
            // form.
            return actualValue;
        }

        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            _runtimeRestProvider.GetCreator().SecretString = value.ToString();
            return MonValueStatus.Good;
        }

        public override string Name => "SecretString";

        public override bool IsReadOnly => false;

        public override Type ObjectType => typeof(string);

        public override bool CommitIsRequired => true;
        #endregion
    }

    public sealed class MonRuntimeRestHeadersProperty : MonRuntimeDesignProperty
    {
        private readonly MonRuntimeRestStoreProvider _runtimeRestProvider;

        public MonRuntimeRestHeadersProperty(MonRuntimeRestStoreProvider owner) : base(owner)
        {
            _runtimeRestProvider = owner;
        }

        protected override object? ConvertTo(object? sourceValue)
        {
            // Headers are shown as the display text that MonHttpHeaderMap builds from the map.
            return MonHttpHeaderMap.GetDisplayText((MonHttpHeaderMap)sourceValue);
        }

        protected override object ConvertBack(object actualValue)
        {
            // Parsing turns the edited text back into a MonHttpHeaderMap, which is why
            // SetValueCore can cast its value directly.
            return MonHttpHeaderMap.Parse(actualValue.ToString());
        }

        protected override MonRuntimeValueStatus SetValueCore(object value)
        {
            _runtimeRestProvider.GetCreator().HttpHeader = (MonHttpHeaderMap)value;
            return MonValueStatus.Good;
        }

        public override string Name => "HttpHeader";

        public override bool IsReadOnly => false;

        /// <summary>
        /// The reported type is string even though the creator holds a map, because the editor
        /// works with the text form.
        /// </summary>
        public override Type ObjectType => typeof(string);

        public override bool CommitIsRequired => true;

    }
}
