using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace LangLibrary
{
    /// <summary>
    /// Interface languages. Chinese is 0: callers test LangId == 0 for the Chinese layout.
    /// </summary>
    public enum LanguageIndex
    {
        Unkown = -1,
        Chinese,
        English,
        German,
        French,
        Italian,
        Spanish,
        Portuguese,
        Japanese,
        Russian,
        Korean,
        Vietnamese,
        India,
        MAX,
    }

    /// <summary>
    /// Texts of the current language. Each language is an embedded file Languages/{LanguageIndex}.txt
    /// of Key=Text lines; a key that the current language lacks gives the English text.
    /// </summary>
    public static class Language
    {
        private static readonly Dictionary<string, string> _english = Load(LanguageIndex.English);
        private static Dictionary<string, string> _texts = _english;

        public static LanguageIndex LangId { get; private set; } = LanguageIndex.English;

        /// <summary>
        /// The languages that have a text file, in LanguageIndex order.
        /// </summary>
        public static LanguageIndex[] AllLanguages { get; } = Enum.GetValues(typeof(LanguageIndex)).Cast<LanguageIndex>()
            .Where(l => typeof(Language).Assembly.GetManifestResourceInfo(ResourceName(l)) != null).ToArray();

        private static readonly string[] _languageNames = { "简体中文", "English", "Deutsch", "Français", "Italiano", "Español", "Português", "日本語", "Русский", "한국어", "Tiếng Việt", "हिन्दी" };

        public static string LanguageName(LanguageIndex langId)
        {
            return (langId >= 0 && (int)langId < _languageNames.Length) ? _languageNames[(int)langId] : langId.ToString();
        }

        /// <summary>
        /// Switches to a language that has a text file; returns false and keeps the current one otherwise.
        /// </summary>
        public static bool SetLanguage(LanguageIndex langId)
        {
            if (!AllLanguages.Contains(langId))
                return false;
            _texts = Load(langId);
            LangId = langId;
            return true;
        }

        public static string GetText(LangKey key)
        {
            string name = key.ToString();
            if (_texts.TryGetValue(name, out string text) || _english.TryGetValue(name, out text))
                return text;
            return name;
        }

        /// <summary>
        /// Texts of several keys read as one phrase: run together in Chinese, a space between words in the other languages.
        /// </summary>
        public static string GetText(params LangKey[] keys)
        {
            return string.Join(LangId == LanguageIndex.Chinese ? "" : " ", keys.Select(k => GetText(k)));
        }

        public static string GetText(int key)
        {
            return GetText((LangKey)key);
        }

        /// <summary>
        /// The key's text between the words before and after it (empty ones left out), joined
        /// as GetText(params LangKey[]) joins texts: GetText(LangKey.export, "", "Gif") is
        /// "Export Gif".
        /// </summary>
        public static string GetText(LangKey key, string before, string after)
        {
            return string.Join(LangId == LanguageIndex.Chinese ? "" : " ",
                new[] { before, GetText(key), after }.Where(s => !string.IsNullOrEmpty(s)));
        }

        /// <summary>
        /// The resource key under which the text of this key is held, for SetResourceReference/DynamicResource.
        /// </summary>
        public static string GetKeyString(LangKey key)
        {
            return GetKeyString(key.ToString());
        }

        public static string GetKeyString(string key)
        {
            return "LangKey." + key;
        }

        private static string ResourceName(LanguageIndex langId)
        {
            return $"LangLibrary.Languages.{langId}.txt";
        }

        private static Dictionary<string, string> Load(LanguageIndex langId)
        {
            var texts = new Dictionary<string, string>();
            using (Stream stream = typeof(Language).Assembly.GetManifestResourceStream(ResourceName(langId)))
            {
                if (stream == null)
                    return texts;
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int idx = line.IndexOf('=');
                        if (line.StartsWith("#") || idx <= 0)
                            continue;
                        texts[line.Substring(0, idx)] = line.Substring(idx + 1);
                    }
                }
            }
            return texts;
        }
    }
}
