using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Text;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// A macro of DeviceBase.ObscMacroPkg: its list entry and its rows. Its file (MacroPackageToByte)
    /// is a 256-byte head (TheId, firmware type, row count high byte first, then the name in
    /// UTF-16LE), the rows' events as the device plays them (MacroBase) ended by 0x00, and a
    /// Show byte per row.
    /// </summary>
    [Serializable]
    public class MacroPackage : ICloneable
    {
        /// <summary> Bytes of macro information at the start of the file </summary>
        public const int HEAD_SIZE = 256;

        public MacroInfo macroInfo;
        public ObservableCollection<MacroData> macroData = new ObservableCollection<MacroData>();

        public object Clone()
        {
            return ObjectOperator.Clone(this);
        }

        /// <summary> Contents of the macro file </summary>
        public static byte[] MacroPackageToByte(MacroPackage macroPackage, FirmwareType fwType)
        {
            List<byte> data = new List<byte>(new byte[HEAD_SIZE]);
            data[0] = macroPackage.macroInfo.TheId;
            data[1] = (byte)fwType;
            data[2] = (byte)(macroPackage.macroData.Count >> 8);
            data[3] = (byte)macroPackage.macroData.Count;
            byte[] name = Encoding.Unicode.GetBytes(macroPackage.macroInfo.Name ?? string.Empty);
            for (int i = 0; i < name.Length && 4 + i < HEAD_SIZE; i++)
            {
                data[4 + i] = name[i];
            }
            foreach (MacroData md in macroPackage.macroData)
            {
                data.AddRange(MacroBase.MacroDataToBytes(md));
            }
            data.Add(0x00);
            foreach (MacroData md in macroPackage.macroData)
            {
                data.Add((byte)(md.Show ? 1 : 0));
            }
            return data.ToArray();
        }

        /// <summary>
        /// Reads a macro file into macroPackage; macroPackage stays as it was when the data is not
        /// one (shorter than the head).
        /// </summary>
        public static void ByteToMacroPackage(byte[] data, ref MacroPackage macroPackage, object theme)
        {
            if (data == null || data.Length < HEAD_SIZE)
            {
                return;
            }
            int nameSize = 0;
            while (4 + nameSize + 1 < HEAD_SIZE && (data[4 + nameSize] != 0 || data[4 + nameSize + 1] != 0))
            {
                nameSize += 2;
            }
            MacroPackage package = new MacroPackage();
            package.macroInfo = new MacroInfo("1", Encoding.Unicode.GetString(data, 4, nameSize), 0, data[0]);

            MacroBase macroBase = new MacroBase(data[0], (uint)(data.Length - HEAD_SIZE));
            Buffer.BlockCopy(data, HEAD_SIZE, macroBase.Data, 0, macroBase.Data.Length);
            macroBase.parse_macro_data();
            int mouseButtonState = 0;
            Dictionary<int, int> dictLink = new Dictionary<int, int>();
            Dictionary<int, int> dictKeycode = new Dictionary<int, int>();
            int eventSize = 0;
            for (int i = 0; i < macroBase.EventList.Count; i++)
            {
                eventSize += macroBase.EventList[i].data.Length;
                int nextEvent = i + 1 < macroBase.EventList.Count ? macroBase.EventList[i + 1].evt_id : 0;
                MacroData md = MacroBase.MacroItem2MacroData(macroBase.EventList[i], nextEvent, package.macroData, package.macroData.Count, ref mouseButtonState, ref dictLink, ref dictKeycode, theme);
                if (md != null)
                {
                    package.macroData.Add(md);
                }
            }
            foreach (var link in dictLink)
            {
                package.macroData[link.Key].LinkId = link.Value;
                package.macroData[link.Value].LinkId = link.Key;
            }
            for (int i = 0, pos = HEAD_SIZE + eventSize + 1; i < package.macroData.Count && pos + i < data.Length; i++)
            {
                package.macroData[i].Show = data[pos + i] != 0;
            }
            package.macroInfo.ItemCount = package.macroData.Count;
            macroPackage = package;
        }
    }
}
