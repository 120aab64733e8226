using System.Collections.Generic;
using System.Linq;
using BelteTor;
using LangLibrary;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// One button of the key-binding function menu (DKS, MT, TGL, macro, ST): its icon, tip and hover colour.
    /// </summary>
    public class KeyBindingMenuParam : NotificationBase
    {
        private string _icon;
        private string _tip;
        private string _hoverColor;

        public string Icon { get { return _icon; } set { SetValue(ref _icon, value); } }

        public string Tip { get { return _tip; } set { SetValue(ref _tip, value); } }

        public string HoverColor { get { return _hoverColor; } set { SetValue(ref _hoverColor, value); } }
    }

    /// <summary>
    /// A row of the bound-keys list: the key and the function bound to it.
    /// </summary>
    public class KeyBindingItemParam
    {
        public KeyBindingItemParam(KeyTravelLabelParam param)
        {
            KeyId = param.KeyId;
            KeyName = param.Content;
            BindingType = param.BindingType;
            Param = param;
        }

        public int KeyId { get; set; }

        public string KeyName { get; set; }

        public HyKeyTravelFunctionIndex BindingType { get; set; }

        public KeyTravelLabelParam Param { get; set; }

        /// <summary> The row's text (the list has no item template). </summary>
        public override string ToString()
        {
            return string.Format("{0}  {1}", KeyName, BindingType);
        }
    }

    /// <summary>
    /// A row of the bound-keys list on the Tg keyboards.
    /// </summary>
    public class KeyBindingItemParamTg : KeyBindingItemParam
    {
        public KeyBindingItemParamTg(KeyTravelLabelParam param) : base(param)
        {
        }
    }

    /// <summary>
    /// A DKS preset (DksKeysList holds the four): its two keys as usage ids and its trigger travel in 0.1 mm.
    /// </summary>
    public class DKSPresetsParam : NotificationBase
    {
        private string _icon;

        public byte Key1 { get; set; }

        public byte Key2 { get; set; }

        public byte TriggerTravel { get; set; }

        public string Name { get; set; }

        /// <summary> Resource key of the preset's explanation text. </summary>
        public string Explain { get; set; }

        public string Icon { get { return _icon; } set { SetValue(ref _icon, value); } }

        public List<DKSPresetsParam> DksKeysList { get; private set; }

        public DKSPresetsParam()
        {
            DksKeysList = PresetKeys.Select(k => new DKSPresetsParam(k, 0xE1, 20)).ToList();
        }

        // The presets are not given by any file: entries A, D, W, S (the order the key-binding pages index),
        // each key itself at the top and with Left Shift from 2.0 mm down.
        private static readonly byte[] PresetKeys = { 0x04, 0x07, 0x1A, 0x16 };

        private DKSPresetsParam(byte key1, byte key2, byte travel)
        {
            Key1 = key1;
            Key2 = key2;
            TriggerTravel = travel;
            Name = KeysOperator.GetKeyString(key1);
            Explain = Language.GetKeyString(LangKey.DksTip);
        }

        /// <summary> Icon of the preset (or of each preset in DksKeysList) for the theme. </summary>
        public void SetTheme(ThemeColorIndex theme)
        {
            Icon = theme == ThemeColorIndex.Dark ? "/Images/KeyTravel/DKS.png" : "/Images/KeyTravel/DKS_Purple.png";
            foreach (DKSPresetsParam item in DksKeysList ?? new List<DKSPresetsParam>())
            {
                item.SetTheme(theme);
            }
        }
    }
}

namespace CaldeLor.Pages
{
    /// <summary>
    /// A key that can be bound (the character lists of the binding pages). No file gives the keyboards' own
    /// key ids, so KeyId is the key's HID usage id (UsageId); the media keys, which have none in the keyboard
    /// page, take the free ids from 0xE8 and carry their consumer usage id in MediaUsageId.
    /// </summary>
    public class CharacterKey : NotificationBase
    {
        private string _keyName;
        private int _keyId;

