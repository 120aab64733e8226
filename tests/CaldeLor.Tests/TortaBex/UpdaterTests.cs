/*
 * Exercises the updater's static rules from UpdateRules, together with AnalysisDatFile and
 * IniOperate. The dat file is read from the test output directory, and the language resource is
 * first written to a temporary file so the INI reader can open it.
 */
using System.IO;
using System.Text;
using TortaBex;
using Xunit;
using static TortaBex.UpdateRules;

namespace CaldeLor.Tests
{
    // The updater's WPF-free rules: its dat file, the version compare, the progress packets and its texts.
    public class UpdaterTests
    {
        [Fact]
        public void DatFile_IsParsed()
        {
            // EM915_KBS.dat has to be present next to the test binaries, or AnalysisDatFile has
            // nothing to read.
            string path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "EM915_KBS.dat");

            var dat = new AnalysisDatFile(path).FileParam;
            Assert.Equal("EM915 KBS", dat.DeviceName);
            Assert.Equal("1192", dat.Pid);
            Assert.Equal("1.0.1", dat.Version);
            // Only the width-to-height ratio, 2.0, is checked, and multiplying by 1.0 keeps the
            // division in floating point.
            Assert.Equal(2.0, dat.ImgWidth / (dat.ImgHeight * 1.0));
            // The image data has to begin with the PNG signature bytes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { dat.ImgData[0], dat.ImgData[1], dat.ImgData[2], dat.ImgData[3] });
            Assert.Equal(64, dat.FwData.Length);
            // Bytes 2 and 3 are read little-endian, with [2] as the low byte, and give 0x1192, the
            // same digits as the Pid string.
            Assert.Equal(0x1192, dat.FwData[2] | dat.FwData[3] << 8);
        }

        [Theory]
        [InlineData(0x010000, "1.0.1", true)]   // file newer
        [InlineData(0x010001, "1.0.1", false)]  // same
        [InlineData(0x020000, "1.9.9", false)]  // device newer
        [InlineData(0x000000, "1.2", false)]    // not X.Y.Z: the file counts as 0.0.0
        public void Update_IsOfferedOnlyWhenTheFileIsStrictlyNewer(int device, string file, bool offered)
        {
            // Device versions are packed one byte per part: 0x010001 is 1.0.1, which equals file
            // "1.0.1" and gets no offer, while 0x010000 is 1.0.0, which is older and gets one.
            Assert.Equal(offered, CompareVerion(GetVersionHex(device), GetVersionInt(file)));
        }

        [Fact]
        public void Version_ShowsItsLastPartInHex()
        {
            // The last part prints in hex: 0x10 shows as 10, and "1.2.16" parses its last part as
            // decimal 16, which is 0x10, so both render as 1.2.10.
            Assert.Equal("1.2.10", VersionToString(GetVersionHex(0x010210)));
            Assert.Equal("1.2.10", VersionToString(GetVersionInt("1.2.16")));
        }

        [Theory]
        [InlineData(new byte[] { 0x07, 0x01, 0x32 }, UPDATE_STATE.STATE_UPDATING)]
        [InlineData(new byte[] { 0x07, 0x02, 0x01 }, UPDATE_STATE.STATE_UPDATED)]
        [InlineData(new byte[] { 0x07, 0x02, 0x03 }, UPDATE_STATE.STATE_FILED)]
        [InlineData(new byte[] { 0x07, 0x03, 0x01 }, null)]
        [InlineData(new byte[] { 0x06, 0x01, 0x32 }, null)]
        public void ProgressPacket_IsDecoded(byte[] packet, UPDATE_STATE? state)
        {
            // Only packets led by 0x07 decode. A second byte of 1 means updating, and a second
            // byte of 2 is split by the third byte into STATE_UPDATED for 1 and STATE_FILED for 3.
            // Any other second or first byte gives null.
            Assert.Equal(state, UpgradeStateOf(packet));
        }

        [Fact]
        public void LanguageIni_GivesEachLanguagesText()
        {
            string ini = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllBytes(ini, Encoding.Default.GetBytes(TortaBex.Properties.Resources.LANGUAGE));
            var reader = new IniOperate(ini);

            Assert.Equal("固件升级", reader.IniReadValue("SimpleChinese", "TitleText"));
            Assert.Equal("Firmware Update", reader.IniReadValue("English", "TitleText"));
            // A key that is not in the section reads as an empty string, not null.
            Assert.Equal("", reader.IniReadValue("English", "NoSuchKey"));
        }
    }
}
