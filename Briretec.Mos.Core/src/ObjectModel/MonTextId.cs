/*
 * Wraps a non-null string as an identifier whose equality, hashing and ordering all compare the
 * text ordinally, so differences of case or culture are never treated as equal.
 */
using Briretec.Mos.Core.Properties;
using System;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Used for the intrisic MosServer keys of:
    ///  MonEvent
    ///  MonHub
    ///  MonTag
    ///  MonUser
    /// </summary>
    public sealed class MonTextId: MonIdBase
    {
        public string Text { get; private set; }

        /// <summary>
        /// Null is rejected but an empty string is accepted; rules on the content are applied by
        /// MonTextIdValidator, not here.
        /// </summary>
        public MonTextId([NotNull] string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            Text = text;
        }

        protected override bool EqualsCore(MonIdBase other)
        {
            var textMid = other as MonTextId;
            // A null other, or an id of another MonIdBase type, is never equal, even when its text
            // matches.
            if (textMid == null)
            {
                return false;
            }

            return string.Equals(Text, textMid.Text, StringComparison.Ordinal);
        }

        protected override int GetHashCodeCore()
        {
            return Text.GetHashCode();
        }

        public override bool CanBeChanged
        {
            get { return true; }
        }

        public override string ToString()
        {
            return Text;
        }

        protected override int CompareToCore(MonIdBase other)
        {
            MonTextId textMid = (MonTextId)other; //otherwise the type contract wasn't fulfilled, which is an error.
            // Ordinal order puts uppercase before lowercase: "Banana" sorts before "apple" because
            // 'B' (66) is below 'a' (97).
            return string.Compare(Text, textMid.Text, StringComparison.Ordinal);
        }
    }
}
