/*
 * Writable script-facing map from string to JsValue that wraps the dictionary from
 * MonRuntimeScriptManager.Bundle instead of creating its own, so script writes land in that
 * dictionary.
 */
using System.Collections.Concurrent;
using Jint.Native;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Scripts.Runtime.Js
{
    public sealed class MonJsBundle : MonJsConcurrentDictionary<string, JsValue>
    {
        public MonJsBundle()
            : base(MonRuntimeScriptManager.Bundle)
        {
        }

        protected override bool JsReadOnly => false;
    }
}
