/*
 * Exercises LangLibrary.Language, whose current language is static state shared by every test.
 * SetLanguage switches that language and reports whether it was accepted, LangId reads it back,
 * and GetText looks up one or more LangKey values in it. The fallback test finishes by selecting
 * English again, so the language does not stay Chinese.
 */
using System;
using System.IO;
using System.Linq;
using LangLibrary;
using Xunit;

namespace CaldeLor.Tests
{
    // LangLibrary.Language: the strings of the current language, as the pages read them.
    public class LanguageTests
    {
        [Fact]
        public void EachLanguage_GivesItsOwnTextForAKey()
        {
            // AllLanguages must hold exactly Chinese and then English; the loop relies on it to
            // visit both.
            Assert.Equal(new[] { LanguageIndex.Chinese, LanguageIndex.English }, Language.AllLanguages);
            foreach (var lang in Language.AllLanguages)
            {
                Assert.True(Language.SetLanguage(lang));
                Assert.Equal(lang, Language.LangId);
                Assert.Equal(lang == LanguageIndex.Chinese ? "确认" : "OK", Language.GetText(LangKey.OK));
                // several keys read as one phrase: run together in Chinese, spaced otherwise
                Assert.Equal(lang == LanguageIndex.Chinese ? "确认取消" : "OK Cancel", Language.GetText(LangKey.OK, LangKey.Cancel));
            }
        }

        [Fact]
        public void MissingText_FallsBackToEnglish_UnknownLanguageIsRefused()
        {
            Assert.True(Language.SetLanguage(LanguageIndex.Chinese));
            // With Chinese selected, ReleaseStroke still returns the English line, so a key
            // without Chinese text falls back.
            Assert.Equal("Release stroke", Language.GetText(LangKey.ReleaseStroke));
            // German exists in LanguageIndex but is refused: the call returns false and LangId
            // stays Chinese.
            Assert.False(Language.SetLanguage(LanguageIndex.German));
            Assert.Equal(LanguageIndex.Chinese, Language.LangId);
            Assert.True(Language.SetLanguage(LanguageIndex.English));
        }

        [Fact]
        public void EveryKey_HasAnEnglishLine()
        {
            string text;
            // Reads the English text embedded in the LangLibrary assembly.
            using (var reader = new StreamReader(typeof(Language).Assembly.GetManifestResourceStream("LangLibrary.Languages.English.txt")))
                text = reader.ReadToEnd();
            // A line counts as an entry when it contains '=' and does not start with '#'; its key
            // is the text before the first '='.
            var keys = text.Split('\n').Where(l => l.Contains("=") && !l.StartsWith("#")).Select(l => l.Substring(0, l.IndexOf('=')));
            // Comparing the two sorted sequences requires every LangKey name except Null to appear
            // exactly once, with no extra or duplicated keys in the file.
            Assert.Equal(Enum.GetNames(typeof(LangKey)).Where(n => n != "Null").OrderBy(n => n), keys.OrderBy(n => n));
        }
    }
}
