// Plain in-process stand-in for the OPC UA stack: the key, locale and text a localized text was made from.
namespace Opc.Ua
{
    public class TranslationInfo
    {
        public TranslationInfo(string key, string locale, string text, params object[] args)
        {
            Key = key;
            Locale = locale;
            Text = text;
            Args = args;
        }

        public string Key { get; }

        public string Locale { get; }

        public string Text { get; }

        public object[] Args { get; }
    }
}
