/*
 * Holds per-property metadata for GUI editing and runtime use. Its one piece of logic is the Alias
 * setter, which recomputes AliasPascal on every assignment. AliasPascal has a private setter, so
 * it always matches the last Alias assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Briretec.Mos.Core.Metadata
{
    public class MonObjectPropertyMetadata
    {
        private string _alias;

        public bool HasRuntime { get; set; } = true;

        public MonObjectPropertyMetadata(bool hasGuiEditor, MonGuiEditorOptions editorOptions = MonGuiEditorOptions.Standard)
        {
            HasGuiEditor = hasGuiEditor;
            EditorOptions = editorOptions;
        }

        public bool HasGuiEditor { get; }

        public string Alias
        {
            get => _alias;
            set
            {
                _alias = value;

                // Spaces, hyphens and underscores are dropped. The first character and each
                // character after a delimiter are upper-cased, and all others are kept as they
                // are. For example, "max-queue size" gives "MaxQueueSize". "a__b" gives "AB"
                // because only the previous character is checked. An empty alias gives an empty
                // string, and a null alias gives null.
                if (_alias != null)
                {
                    var sb = new StringBuilder();
                    for (var i = 0; i < _alias.Length; i++)
                    {
                        var c = _alias[i];
                        if (PascalDelimiters.Contains(c))
                        {
                            continue;
                        }

                        if (i == 0 || PascalDelimiters.Contains(_alias[i - 1]))
                        {
                            sb.Append(char.ToUpperInvariant(c));
                            continue;
                        }

                        sb.Append(c);
                    }

                    AliasPascal = sb.ToString();
                }
                else
                {
                    AliasPascal = null;
                }
            }
        }

        public string AliasPascal { get; private set; }

        public string SubCategory { get; set; }

        public bool IgnoreCustomEditorInConfigurationServiceWorkaround { get; set; }

        public MonGuiEditorOptions EditorOptions { get; }

        private static readonly char[] PascalDelimiters = { ' ', '-', '_' };

        public Dictionary<string, object> CustomItems { get; set; }
    }
}