        public string KeyName { get { return _keyName; } set { SetValue(ref _keyName, value); } }

        public int KeyId { get { return _keyId; } set { SetValue(ref _keyId, value); } }

        public int UsageId { get { return KeyId; } }

        public int MediaUsageId { get; set; }

        public bool IsNull { get { return KeyId == 0; } }

        public CharacterKey()
        {
        }

        public CharacterKey(int keyId, string keyName, int mediaUsageId = 0)
        {
            _keyId = keyId;
            _keyName = keyName;
            MediaUsageId = mediaUsageId;
        }

        public void SetKey(CharacterKey key)
        {
            KeyId = key.KeyId;
            KeyName = key.KeyName;
            MediaUsageId = key.MediaUsageId;
        }

        public void SetNull()
        {
            KeyId = 0;
            KeyName = null;
            MediaUsageId = 0;
        }

        private static List<CharacterKey> Range(int first, int last)
        {
            return Enumerable.Range(first, last - first + 1).Select(i => new CharacterKey(i, KeysOperator.GetKeyString((byte)i))).ToList();
        }

        /// <summary> Letters, digits and the punctuation keys. </summary>
        public static readonly List<CharacterKey> BasicCharacterKey = Range(0x04, 0x27).Concat(Range(0x2D, 0x38)).ToList();

        /// <summary> Enter to Space, F keys, navigation, keypad and modifiers. </summary>
        public static readonly List<CharacterKey> ExtendCharacterKey = Range(0x28, 0x2C).Concat(Range(0x39, 0x63)).Concat(Range(0xE0, 0xE7)).ToList();

        /// <summary> Media keys (consumer usages: mute, volume, play/pause, next, previous, stop). </summary>
        public static readonly List<CharacterKey> SpecialCharacterKey = new List<CharacterKey>
        {
            new CharacterKey(0xE8, "Mute", 0xE2), new CharacterKey(0xE9, "Volume +", 0xE9), new CharacterKey(0xEA, "Volume -", 0xEA),
            new CharacterKey(0xEB, "Play/Pause", 0xCD), new CharacterKey(0xEC, "Next", 0xB5), new CharacterKey(0xED, "Previous", 0xB6),
            new CharacterKey(0xEE, "Stop", 0xB7),
        };

        /// <summary> The key of a usage id (or media key id); an empty key when there is none. </summary>
        public static CharacterKey GetKeyByUsageId(int usageId)
        {
            return BasicCharacterKey.Concat(ExtendCharacterKey).Concat(SpecialCharacterKey).FirstOrDefault(k => k.KeyId == usageId) ?? new CharacterKey();
        }

        public static string GetKeyNameByUsageId(int usageId)
        {
            return GetKeyByUsageId(usageId).KeyName;
        }

        public static string GetKeyNameByKeyId(int keyId)
        {
            return GetKeyByUsageId(keyId).KeyName;
        }

        /// <summary> Consumer usage id of a media key; 0 for any other key. </summary>
        public static int GetMediaUsageId(int keyId)
        {
            return GetKeyByUsageId(keyId).MediaUsageId;
        }
    }

    /// <summary>
    /// A key slot of the DKS/MT/TGL/macro setting pages: the bound key and the offset of its drawing.
    /// </summary>
    public class KeyBindingStyleParam : CharacterKey
    {
        public KeyBindingStyleParam()
        {
        }

        public KeyBindingStyleParam(double hOffset, double vOffset)
        {
            HOffset = hOffset;
            VOffset = vOffset;
        }

        /// <summary> Key the slot belongs to (the key being set). </summary>
        public int OwnerKeyId { get; set; }

        public double HOffset { get; set; }

        public double VOffset { get; set; }

        public void SetKey(int ownerKeyId, int keyId, string keyName)
        {
            OwnerKeyId = ownerKeyId;
            KeyId = keyId;
            KeyName = keyName;
        }
    }
}
