using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LangLibrary;
using UiLibrary;
using Xunit;

namespace CaldeLor.Tests
{
    /// <summary>
    /// The settings window's General page: its labels' LangEx keys are LangKey members, and the exit-mode
    /// radios change the mode through the Command and the state they bind.
    /// </summary>
    public class SettingsGeneralTests
    {
        [Fact]
        public void EveryLabelKeyOfThePageHasAText()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "CaldeLor.sln")))
                dir = Path.GetDirectoryName(dir);
            string xaml = File.ReadAllText(Path.Combine(dir, "CaldeLor", "src", "PageSettingsGeneral.xaml"));
            var keys = Regex.Matches(xaml, @"LangEx Key=(\w+)").Cast<Match>().Select(m => m.Groups[1].Value).ToList();

            Assert.Equal(11, keys.Count);
            // Global.UpdateSymbols puts the text of every LangKey member where LangEx looks ("LangKey." + key).
            Assert.All(keys, k => Assert.True(Enum.IsDefined(typeof(LangKey), k) && Language.GetText((LangKey)Enum.Parse(typeof(LangKey), k)) != "", k));
        }

        [Fact]
        public void ExitRadioCommand_SetsTheModeAndTheRadiosState()
        {
            var exitMode = new ExitMode();
            ExitModeIndex changed = ExitModeIndex.Minimised;
            exitMode.ExitModeChanged += mode => changed = mode;

            exitMode.Command.Execute(Boxes.exitBox.Value);

            Assert.Equal(new object[] { ExitModeIndex.Exit, ExitModeIndex.Exit, "", "Exit" }, new object[] { exitMode.Mode, changed, exitMode.IsMin, exitMode.IsExit });
        }
    }
}
