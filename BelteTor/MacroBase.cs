using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LangLibrary;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// A macro as the byte stream the device plays: each event is its id byte and a fixed number
    /// of data bytes (EVENT_SIZES, id included); 0x00, 0xFE or an unknown id ends it. Values of
    /// more than one byte are high byte first. parse_macro_data splits Data into EventList, and
    /// MacroItem2MacroData turns an event into a row of the macro pages.
    /// </summary>
    [Serializable]
    public class MacroBase
    {
        /// <summary> Extension of macro files </summary>
        public const string FILE_EXT = "mac";

        /// <summary> Language keys of the mouse buttons (in bit order: left, right, middle, back, forward) </summary>
        public static readonly LangKey[] MouseButtonLangKey =
        {
            LangKey.MB_LEFT_BUTTON,
            LangKey.MB_RIGHT_BUTTON,
            LangKey.MB_MIDDLE_BUTTON,
            LangKey.MB_BACKWARD_BUTTON,
            LangKey.MB_FORWARD_BUTTON,
        };

        /// <summary> Bytes of each event ID (ID included; 0 is the end) </summary>
        public static readonly Dictionary<int, int> EVENT_SIZES = new Dictionary<int, int>
        {
            { 0x01, 2 }, { 0x02, 2 }, { 0x03, 5 }, { 0x04, 2 }, { 0x05, 2 }, { 0x06, 2 }, { 0x07, 2 }, { 0x08, 3 },
            { 0x09, 3 }, { 0x0A, 2 }, { 0x0B, 3 }, { 0x0C, 4 }, { 0x0D, 5 }, { 0x0E, 6 }, { 0x0F, 2 }, { 0x10, 2 },
        };

        /// <summary> One event (evt_id and its bytes, ID included) </summary>
        [Serializable]
        public class MacroItem
        {
            public int evt_id;
            public byte[] data;

            public MacroItem(byte[] data)
            {
                this.data = data;
                evt_id = data[0];
            }
        }

        public byte Id;
        public byte[] Data;
        public List<MacroItem> EventList = new List<MacroItem>();

        /// <summary> Constructor (size: bytes of Data) </summary>
        public MacroBase(byte id, uint size)
        {
            Id = id;
            Data = new byte[size];
        }

        /// <summary> Splits Data into events (an incomplete last event is dropped) </summary>
        public void parse_macro_data()
        {
            EventList.Clear();
            int size;
            for (int i = 0; i < Data.Length && EVENT_SIZES.TryGetValue(Data[i], out size) && i + size <= Data.Length; i += size)
            {
                byte[] item = new byte[size];
                Buffer.BlockCopy(Data, i, item, 0, size);
                EventList.Add(new MacroItem(item));
            }
        }

        /// <summary>
        /// The row of one event, or null for an event the pages show no row for (mouse move and
        /// the other ids, a mouse report that changes no button). index is the row the result
        /// will take: a press is kept in dictKeycode (row, Keycode) until its release, which
        /// joins it in dictLink (release row, press row).
        /// </summary>
        public static MacroData MacroItem2MacroData(MacroItem item, int nextEvent, ObservableCollection<MacroData> datas, int index, ref int preMouseButtonState, ref Dictionary<int, int> dictLink, ref Dictionary<int, int> dictKeycode, object theme)
        {
            MacroData md = null;
            byte[] d = item.data;
            switch (item.evt_id)
            {
                case 0x01:
                    int changed = (d[1] ^ preMouseButtonState) & 0x1F;
                    if (changed == 0)
                        return null;
                    int bt = 0;
                    while ((changed & (1 << bt)) == 0)
                        bt++;
                    md = new MacroData(theme, 1, String.Format("{0} {1}", Language.GetText(LangKey.Button), Language.GetText(MouseButtonLangKey[bt])));
                    md.Keydown = (d[1] & (1 << bt)) != 0;
                    md.Keycode = bt + 0x100;
                    md.KeyState = d[1];
                    preMouseButtonState = d[1];
                    break;
                case 0x02:
                    md = new MacroData(theme, 2, Language.GetText(d[1] < 0x80 ? LangKey.MB_SCROLLUP : LangKey.MB_SCROLLDOWN));
                    md.Keydown = d[1] < 0x80;
                    md.Keycode = 5 + 0x100;
                    break;
                case 0x04:
                case 0x05:
                    md = new MacroData(theme, item.evt_id, KeysOperator.GetKeyString(d[1]));
                    md.Keydown = item.evt_id == 0x04;
                    md.Keycode = d[1];
                    break;
                case 0x0A:
                case 0x0B:
                case 0x0C:
                    uint delay = 0;
                    for (int i = 1; i < d.Length; i++)
                        delay = delay << 8 | d[i];
                    md = new MacroData(theme, item.evt_id, String.Format("{0} {1} {2}", delay, Language.GetText(LangKey.Delay), Language.GetText(LangKey.InputDelayTime)));
                    md.DelayValue = delay;
                    md.listDelay.Add(new MacroData.DelayParam(delay, 0));
                    break;
                case 0x0D:
                    uint min = (uint)(d[1] << 8 | d[2]);
                    uint max = (uint)(d[3] << 8 | d[4]);
                    md = new MacroData(theme, 0x0D, String.Format("{0} - {1} {2} {3}", min, max, Language.GetText(LangKey.Delay), Language.GetText(LangKey.RandomDelay)));
                    md.listDelay.Add(new MacroData.DelayParam(min, max));
                    break;
                default:
                    return null;
            }
            md.ID = index;
            if (md.EventId == 1 || md.EventId == 4 || md.EventId == 5)
            {
                md.Show = true;
                if (md.Keydown)
                {
                    dictKeycode.Add(index, md.Keycode);
                }
                else
                {
                    foreach (var press in dictKeycode)
                    {
                        if (press.Value == md.Keycode)
                        {
                            dictLink.Add(index, press.Key);
                            dictKeycode.Remove(press.Key);
                            break;
                        }
                    }
                }
            }
            return md;
        }

        /// <summary> The bytes the device plays for one row (none for a row without an event). </summary>
        public static byte[] MacroDataToBytes(MacroData md)
        {
            uint delay = md.listDelay.Count > 0 ? md.listDelay[0].Delay : (uint)md.DelayValue;
            switch (md.EventId)
            {
                case 0x01:
                    return new byte[] { 0x01, (byte)md.KeyState };
                case 0x02:
                    return new byte[] { 0x02, (byte)(md.Keydown ? 0x01 : 0xFF) };
                case 0x04:
                case 0x05:
                    return new byte[] { (byte)md.EventId, (byte)md.Keycode };
                case 0x0A:
                    return new byte[] { 0x0A, (byte)delay };
                case 0x0B:
                    return new byte[] { 0x0B, (byte)(delay >> 8), (byte)delay };
                case 0x0C:
                    return new byte[] { 0x0C, (byte)(delay >> 16), (byte)(delay >> 8), (byte)delay };
                case 0x0D:
                    uint max = md.listDelay.Count > 0 ? md.listDelay[0].MaxDelay : 0;
                    return new byte[] { 0x0D, (byte)(delay >> 8), (byte)delay, (byte)(max >> 8), (byte)max };
                default:
                    return new byte[0];
            }
        }

        /// <summary> Copy of the displayed rows (Jm) </summary>
        public static ObservableCollection<MacroData> CopyJmMacro(ObservableCollection<MacroData> datas)
        {
            return ObjectOperator.Clone(datas ?? new ObservableCollection<MacroData>());
        }

        /// <summary> Copy of the displayed rows (Ld) </summary>
        public static ObservableCollection<MacroData> CopyLdMacro(ObservableCollection<MacroData> datas)
        {
            return CopyJmMacro(datas);
        }
    }
}
