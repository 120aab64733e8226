using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using ToolLibrary;
using Xunit;

namespace CaldeLor.Tests
{
    // The helpers the pages, the HID transport and the hot-plug handler rest on.
    public class ToolLibraryTests
    {
        [Serializable]
        public class Param : NotificationBase
        {
            private int _value;
            public List<int> Items = new List<int> { 1, 2 };
            public int Value { get => _value; set => SetValue(ref _value, value); }
            public int Silent { get => _value; set => SetValue(ref _value, value, false); }
        }

        private static string TempPath(string name) => Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, name);

        [Fact]
        public void TimeCost_IsInMilliseconds()
        {
            TimerEx.GetCurrentTime(out long start);
            TimerEx.Sleep(60);
            TimerEx.GetTimeCost(start, out int ms);
            Assert.InRange(ms, 50, 1000);
        }

        [Fact]
        public void Delay_KeepsTheThreadsDispatcherRunning()
        {
            bool ran = false;
            var t = new Thread(() =>
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => ran = true));
                TimerEx.Delay(50);
            });
            t.Start();
            t.Join();
            Assert.True(ran);
        }

        [Fact]
        public void Clone_IsDeep_AndLeavesListenersBehind()
        {
            var original = new Param { Value = 3 };
            int calls = 0;
            original.PropertyChanged += (s, e) => calls++;   // a bound UI listener is not serialisable
            var copy = original.Clone();
            copy.Items.Add(9);
            copy.Value = 4;
            Assert.Equal(new List<int> { 1, 2 }, original.Items);
            Assert.Equal(3, original.Value);
        }

        [Fact]
        public void SetValue_NotifiesOnlyOnChange_AndNotWhenSilent()
        {
            var p = new Param();
            var names = new List<string>();
            p.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            p.Value = 5;
            p.Value = 5;
            p.Silent = 6;
            Assert.Equal(new[] { "Value" }, names);
            Assert.Equal(6, p.Value);
        }

        [Fact]
        public void StructureBytes_BoolIsFourBytes_AndBytesReadBack()
        {
            Assert.Equal(new byte[] { 1, 0, 0, 0 }, ObjectOperator.StructureToByte(true));
            Assert.Equal(0x04030201, ObjectOperator.ByteToStructure<int>(new byte[] { 1, 2, 3, 4 }));
        }

        [Fact]
        public void Ini_WriteThenRead_UpdatesInPlace_MissingGivesDefault()
        {
            string path = TempPath("config.ini");
            var ini = new IniOperator(path);
            ini.SetValue("ColorBlock", "Color1", "1,2,3");
            ini.SetValue("Pen", "PenSize", "5");
            ini.SetValue("ColorBlock", "Color2", "4,5,6");
            ini.SetValue("Pen", "PenSize", "8");

            var again = new IniOperator(path);
            Assert.Equal("1,2,3", again.GetValue("ColorBlock", "Color1", "x"));
            Assert.Equal("4,5,6", again.GetValue("ColorBlock", "Color2", "x"));
            Assert.Equal("8", again.GetValue("Pen", "PenSize", "x"));
            Assert.Equal("255,255,255", again.GetValue("Pen", "Color1", "255,255,255"));
            Assert.Equal(5, File.ReadAllLines(path).Length);
        }

        [Fact]
        public void FindFiles_GivesTheFolderFramesInNameOrder()
        {
            string dir = Path.GetDirectoryName(TempPath("x"));
            foreach (var name in new[] { "002.bmp", "001.bmp", "notes.txt" })
                File.WriteAllText(Path.Combine(dir, name), "");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "000.bmp"), "");

            FileOperator.FindFiles(out List<string> files, dir, "bmp", true, true, false);
            Assert.Equal(new[] { Path.Combine(dir, "001.bmp"), Path.Combine(dir, "002.bmp") }, files);
        }

        [Fact]
        public void Xml_SavedProfileLoadsBack()
        {
            string path = TempPath("profile.xml");
            XmlHelper.SaveObjectAsXml(new List<string> { "a", "b" }, path);
            Assert.Equal(new[] { "a", "b" }, XmlHelper.DecodeXml<List<string>>(path));
        }

        [Theory]
        [InlineData(@"\\?\USB#VID_260D&PID_1154#6&1a2b&0&1#{a5dcbf10-6530-11d2-901f-00c04fb951ed}", 0x260Du, 0x1154u)]
        [InlineData(@"\\?\hid#vid_260d&pid_00ab&mi_01#7&2f", 0x260Du, 0x00ABu)]
        [InlineData(@"\\?\ROOT#SYSTEM#0000", 0u, 0u)]
        public void DevicePath_GivesVidAndPid(string path, uint vid, uint pid)
        {
            Assert.Equal(vid, Win32API.UsbHidCtrl.GetUsbVid(path));
            Assert.Equal(pid, Win32API.UsbHidCtrl.GetUsbPid(path));
        }
    }
}
