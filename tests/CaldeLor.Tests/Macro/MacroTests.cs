/*
 * Parses recorded macro bytes into MacroData rows with MacroPackage.ByteToMacroPackage and turns
 * those rows back into device bytes with MacroBase.MacroDataToBytes. It also saves a whole macro
 * file and reads it back, and checks where parsing stops on bad input. The last two tests decode
 * RGB565 LCD frames to BGR24: Jm frames store the low byte first and Tg frames the high byte
 * first.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using BelteTor;
using ToolLibrary;
using Xunit;

namespace CaldeLor.Tests
{
    // The macro pages' data (MacroBase, MacroPackage; MacroStack clones through BinaryFormatter,
    // which reads MacroData's WPF-typed members and so does not run under Mono) and the LCD frames (ImageOperator).
    public class MacroTests
    {
        // A recording as PageMacroJm captures it: A down, 300 ms, A up, left button down and up,
        // 10 ms, random 10-100 ms; the trailing 0x00 ends the stream.
        private static readonly byte[] Recorded =
        {
            0x04, 0x04, 0x0B, 0x01, 0x2C, 0x05, 0x04, 0x01, 0x01, 0x01, 0x00, 0x0A, 0x0A, 0x0D, 0x00, 0x0A, 0x00, 0x64, 0x00,
        };

        // Recorded bytes as rows, read the way a macro file is (MacroPackage after its head).
        private static ObservableCollection<MacroData> ToRows(byte[] bytes)
        {
            MacroPackage package = null;
            // HEAD_SIZE zero bytes go in front so the recorded bytes sit where a file's rows
            // begin; package stays null if the data is refused.
            MacroPackage.ByteToMacroPackage(new byte[MacroPackage.HEAD_SIZE].Concat(bytes).ToArray(), ref package, null);
            return package.macroData;
        }

        [Fact]
        public void RecordedEventsBecomeRowsAndTheSameDeviceBytes()
        {
            var rows = ToRows(Recorded);

            // The 18 bytes before the end mark give 7 rows. 0x0B 0x01 0x2C is a two-byte delay,
            // read as 0x012C = 300; 0x0A 0x0A is a one-byte delay of 10. 0x0D 0x00 0x0A 0x00 0x64
            // is a random delay from 10 to 100. The button rows 0x01 0x01 and 0x01 0x00 carry
            // keycode 0x100.
            Assert.Equal(new[] { 4, 0x0B, 5, 1, 1, 0x0A, 0x0D }, rows.Select(r => r.EventId));
            Assert.Equal(new[] { 0x04, 0, 0x04, 0x100, 0x100, 0, 0 }, rows.Select(r => r.Keycode));
            Assert.Equal(new[] { true, false, false, true, false, false, false }, rows.Select(r => r.Keydown));
            Assert.Equal(300u, rows[1].listDelay[0].Delay);
            Assert.Equal(new[] { 10u, 100u }, new[] { rows[6].listDelay[0].Delay, rows[6].listDelay[0].MaxDelay });
            // presses and releases are joined both ways
            Assert.Equal(new[] { 2, -1, 0, 4, 3, -1, -1 }, rows.Select(r => r.LinkId));

            byte[] device = rows.SelectMany(MacroBase.MacroDataToBytes).ToArray();
            // The rows' bytes joined together equal the recording without its trailing 0x00, so a
            // row never writes the end mark.
            Assert.Equal(Recorded.Take(Recorded.Length - 1), device);
        }

        [Fact]
        public void DelaysTakeTheSizeOfTheirValue()
        {
            MacroData delay = new MacroData(null, 0x0C, "");
            delay.listDelay.Add(new MacroData.DelayParam(70000, 0));
            // 70000 is 0x011170, three bytes, written high byte first after the 0x0C id.
            Assert.Equal(new byte[] { 0x0C, 0x01, 0x11, 0x70 }, MacroBase.MacroDataToBytes(delay));
        }

        [Fact]
        public void ParsingStopsAtTheEndMarkAnUnknownIdOrACutEvent()
        {
            // After one A-down row, parsing stops at the end mark 0xFE, at the unknown id 0x42,
            // and at a 0x0B delay that has only one of its two value bytes, so the later bytes
            // never become rows.
            Assert.Single(ToRows(new byte[] { 0x04, 0x04, 0xFE, 0x05, 0x04 }));
            Assert.Single(ToRows(new byte[] { 0x04, 0x04, 0x42, 0x05, 0x04 }));
            Assert.Single(ToRows(new byte[] { 0x04, 0x04, 0x0B, 0x01 }));
        }

        [Fact]
        public void MacroSavedToItsFileIsReadBack()
        {
            MacroPackage saved = new MacroPackage { macroInfo = new MacroInfo("1", "Combo 1", 0, 7), macroData = ToRows(Recorded) };
            // Setting Show on one row checks that a per-row flag survives the file.
            saved.macroData[5].Show = true;
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string path = Path.Combine(dir, saved.macroInfo.TheId + "." + MacroBase.FILE_EXT);
            // The file is named from TheId and FILE_EXT inside a fresh temp folder and written for
            // FirmwareType.Mouse.
            File.WriteAllBytes(path, MacroPackage.MacroPackageToByte(saved, FirmwareType.Mouse));

            MacroPackage read = null;
            MacroPackage.ByteToMacroPackage(File.ReadAllBytes(path), ref read, null);

            Assert.Equal("Combo 1", read.macroInfo.Name);
            // TheId reads back as 7, the fourth MacroInfo argument, rather than the "1" passed
            // first.
            Assert.Equal(7, read.macroInfo.TheId);
            // ItemCount 7 equals the number of rows saved.
            Assert.Equal(7, read.macroInfo.ItemCount);
            Assert.Equal(saved.macroData.Select(r => r.EventId), read.macroData.Select(r => r.EventId));
            Assert.Equal(saved.macroData.Select(r => r.Keycode), read.macroData.Select(r => r.Keycode));
            Assert.Equal(saved.macroData.Select(r => r.LinkId), read.macroData.Select(r => r.LinkId));
            Assert.Equal(saved.macroData.Select(r => r.Show), read.macroData.Select(r => r.Show));
            Assert.Equal(saved.macroData.Select(r => r.Name), read.macroData.Select(r => r.Name));
        }

        [Fact]
        public void DataShorterThanTheHeadIsNoMacro()
        {
            MacroPackage read = null;
            // One byte short of HEAD_SIZE is refused, and the ref argument stays null.
            MacroPackage.ByteToMacroPackage(new byte[MacroPackage.HEAD_SIZE - 1], ref read, null);
            Assert.Null(read);
        }

        [Fact]
        public void ImageBecomesTheJmLcdFrameAndBack()
        {
            using (Bitmap image = new Bitmap(2, 1))
            {
                // Red 0xF8 keeps its top five bits as 31, giving 0xF800, stored as 0x00 0xF8. Blue
                // 0xF8 gives 0x001F, stored as 0x1F 0x00.
                image.SetPixel(0, 0, Color.FromArgb(0xF8, 0x00, 0x00));
                image.SetPixel(1, 0, Color.FromArgb(0x00, 0x00, 0xF8));
                byte[] frame = ImageOperator.ConvertFrameToRgb565JmLcd(image);
                // RGB565, low byte first
                Assert.Equal(new byte[] { 0x00, 0xF8, 0x1F, 0x00 }, frame);
                // Decoding widens each full five-bit channel to 0xFF: red becomes B 0, G 0, R 0xFF
                // and blue becomes 0xFF, 0, 0.
                Assert.Equal(new byte[] { 0x00, 0x00, 0xFF, 0xFF, 0x00, 0x00 }, ImageOperator.JmRgb565ArrayToBgr24(frame, 2, 1));
            }
        }

        [Fact]
        public void TgLcdFrameIsHighByteFirst()
        {
            // 0x07 0xE0 read high byte first is 0x07E0, all six green bits set, which decodes to B
            // 0, G 0xFF, R 0.
            Assert.Equal(new byte[] { 0x00, 0xFF, 0x00 }, ImageOperator.Rgb565ArrayToBgr24(new byte[] { 0x07, 0xE0 }, 1, 1));
        }
    }
}
