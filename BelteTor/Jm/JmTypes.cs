using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// A button of a Jm or Qf mouse, as the products list it in ButtonKeyIdArray: either
    /// (index, key id) or a key id alone. The named constants are the ids the products' key maps,
    /// labels and CorrectKeyId use; an int converts to the entry with that key id.
    /// </summary>
    public class ButtonKeyIndex
    {
        public const int Left = 1;
        public const int Right = 2;
        public const int MouseWheel = 3;
        public const int ScrollClick = 3;
        public const int Back = 4;
        public const int Pre = 4;
        public const int Next = 5;
        public const int Forward = 5;
        public const int RightBtn = 2;
        public const int DpiCtrl = 10;
        public const int MouseWheelUp = 10;
        public const int MinDpi = 11;
        public const int MouseWheelDn = 11;
        public const int Unknow = 8;
        public const int DpiAdjustment = 8;
        public const int EnterDpi = 15;
        public const int Rear = 15;

        /// <summary> Row numbers of the default key maps (GetDefaultKeyButtonParam's Id) </summary>
        public const int Button_1 = 0;
        public const int Button_2 = 1;
        public const int Button_3 = 2;
        public const int Button_4 = 3;
        public const int Button_5 = 4;
        public const int Left_Wheel = 5;
        public const int Right_Wheel = 6;
        public const int HyperShift = 7;
        public const int Wheel_Rollup = 8;

        public ButtonKeyIndex(int keyId) : this(-1, keyId)
        {
        }

        public ButtonKeyIndex(int index, int keyId)
        {
            Index = index;
            KeyId = keyId;
        }

        public int Index { get; set; }

        public int KeyId { get; set; }

        public static implicit operator ButtonKeyIndex(int keyId)
        {
            return new ButtonKeyIndex(keyId);
        }
    }

    /// <summary>
    /// Key ids of the AE6 mice's key maps (BUTTON12 is the key the device reports as 8, Switch1 as 15).
    /// </summary>
    public enum ProfileKeyIndex
    {
        BUTTON1 = 1,
        BUTTON2 = 2,
        BUTTON3 = 3,
        BUTTON4 = 4,
        BUTTON5 = 5,
        BUTTON6 = 6,
        BUTTON9 = 9,
        BUTTON12 = 8,
        AE6FNButton = 10,
        AE6Switch1 = 11,
        Switch1 = 15,
    }

    /// <summary>
    /// Function ids of the Jm mice's key maps, under the names each product's profile uses: the
    /// mouse button (data0: the button), the normal layer's DPI key (data0: 1 up, 0xFF down), the
    /// Fn layer's DPI key (data2: the step), and the product's two own keys (the device's keys 8
    /// and 15), with the values TM270F_1212 and TM00A write out.
    /// </summary>
    public enum KeyFuncId
    {
        LEFT = 0x01,
        TIME = 0x04,
        DPI_LOOP = 0x05,
    }

    public enum KeyTypeIndex
    {
        Key = 0x01,
        DpiSwitch = 0x04,
        DpiLock = 0x05,
        Reset = 0x13,
        Reserve = 0x16,
    }

    public enum FunctionId
    {
        ID_LEFT_KEY = 0x01,
        ID_SYSTEM_FUNCTION = 0x04,
        ID_FN_SYSTEM_FUNCTION = 0x05,
        ID_GRAPHICAL_MACRO = 0x13,
        ID_POLLING_RATE = 0x16,
    }

    public enum KeyFunctionIndex
    {
        Single = 0x01,
        LinkageKey = 0x04,
        LinkageMacro = 0x05,
        OptimalActivation = 0x13,
        HollowOutAngleGear = 0x16,

        // The names the Qf function page uses. Mouse*: the ids of the pressed-key check, as
        // PageFunctionWelveren tests them in the same order; BanClick, Fn and Led: ids QfMouse
        // sends (no function, 0x0B, 0x08 record; Led chosen).
        MouseSingleClick = 0x01,
        MouseHold = 0x03,
        MouseAutoClick = 0x05,
        MouseDoubleClick = 0x20,
        MouseAdvanceDoubleClick = 0x26,
        MouseKeyboardRepeat = 0x06,
        MouseUp = 0x0B,
        MouseDown = 0x2D,
        MouseLeft = 0x0C,
        MouseRight = 0x0D,
        MouseScrollDown = 0x0E,
        MouseScrollUp = 0x0F,
        BanClick = 0x00,
        Fn = 0x04,
        Led = 0x1E,
    }

    /// <summary> Data[0] of an Fn button on the Qf mice (QfMouse sends 0xFF as the second Fn kind); chosen. </summary>
    public enum MouseButtonValue
    {
        ConfigKey = 0x01,
    }

    /// <summary> Data[0] of an Fn key on the Qf keyboards; chosen. </summary>
    public enum KeyButtonValue
    {
        Fn = 0xFF,
    }

    /// <summary> Function ids of the Jm function pages: the ids JmMouse sends (WelverenButtonToJm). </summary>
    public enum KeyButtonFunctionId
    {
        Multimedia = 0x08,
    }

    public enum KeyButtonFunctionIdV2
    {
        MultiMedia = 0x08,
    }

    public static class InputFunction
    {
        public enum FunType
        {
            FUN_TYPE_FN = 0x04,
            FUNC_TYPE_KEYBOARD = 0x06,
            FUN_TYPE_CHANGELED = 0x1E,
        }
    }

    /// <summary>
    /// Function ids of the Jm keyboard page: those of the pressed-key check in the order
    /// PageFunctionWelveren tests them; the others are the ids JmMouse sends (Fn 0x04, LED 0x1E,
    /// none 0x00); Data[0] of an Fn key: 0xFF as JmMouse reads it, 0x01 otherwise.
    /// </summary>
    public enum ItemType
    {
        NO_MEANING = 0x00,
        KB_BOARD = 0x01,
        MOUSE_WHELL = 0x03,
        MOUSE_CLICK = 0x05,
        KEY_MACRO = 0x20,
        HORIZONTAL_WHEEL = 0x26,
        MACRO_LIST = 0x06,
        CYCLE_MACRO = 0x0B,
        WINDOWS_SYSTEM_FUNCTION = 0x2D,
        PROGRAM_FULGENT = 0x0C,
        MULTI_MEDIA_BUTTON = 0x0D,
        TEXT_FUNCTION = 0x0E,
        DIGITIZER_FUNCTION = 0x0F,
        HIDDENFN_FUNC = 0x04,
        SWITCH_LEDEFFECT_ONOFF = 0x1E,
        MOUSE_NORMAL = 0x01,
        KB_NORMAL = 0xFF,
    }

    /// <summary> Entries of the Jm keyboard's distribution (SOCD) list. </summary>
    public enum DistributionId
    {
        DEFAULT = 0,
    }

    /// <summary>
    /// TM00A's function ids, as its JmButtonToWelveren reads them from the mouse.
    /// </summary>
    public enum ProfileActionType
    {
        Disable = 0x00,
        Mouse = 0x01,
        MouseWheel = 0x04,
        Hid = 0x06,
        Dpi = 0x13,
        ScrollWheel = 0x22,
    }

    /// <summary>
    /// Report-rate codes of the Jm mice (DpiParam.Rate and the keys of DictFullSpeed).
    /// </summary>
    public enum USB_SPEED
    {
        SPEED_1000 = 1,
        SPEED_500 = 2,
        SPEED_250 = 4,
        SPEED_125 = 8,
        SPEED_2000 = 16,
        SPEED_4000 = 32,
        SPEED_8000 = 64,
    }

    /// <summary>
    /// Default values the profiles name: key response time 8 ms (ResponseTimeIndex), USB speed 0 and rate code 2
    /// (500 Hz, as USB_SPEED), lift-off 1 (the second of LiftedModels, 1 mm), LED speed 4, no kept
    /// colour.
    /// </summary>
    public enum ButtonResponseTime
    {
        MS8 = 8,
    }

    public enum ResponseTimeIndex
    {
        ONE8MS = 8,
    }

    public enum UsbSpeedIndex
    {
        USB_125 = 0,
    }

    public enum ReportrateIndex
    {
        R_500Hz = 2,
    }

    public enum LiftedDistanceIndex
    {
        ONE_MM = 1,
    }

    public enum LiftedValue
    {
        LowLifted = 1,
    }

    public enum LedSpeedIndex
    {
        S4 = 4,
    }

    public enum KeepColorFlags
    {
        KEEP_NONE = 0,
    }

    /// <summary>
    /// JmDevType values: the wired mouse 2, the wireless mouse and its receiver 1.
    /// </summary>
    public enum JmDeviceType
    {
        JM_USB_DEVICE_TYPE = 2,
        JM_WIRELESS_DEVICE_TYPE = 1,
        USB = 2,
        RF = 1,
        Dongle = 1,
    }

    /// <summary> Class ID of the Jm commands (0x0A for the mice) </summary>
    public enum ClassId
    {
        TMouse = 0x0A,
    }

    public enum ProtocalCid
    {
        CID_BASE = 0x0A,
    }

    /// <summary>
    /// Mode ids without a value in the products. Both mice sit on the 0x1219 receiver, which
    /// TM290F_1233 (AE6 PRO) drives with Mid 0x13.
    /// </summary>
    public enum ModeId
    {
        TM287_1235_MOUSE = 0x13,
    }

    public enum ProtocalMid
    {
        MID_SENSOR_KIT_BASE = 0x13,
    }

    /// <summary> Mouse sensors </summary>
    public enum SensorIndex
    {
        Sensor1,
        E,
        Pag9201c,
        IdPixartPAW3311,
        PIXART_PAW3395,
        MSEW313,
    }

    /// <summary>
    /// DPI stage tables of the Jm sensors: register code to DPI, in steps of 50 from 50. Codes
    /// run in blocks of 256; block k carries k * 0x44 in its high byte (0x00, 0x44, 0x88, 0xCC),
    /// as the products' own tables do.
    /// </summary>
    public static class SensorDPIStage
    {
        public const int STEP = 50;

        public static Dictionary<int, int> GetSensorDPIStage(SensorIndex sensor, int maxDpi)
        {
            Dictionary<int, int> dict = new Dictionary<int, int>();
            for (int n = 0; STEP * (n + 1) <= maxDpi; n++)
            {
                dict.Add(((n / 256) * 0x44) << 8 | (n % 256), STEP * (n + 1));
            }
            return dict;
        }

        /// <summary>
        /// The code of the table's nearest DPI (0 for an empty table).
        /// </summary>
        public static int DpiToCode(Dictionary<int, int> dict, int dpi)
        {
            int code = 0;
            int diff = int.MaxValue;
            foreach (KeyValuePair<int, int> pair in dict)
            {
                int d = System.Math.Abs(pair.Value - dpi);
                if (d < diff)
                {
                    diff = d;
                    code = pair.Key;
                }
            }
            return code;
        }

        /// <summary> The DPI of a code, or 0 for a code not in the table </summary>
        public static int CodeToDpi(Dictionary<int, int> dict, int code)
        {
            int dpi;
            return dict.TryGetValue(code, out dpi) ? dpi : 0;
        }
    }

    /// <summary>
    /// Direction of a flowing LED effect (the Jm region pages' direction buttons; Qf's use the
    /// same values).
    /// </summary>
    public enum LedDirectionList : byte
    {
        Left2Right = 0,
        Right2Left = 1,
        Up2Down = 2,
        Down2Up = 3,
    }
}
