using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TortaBex
{
    /// <summary>
    /// Reads a device's update file (Files\DEVICE.dat). Its layout, little endian, strings with a
    /// 7-bit length prefix as BinaryWriter writes them: DeviceName, Pid (hex), Version ("X.Y.Z"),
    /// ImgWidth and ImgHeight (int32), then the product image and the firmware image, each an int32
    /// length and its bytes.
    /// </summary>
    public class AnalysisDatFile
    {
        public class DatFileParam
        {
            public string DeviceName;
            public string Pid;
            public string Version;
            public int ImgWidth;
            public int ImgHeight;
            public byte[] ImgData;
            public byte[] FwData;

            /// <summary>The product image, decoded when the window asks for it.</summary>
            public ImageSource DeviceImgSource
            {
                get { return BitmapFrame.Create(new MemoryStream(ImgData), BitmapCreateOptions.None, BitmapCacheOption.OnLoad); }
            }
        }

        public DatFileParam FileParam = new DatFileParam();

        public AnalysisDatFile(string datFilePath)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(datFilePath)))
            {
                FileParam.DeviceName = reader.ReadString();
                FileParam.Pid = reader.ReadString();
                FileParam.Version = reader.ReadString();
                FileParam.ImgWidth = reader.ReadInt32();
                FileParam.ImgHeight = reader.ReadInt32();
                FileParam.ImgData = reader.ReadBytes(reader.ReadInt32());
                FileParam.FwData = reader.ReadBytes(reader.ReadInt32());
            }
        }
    }
}
