/*
 * Describes one keyboard model to the shared keyboard framework. It supplies device identifiers, a
 * packed software version, a shared default profile, product images, rules for which keys may be
 * edited, a label layout for each key, vector outlines for the key LEDs, and wave and waterfall
 * tables for each region. Profiles made through CreateProfile start from the static default
 * profile's function parameters, so replacing ProfileDefalut changes every profile created after
 * that. The explicit interface members at the end only forward to inherited members, so code
 * holding the object as IBattery, ILedTg or ILed reads and writes the same state as code using the
 * class directly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    public partial class TK51U : TgKeyboard, IBattery, ILedTg, ILed
    {
        /// <summary>
        /// Layout units for the LED outlines in _ledPath. Each ROW value is the top edge of a key
        /// row. KEY_WIDTH is also added to the ROW values as the key's vertical extent, which gives
        /// the same result as KEY_HEIGHT because both are 40.
        /// </summary>
        private const double KEY_WIDTH = 40;
        private const double KEY_HEIGHT = 40;
        private const double ROW_MEDIA = 38;
        private const double ROW1 = 62;
        private const double ROW2 = 103;
        private const double ROW3 = 144;
        private const double ROW4 = 185;
        private const double ROW5 = 227;

        /// <summary>
        /// Static initializers run in text order, so Assembly must stay above s_version and
        /// s_profileDefault, which both read it.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24
                                       | s_version.Minor << 16
                                       | s_version.Build << 8
                                       | s_version.Revision;
        /// <summary>
        /// Shared by every instance. CreateProfile copies its function parameters into each new
        /// profile.
        /// </summary>
        private static ProfileBase s_profileDefault = new TgLedKeyboardProfile(Assembly);

        public override string ProductName => "Z68";
        public override int SwVersion => s_swVersion;
        /// <summary>
        /// The setter replaces the shared static default for all instances, not just this one.
        /// </summary>
        public override ProfileBase ProfileDefalut
        {
            get => s_profileDefault;
            set => s_profileDefault = value;
        }

        /// <summary>
        /// Both constructors pass the same two identifiers to the base constructor, and the second
        /// one also hands over the device object.
        /// </summary>
        public TK51U() : base(0x260D, 0x0039) { }

        public TK51U(object deviceObject) : base(0x260D, 0x0039, deviceObject) { }

        /// <summary>
        /// ProductImage and ImgLedOff load the same picture, and ImgMask loads the matching mask.
        /// The pack URIs resolve to resources inside the TK51U assembly.
        /// </summary>
        protected override void Initialize()
        {
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK51U;component/Images/TK51U.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK51U;component/Images/TK51U.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK51U;component/Images/TK51U_Mask.png"));
        }

        /// <summary>
        /// Builds a profile from the given identifiers and then copies function parameters from the
        /// shared default, so a new profile starts with the model's default function settings.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            TgLedKeyboardProfile profile = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            profile.CopyFunctionParam(s_profileDefault);
            return profile;
        }

        /// <summary>
        /// Wraps an existing profile in a new TgLedKeyboardProfile and, unlike the other overload,
        /// does not apply the shared default.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TgLedKeyboardProfile(profile);
        }

        /// <summary>
        /// The property returns the field itself, so callers share the same array rather than
        /// getting a copy.
        /// </summary>
        private KeyUnit[] _keyUnitArray;
        public override KeyUnit[] KeyUnitArray => _keyUnitArray;

        /// <summary>
        /// Appends one virtual key. The count goes up first so that KeyButtonCount - 1 points at
        /// the new slot, which must already exist in KeyButtonIdList and IsVirtual. The new key's
        /// id, 17, is one of the ids that SetUneditableKey always disables.
        /// </summary>
        public override void AddVirtualKey()
        {
            KeyButtonCount++;
            KeyButtonIdList[KeyButtonCount - 1] = 17;
            IsVirtual[KeyButtonCount - 1] = true;
        }

        /// <summary>
        /// Only ever switches IsEnabled off, never on, so a button that is already disabled stays
        /// disabled. Keys 1, 17 and 107 are locked whatever their function, and any other key is
        /// locked when its FunctionId is from 39 to 48. For example, key 5 with function 44 is
        /// disabled, while key 5 with function 38 is left as it is.
        /// </summary>
        public override void SetUneditableKey(int keyId, KeyButtonParamBase keyButton)
        {
            switch (keyId)
            {
                case 1:
                case 17:
                case 107:
                    keyButton.IsEnabled = false;
                    break;
                default:
                    // The ten ids tested cover every value from 39 to 48, in mixed order.
                    if (keyButton.FunctionId == 39 || keyButton.FunctionId == 40
                        || keyButton.FunctionId == 41 || keyButton.FunctionId == 42
                        || keyButton.FunctionId == 43 || keyButton.FunctionId == 48
                        || keyButton.FunctionId == 47 || keyButton.FunctionId == 44
                        || keyButton.FunctionId == 45 || keyButton.FunctionId == 46)
                    {
                        keyButton.IsEnabled = false;
                    }
                    break;
            }
        }

        private HidKeyParameter[] _hidKeyMap;
        public override HidKeyParameter[] HidKeyMap => _hidKeyMap;

        /// <summary>
        /// Chooses the label layout by key id. Key 170 passes 20 and 3. Keys 171 and 172 pass 3
        /// followed by shape data from GetKeyShapesData. All other keys pass 12 and 3. The id must
        /// be a valid index into listButtons.
        /// </summary>
        public override void SetKeyLabelParam(List<KeyButtonParamBase> listButtons,
                                              KeyLabelParam keyLabelParam, int id, int keyId)
        {
            if (keyId == 170)
            {
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId),
                                               this, 20, 3, GetKeyPosition(keyId));
            }
            else if (keyId == 171 || keyId == 172)
            {
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId),
                                               this, 3, GetKeyShapesData(keyId), GetKeyPosition(keyId));
            }
            else
            {
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId),
                                               this, 12, 3, GetKeyPosition(keyId));
            }
        }

        /// <summary>
        /// Stores and returns the caller's list reference directly, so later changes to that list
        /// show through this property.
        /// </summary>
        private List<byte> _ledRegionType;
        public override List<byte> LedRegionType
        {
            get => _ledRegionType;
            set => _ledRegionType = value;
        }

        private int[] _matrixIds;
        public override int[] MatrixIds => _matrixIds;

        /// <summary>
        /// Holds five rows of LED outlines, one string[,] per row. Each row of that array is one
        /// key with two WPF path strings: the outer rectangle and a copy inset by 2 on every side.
        /// For the first key of the first row, the outer path is M 0 62 L 0 102 L 40 102 L 40 62
        /// and the inner path is M 2 64 L 2 100 L 38 100 L 38 64.
        /// </summary>
        private readonly List<string[,]> _ledPath = new List<string[,]>
        {
          new string[,] {
            { "M 0 "  + ROW1 +         // Key Matrix
              " L 0 " + (ROW1+KEY_WIDTH) +
              " L " + (40*1) + " " + (ROW1+KEY_WIDTH) +
              " L " + (40*1) + " " + (ROW1),
              "M " + 2 + " " + (ROW1+2) +        // Sumuzero Matrix
              " L " + 2 + " " + (ROW1+KEY_WIDTH-2) +
              " L " + (40*1-2) + " " + (ROW1+KEY_WIDTH-2) +
              " L " + (40*1-2) + " " + (ROW1+2) },

            { "M " + (40*1) + " " + (ROW1) +        // Key Matrix
              " L " + (40*1) + " " + (ROW1+KEY_WIDTH) +
              " L " + (40*2) + " " + (ROW1+KEY_WIDTH) +
              " L " + (40*2) + " " + (ROW1),
              "M " + (40*1+2) + " " + (ROW1+2) +     // Sumuzero Matrix
              " L " + (40*1+2) + " " + (ROW1+KEY_WIDTH-2) +
              " L " + (40*2-2) + " " + (ROW1+KEY_WIDTH-2) +
              " L " + (40*2-2) + " " + (ROW1 + 2) },
         },

         new string[,] {
            { "M 0 "  + ROW2 +       // Key Matrix
              " L 0 " + (ROW2+KEY_WIDTH) +
              " L " + (40*1) + " " + (ROW2+KEY_WIDTH) +
              " L " + (40*1) + " " + ROW2,
              "M " + 2 + " " + (ROW2+2) +     // Sumuzero Matrix
              " L " + 2 + " " + (ROW2+KEY_WIDTH-2) +
              " L " + (40*1-2) + " " + (ROW2+KEY_WIDTH-2) +
              " L " + (40*1-2) + " " + (ROW2+2)},

            { "M " + (40*1) + " " + ROW2 +     // Key Matrix
              " L " + (40*1) + " " + (ROW2+KEY_WIDTH) +
              " L " + (40*2) + " " + (ROW2+KEY_WIDTH) +
              " L " + (40*2) + " " + ROW2,
              "M " + (40*1+2) + " " + (ROW2+2) +     // Sumuzero Matrix
              " L " + (40*1+2) + " " + (ROW2+KEY_WIDTH-2) +
              " L " + (40*2-2) + " " + (ROW2+KEY_WIDTH-2) +
              " L " + (40*2-2) + " " + (ROW2 + 2)},
         },

         new string[,] {
            { "M 0 "  + ROW3 +       // Key Matrix
              " L 0 " + (ROW3+KEY_WIDTH) +
              " L " + (40*1) + " " + (ROW3+KEY_WIDTH) +
              " L " + (40*1) + " " + ROW3,
              "M " + 2 + " " + (ROW3+2) +     // Sumuzero Matrix
              " L " + 2 + " " + (ROW3+KEY_WIDTH-2) +
              " L " + (40*1-2) + " " + (ROW3+KEY_WIDTH-2) +
              " L " + (40*1-2) + " " + (ROW3 + 2) },

            { "M " + (40*1) + " " + ROW3 +      // Key Matrix
              " L " + (40*1) + " " + (ROW3+KEY_WIDTH) +
              " L " + (40*2) + " " + (ROW3+KEY_WIDTH) +
              " L " + (40*2) + " " + ROW3,
              "M " + (40*1+2) + " " + (ROW3+2) +     // Sumuzero Matrix
              " L " + (40*1+2) + " " + (ROW3+KEY_WIDTH-2) +
              " L " + (40*2-2) + " " + (ROW3+KEY_WIDTH-2) +
              " L " + (40*2-2) + " " + (ROW3+2)},
         },

         new string[,] {
            { "M 0 "  + ROW4 +        // Key Matrix
              " L 0 " + (ROW4+KEY_WIDTH) +
              " L " + (40*1) + " " + (ROW4+KEY_WIDTH) +
              " L " + (40*1) + " " + (ROW4),
              "M " + 2 + " " + (ROW4+2) +     // Sumuzero Matrix
              " L " + 2 + " " + (ROW4+KEY_WIDTH-2) +
              " L " + (40*1-2) + " " + (ROW4+KEY_WIDTH-2) +
              " L " + (40*1-2) + " " + (ROW4+2) },

            { "M " + (40*1) + " " + (ROW4) +    // Key Matrix
              " L " + (40*1) + " " + (ROW4+KEY_WIDTH) +
              " L " + (40*2) + " " + (ROW4+KEY_WIDTH) +
              " L " + (40*2) + " " + (ROW4),
              "M " + (40*1+2) + " " + (ROW4+2) +     // Sumuzero Matrix
              " L " + (40*1+2) + " " + (ROW4+KEY_WIDTH-2) +
              " L " + (40*2-2) + " " + (ROW4+KEY_WIDTH-2) +
              " L " + (40*2-2) + " " + (ROW4+2) },
         },

         new string[,] {
            { "M 0 "  + ROW5 +       // Key Matrix
              " L 0 " + (ROW5+KEY_WIDTH) +
              " L " + ( (40*2)-10) + " " + (ROW5+KEY_WIDTH) +
              " L " + ( (40*2)-10) + " " + ROW5,
              "M " + 2 + " " + (ROW5+2) +     // Sumuzero Matrix
              " L " + 2 + " " + (ROW5+KEY_WIDTH-2) +
              " L " + ( (40*2)-10-2) + " " + (ROW5+KEY_WIDTH-2) +
              " L " + ( (40*2)-10-2) + " " + (ROW5+2) },

            { "M " + ( (40*2)-10) + " " + ROW5 +       // Key Matrix
              " L " + ( (40*2)-10) + " " + (ROW5+KEY_WIDTH) +
              " L " + ( (40*3)-10)+ " " + (ROW5+KEY_WIDTH) +
              " L " + ( (40*3)-10) + " " + ROW5,
              "M " + (40*2-10+2) + " " + (ROW5+2) +     // Sumuzero Matrix
              " L " + (40*2-10+2) + " " + (ROW5+KEY_WIDTH-2) +
              " L " + (40*3-10-2) + " " + (ROW5+KEY_WIDTH-2) +
              " L " + (40*3-10-2) + " " + (ROW5+2) },
         }
        };
        /// <summary>
        /// In the first four rows, keys span x from 0 to 40 and from 40 to 80. In the fifth row,
        /// the first key spans 0 to 70 and the second spans 70 to 110.
        /// </summary>
        public override List<string[,]> LedPathData => _ledPath;

        /// <summary>
        /// Like the other array properties, these return the stored arrays themselves rather than
        /// copies.
        /// </summary>
        private LedEffectIndex[] _avsEffect;
        public override LedEffectIndex[] AvsEffect => _avsEffect;
        private byte[] _brightnessLevel;
        public override byte[] BrightnessLevel => _brightnessLevel;

        /// <summary>
        /// Holds one 16-byte table per region for two regions, with identical bytes in both, so
        /// editing one entry leaves the other region unchanged.
        /// </summary>
        private readonly List<byte[]> _waveLevelList = new List<byte[]>
        {
         new byte[] {               //Region1
                        0x00, 0x00,
                        0x00, 0x0A,
                        0x00, 0x0A,
                        0x00, 0x0A,
                        0x00, 0x14,
                        0x00, 0x32,
                        0x01, 0x00,
                        0x02, 0x40
         },

         new byte[] {               //Region2
                        0x00, 0x00,
                        0x00, 0x0A,
                        0x00, 0x0A,
                        0x00, 0x0A,
                        0x00, 0x14,
                        0x00, 0x32,
                        0x01, 0x00,
                        0x02, 0x40
         }
               };
        public override List<byte[]> WaveLevelList => _waveLevelList;

        /// <summary>
        /// Uses the same layout as the wave tables: two regions, each with its own 16-byte array
        /// holding identical content.
        /// </summary>
        private readonly List<byte[]> _waterfallList = new List<byte[]>
        {
            new byte[]  {               //Region1
                            0x03, 0xE8,
                            0x03, 0xE8,
                            0x06, 0xE8,
                            0x19, 0x00,
                            0x1A, 0xE8,
                            0x00, 0x00,
                            0x00, 0x00,
                            0x00, 0x00
            },

            new byte[]  {               //Region2
                            0x03, 0xE8,
                            0x03, 0xE8,
                            0x06, 0xE8,
                            0x19, 0x00,
                            0x1A, 0xE8,
                            0x00, 0x00,
                            0x00, 0x00,
                            0x00, 0x00
            }
        };
        /// <summary>
        /// The property keeps its triple-l spelling because it overrides a base member of that
        /// name.
        /// </summary>
        public override List<byte[]> WaterfalllList => _waterfallList;

        /// <summary>
        /// Fixed bounds of 5.0 and 30.0, the same for every instance.
        /// </summary>
        public double MinSleepTime => 5.0;
        public double MaxSleepTime => 30.0;

        /// <summary>
        /// Explicit implementations that forward to inherited members of the same name, so both
        /// routes read and write the same stored value.
        /// </summary>
        byte IBattery.BatteryLevel { get => BatteryLevel; set => BatteryLevel = value; }
        byte IBattery.BatteryStatus { get => BatteryStatus; set => BatteryStatus = value; }
        void ILedTg.SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
                                    => SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        /// <summary>
        /// Each ILed member maps onto the inherited member of the same name. MainRegion is
        /// read-only here, and the two SetLedEffect overloads differ only in the isRandow flag they
        /// pass through.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get => VirtualLedEffectFrameFunc; set => VirtualLedEffectFrameFunc = value; }
        List<TgLedRegion> ILed.RegionList { get => RegionList; set => RegionList = value; }
        TgLedRegion ILed.MainRegion { get => MainRegion; }
        BitmapImage ILed.ImgMask { get => ImgMask; set => ImgMask = value; }
        BitmapImage ILed.ImgLedOff { get => ImgLedOff; set => ImgLedOff = value; }
        BitmapImage ILed.ImgSideMask { get => ImgSideMask; set => ImgSideMask = value; }
        BitmapImage ILed.ImgSideLedOff { get => ImgSideLedOff; set => ImgSideLedOff = value; }
        BitmapImage ILed.ImgReserved { get => ImgReserved; set => ImgReserved = value; }
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
                                => SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
                                => SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        bool ILed.SetLedEffectByProfile(int selectedId) => SetLedEffectByProfile(selectedId);
        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level) => SetLedBrigtness(profileId, ledId, level);
        int ILed.RegionIdToSelectedId(byte regionId) => RegionIdToSelectedId(regionId);
        byte ILed.SelectedIdToRegionId(int selectedId) => SelectedIdToRegionId(selectedId);
    }
}
