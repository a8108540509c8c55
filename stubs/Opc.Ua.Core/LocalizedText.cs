// Plain in-process stand-in for the OPC UA stack: a text with its locale.
using System.Globalization;

namespace Opc.Ua
{
    public class LocalizedText
    {
        public LocalizedText(string text) : this(null, text)
        {
        }

        public LocalizedText(string locale, string text)
        {
            Locale = locale;
            Text = text;
        }

        /// <summary>Takes the locale and the text (formatted with its arguments) of the translation.</summary>
        public LocalizedText(TranslationInfo translationInfo)
        {
            Locale = translationInfo?.Locale;
            Text = translationInfo?.Args == null || translationInfo.Args.Length == 0
                ? translationInfo?.Text
                : string.Format(CultureInfo.InvariantCulture, translationInfo.Text, translationInfo.Args);
        }

        public string Locale { get; }

        public string Text { get; }

        public static implicit operator LocalizedText(string text) => text == null ? null : new LocalizedText(text);

        public override string ToString() => Text;
    }
}
