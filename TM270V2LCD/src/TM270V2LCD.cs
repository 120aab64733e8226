/*
 * Models one LCD mouse: it fixes the product identity, reads the embedded LCD animation data and
 * sets up a default flash table in Initialize, lays out the on-screen button labels, and applies
 * button assignments. SetKeyButtonFunction edits the chosen layer of CurrentProfile, mirrors keys
 * 0x10–0x13 into the other layer, backs the profile up, and for on-board profiles writes to the
 * device through HidDevice.SetButtonAssign. After a successful base-layer write it re-applies the
 * rule that locks or unlocks the Fn labels for keys 0x03, 0x0a and 0x0b. CheckButtonLabelParams
 * applies the same rule on its own. The packed version number and the default profile are static,
 * so every instance of this class and its subclasses shares them.
 */
using UsbHidDevice;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows;
using System.IO;
using System.Reflection;

namespace BelteTor
{
    /// <summary>
    /// Wired mouse with a 128 × 128 LCD. Its defaults are VID 0x260D and PID 0x1150. The regional
    /// and wireless classes derive from it.
    /// </summary>
    public class TM270V2LCD : TgMouse, IDpi, IGesture, ILcd, ISensorCalibrateV2, ISensorCalibrate, ISensor, IBattery
    {

    /// <summary>
    /// The assembly this class is compiled into. Initialize searches it for lcdData.bin resources,
    /// and s_version reads its name. Static initializers run in text order, so this field must stay
    /// above s_version, or s_version would read a null Assembly and type initialization would fail.
    /// </summary>
    public static Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = s_version.Major << 24 | s_version.Minor << 16 | s_version.Build << 8 | s_version.Revision;
        /// <summary>
        /// One static default profile is shared by every instance and subclass. Setting
        /// ProfileDefalut changes what every later CreateProfile copies from.
        /// </summary>
        private static ProfileBase s_profileDefault =
            new TgDpiMouseProfile(System.Reflection.Assembly.GetExecutingAssembly());
        /// <summary>
        /// Backing field for GifOrginalStreams. It is null until something assigns the property.
        /// Initialize hands each resource stream and this object to LcdInterface.GetGifStreams.
        /// </summary>
        private List<Stream> _gifOrginalStreams;
        /// <summary>
        /// Backing fields for FlashTable and DefaultFlashTable. Initialize passes this object to
        /// LcdInterface.InitDefaultFlashTable together with the frame unit and the five start
        /// addresses.
        /// </summary>
        private TgUsbHidDevice.FlashTable _flashTable;
        private TgUsbHidDevice.FlashTable _defaultFlashTable;
        
        /// <summary>
        /// Starts at 0. The property below reads and writes it without a range check.
        /// </summary>
        private int _sensorCalibritionSelectedId = 0;
        private string _sensorParameterPath;
        /// <summary>
        /// Returned by HidKeyMap. It covers ids 7 through 12 only.
        /// </summary>
        private HidKeyParameter[] _hidKeyMap = new HidKeyParameter[]{
            new HidKeyParameter(7,false,0x60),
            new HidKeyParameter(8,false,0x4D),
            new HidKeyParameter(9,false,0x67),
            new HidKeyParameter(10,false,0x68),
            new HidKeyParameter(11,false,0x69),
            new HidKeyParameter(12,false,0x6A)
        };
        /// <summary>
        /// Starts as an empty list rather than null, so callers can add to it straight away. The
        /// setter can swap in a whole new list, including null.
        /// </summary>
        private List<CalibrationParam> _calibrationParams = new List<CalibrationParam>();

        /// <summary>
        /// Uses the default identifiers, and passes no device object to the base class.
        /// </summary>
        public TM270V2LCD()
            : base(0x260D, 0x1150)
        {
            
        }

        /// <summary>
        /// Default identifiers, with the given device object passed to the base class unchanged.
        /// </summary>
        public TM270V2LCD(object deviceObject)
            : base(0x260D, 0x1150, deviceObject)
        {
            
        }

        /// <summary>
        /// Lets subclasses supply their own PID, as the regional model does with 0x1151.
        /// </summary>
        public TM270V2LCD(ushort vid, ushort pid)
            : base(vid, pid)
        {
            
        }

        /// <summary>
        /// Custom identifiers and a device object, both passed to the base class unchanged.
        /// </summary>
        public TM270V2LCD(ushort vid, ushort pid, object deviceObject)
            : base(vid, pid, deviceObject)
        {
            
        }


        public override string ProductName
        {
            get
            {
                return "A980 PRO MAX";
            }
        }
        public override string FwProductName
        {
            get
            {
                return "A980 PRO MAX V2";
            }
        }

        /// <summary>
        /// Every instance returns the same packed value built from s_version, so it changes only
        /// with the assembly version.
        /// </summary>
        public override int SwVersion
        {
            get
            {
                return s_swVersion;
            }
        }

        /// <summary>
        /// ProfileBase has a derived class, so it is a reference type. The setter therefore stores
        /// the given object itself, and later edits to that object also reach every CreateProfile
        /// call.
        /// </summary>
        public override ProfileBase ProfileDefalut
        {
            get
            {
                return s_profileDefault;
            }
            set
            {
                s_profileDefault = value;
            }
        }

        protected override void Initialize()
        {
            // A pack URI that names the TM270V2LCD assembly and its Images/TM270V2LCD.png
            // resource. Renaming either one breaks this image.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TM270V2LCD;component/Images/TM270V2LCD.png"));
            // Set on every Initialize call, whatever the subclass.
            IsSupportNotification = true;

            // Key 0x0E is the same key the DPI-cycle label check below looks for.
            SetKeyString(0x0E, 0xD4);

            //LCD数据初始化
            var manifestResourceNames = Assembly.GetManifestResourceNames();
            // Manifest resource names carry a namespace and folder prefix, so the match uses
            // Contains rather than equality. Every match is loaded, and if nothing matches no
            // animation data is read.
            foreach (string str in manifestResourceNames)
            {
                if (str.Contains("lcdData.bin"))
                {
                    // The stream is handed on to LcdInterface.GetGifStreams, and nothing in this
                    // method closes it.
                    Stream resource = Assembly.GetManifestResourceStream(str);
                    if (resource != null)
                    {
                        // ---gif---
                        LcdInterface.GetGifStreams(this, resource);
                    }
                }
            }

            // The five start addresses are 0x100000 (1 MiB) apart. 0x8000 is the same value
            // FrameAddressUnit returns.
            LcdInterface.InitDefaultFlashTable(this, 0x8000, 5, 0, 5, new UInt32[] { 0, 0x100000, 0x200000, 0x300000, 0x400000 });
            

        }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            // The new profile starts from the given ids, name and on-board flag. The next step
            // fills in its function settings.
            ProfileBase profile = new TgDpiMouseProfile(id, profileId, name, isOnBoard);

            // New profiles take their function settings from the shared static default, not from
            // the current profile.
            profile.CopyFunctionParam(s_profileDefault);
            return profile;
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            // Copy path: it wraps the existing profile and does not apply s_profileDefault.
            return new TgDpiMouseProfile(profile);
        }

        public override HidKeyParameter[] HidKeyMap
        {
            // Returns the same array instance on every call, so a caller that writes into it
            // changes the map for this object.
            get { return _hidKeyMap; }
        }


        protected override void InitButtonLabelPosition()
        {
            // Thirteen entries. The first constructor argument is always index + 1. The second
            // does not follow array order: index 3 gets 10, and index 6 gets 4.
            LabelPositions = new ButtonLablePosition[13];
            LabelPositions[0] = new ButtonLablePosition(1, 1, 120, HorizontalAlignment.Left);
            LabelPositions[0].LabelRect = new Rect(-15, 20, 130, 40);
            LabelPositions[0].TextPoint = new Point(15, 25);
            LabelPositions[0].BigPoint = new Point(170, 40);
            LabelPositions[0].SmallPoint = new Point(10, 42);
            LabelPositions[0].LinePoints = new Point[2];
            LabelPositions[0].LinePoints[0] = new Point(16, 45);
            LabelPositions[0].LinePoints[1] = new Point(170, 45);

            LabelPositions[1] = new ButtonLablePosition(2, 2, 120, HorizontalAlignment.Right);
            LabelPositions[1].LabelRect = new Rect(270, 20, 170, 40);
            LabelPositions[1].TextPoint = new Point(0, 25);
            LabelPositions[1].BigPoint = new Point(5, 40);
            LabelPositions[1].SmallPoint = new Point(170, 42);
            LabelPositions[1].LinePoints = new Point[2];
            LabelPositions[1].LinePoints[0] = new Point(7, 45);
            LabelPositions[1].LinePoints[1] = new Point(170, 45);

            // From here on, the left-aligned labels use a three-point leader line that ends near
            // BigPoint. For example, index 2 ends at (243, 5), just below its BigPoint of (243,
            // -2).
            LabelPositions[2] = new ButtonLablePosition(3, 3, 100, HorizontalAlignment.Left);
            LabelPositions[2].LabelRect = new Rect(-15, 105, 223, 40);
            LabelPositions[2].TextPoint = new Point(15, -1);
            LabelPositions[2].BigPoint = new Point(243, -2);
            LabelPositions[2].SmallPoint = new Point(10, 17);
            LabelPositions[2].LinePoints = new Point[3];
            LabelPositions[2].LinePoints[0] = new Point(16, 20);
            LabelPositions[2].LinePoints[1] = new Point(170, 20);
            LabelPositions[2].LinePoints[2] = new Point(243, 5);

            // Right-aligned labels start their leader near BigPoint instead. For example, index 3
            // starts at (12, 5), against a BigPoint of (12, 3).
            LabelPositions[3] = new ButtonLablePosition(4, 10, 90, HorizontalAlignment.Right);
            LabelPositions[3].LabelRect = new Rect(216, 80, 225, 40);
            LabelPositions[3].TextPoint = new Point(0, 25);
            LabelPositions[3].BigPoint = new Point(12, 3);
            LabelPositions[3].SmallPoint = new Point(223, 42);
            LabelPositions[3].LinePoints = new Point[3];
            LabelPositions[3].LinePoints[0] = new Point(12, 5);
            LabelPositions[3].LinePoints[1] = new Point(100, 45);
            LabelPositions[3].LinePoints[2] = new Point(223, 45);

            LabelPositions[4] = new ButtonLablePosition(5, 11, 90, HorizontalAlignment.Right);
            LabelPositions[4].LabelRect = new Rect(216, 145, 225, 40);
            LabelPositions[4].TextPoint = new Point(0, 20);
            LabelPositions[4].BigPoint = new Point(12, -18);
            LabelPositions[4].SmallPoint = new Point(223, 37);
            LabelPositions[4].LinePoints = new Point[3];
            LabelPositions[4].LinePoints[0] = new Point(12, -14);
            LabelPositions[4].LinePoints[1] = new Point(100, 40);
            LabelPositions[4].LinePoints[2] = new Point(223, 40);

            LabelPositions[5] = new ButtonLablePosition(6, 5, 85, HorizontalAlignment.Left);
            LabelPositions[5].LabelRect = new Rect(-15, 165, 140, 40);
            LabelPositions[5].TextPoint = new Point(15, -1);
            LabelPositions[5].BigPoint = new Point(139, -3);
            LabelPositions[5].SmallPoint = new Point(10, 17);
            LabelPositions[5].LinePoints = new Point[3];
            LabelPositions[5].LinePoints[0] = new Point(16, 20);
            LabelPositions[5].LinePoints[1] = new Point(90, 20);
            LabelPositions[5].LinePoints[2] = new Point(141, 3);

            LabelPositions[6] = new ButtonLablePosition(7, 4, 100, HorizontalAlignment.Left);
            LabelPositions[6].LabelRect = new Rect(-15, 295, 140, 40);
            LabelPositions[6].TextPoint = new Point(15, -10);
            LabelPositions[6].BigPoint = new Point(143, -75);
            LabelPositions[6].SmallPoint = new Point(10, 7);
            LabelPositions[6].LinePoints = new Point[3];
            LabelPositions[6].LinePoints[0] = new Point(16, 10);
            LabelPositions[6].LinePoints[1] = new Point(90, 10);
            LabelPositions[6].LinePoints[2] = new Point(148, -73);

            LabelPositions[7] = new ButtonLablePosition(8, 9, 100, HorizontalAlignment.Right);
            LabelPositions[7].LabelRect = new Rect(216, 205, 225, 40);
            LabelPositions[7].TextPoint = new Point(0, 20);
            LabelPositions[7].BigPoint = new Point(-42, 10);
            LabelPositions[7].SmallPoint = new Point(223, 37);
            LabelPositions[7].LinePoints = new Point[3];
            LabelPositions[7].LinePoints[0] = new Point(-36, 14);
            LabelPositions[7].LinePoints[1] = new Point(80, 40);
            LabelPositions[7].LinePoints[2] = new Point(223, 40);

            LabelPositions[8] = new ButtonLablePosition(9, 14, 100, HorizontalAlignment.Left);
            LabelPositions[8].LabelRect = new Rect(-15, 235, 128, 40);
            LabelPositions[8].TextPoint = new Point(15, -10);
            LabelPositions[8].BigPoint = new Point(132, -42);
            LabelPositions[8].SmallPoint = new Point(10, 7);
            LabelPositions[8].LinePoints = new Point[3];
            LabelPositions[8].LinePoints[0] = new Point(16, 10);
            LabelPositions[8].LinePoints[1] = new Point(90, 10);
            LabelPositions[8].LinePoints[2] = new Point(137, -40);

            // Entries 9–12 share one rectangle and set no text, big, small or line points. Those
            // properties keep whatever the ButtonLablePosition constructor gives them.
            LabelPositions[9] = new ButtonLablePosition(10, 16, 100, HorizontalAlignment.Left);
            LabelPositions[9].LabelRect = new Rect(-15, 179, 140, 40);

            LabelPositions[10] = new ButtonLablePosition(11, 17, 100, HorizontalAlignment.Left);
            LabelPositions[10].LabelRect = new Rect(-15, 179, 140, 40);

            LabelPositions[11] = new ButtonLablePosition(12, 18, 100, HorizontalAlignment.Left);
            LabelPositions[11].LabelRect = new Rect(-15, 179, 140, 40);

            LabelPositions[12] = new ButtonLablePosition(13, 19, 100, HorizontalAlignment.Left);
            LabelPositions[12].LabelRect = new Rect(-15, 179, 140, 40);
        }

        /// <summary>
        /// Stores the assignment in the local profile, backs it up, and writes it to the device
        /// only for on-board profiles. Off-board profiles return true without any device write.
        /// </summary>
        public override bool SetKeyButtonFunction(KeyButtonParamBase Param, bool saveImmediately = false)
        {
            // Which list is edited depends on sel_fn_layer: 0 edits the base layer, anything else
            // edits the Fn layer.
            List<ProfileKeyButtonParam> buttonParams = sel_fn_layer == 0 ? CurrentProfile.ButtonsParam :
                CurrentProfile.FnButtonsParam;
            // Param.ID indexes the list directly and must be within its range, or the list indexer
            // throws. The device writes below use Param.KeyId, not ID.
            int id = Param.ID;
            buttonParams[id].FunctionId = Param.FunctionId;
            buttonParams[id].KeyId = Param.KeyId;
            // String.Format with "{0}" turns a null Context or Name into an empty string, so the
            // stored values are never null.
            buttonParams[id].Context = String.Format("{0}", Param.Context);
            buttonParams[id].Name = String.Format("{0}", Param.Name);
            // Copies the function data into the stored entry, so the profile does not depend on
            // Param after this call.
            buttonParams[id].CopyParam(Param.Data);
            // Keys 0x10–0x13 are mirrored into the other layer, so both layers always hold the
            // same function for them.
            if (Param.KeyId >= 0x10 && Param.KeyId <= 0x13)
            {
                if (sel_fn_layer != 0)
                {
                    CurrentProfile.ButtonsParam[id].Copy(buttonParams[id]);
                }
                else
                {
                    CurrentProfile.FnButtonsParam[id].Copy(buttonParams[id]);
                }
            }
            // Both backups are taken before the device write. If the write fails, the local copy
            // still holds the new assignment.
            ObscProfileBackup[this.sel_profile_id] = this.Clone(CurrentProfile);
            BackupHarddiskProfile(sel_profile_id, CurrentProfile);
            if (CurrentProfile.IsOnBoard)
            {
                // Starts false. Every branch below assigns it before it is read.
                bool result = false;
                // 当漫游按键的功能不在板载存储器中时 需把该按键的功能设置为默认值
                if (IsUnstorability(Param.ToKeyButtonParam(), CurrentProfile))
                {
                    // Only the device receives this default. The local profile and both backups
                    // keep the new assignment from Param, so the two can differ.
                    KeyButtonUnit keydefault = GetKeyDefaultFunction(Param.KeyId, sel_fn_layer);
                    if (Param.KeyId >= 0x10 && Param.KeyId <= 0x13)
                    {
                        // Writes layer 0, then layer 1, for the mirrored keys. && short-circuits,
                        // so a failed layer-0 write skips layer 1 and returns false.
                        result = HidDevice.SetButtonAssign(sel_profile, keydefault.KeyId, 0,
                        keydefault.FunctionId, keydefault.Data, keydefault.Data.Length)
                        && HidDevice.SetButtonAssign(sel_profile, keydefault.KeyId, 1, keydefault.FunctionId,
                        keydefault.Data, keydefault.Data.Length);
                    }
                    else
                    {
                        // Here the key id comes from the looked-up default (keydefault.KeyId), not
                        // from Param.
                        result = HidDevice.SetButtonAssign(sel_profile, keydefault.KeyId, sel_fn_layer,
                        keydefault.FunctionId, keydefault.Data, keydefault.Data.Length);
                    }
                }
                else
                {
                    if (Param.KeyId >= 0x10 && Param.KeyId <= 0x13)
                    {
                        // Same two-layer write as in the default branch, but with Param's own
                        // function and data. The KeyId is cast to a byte for the call.
                        result = HidDevice.SetButtonAssign(sel_profile, (byte)Param.KeyId, 0,
                        Param.FunctionId, Param.Data, Param.Data.Length)
                        && HidDevice.SetButtonAssign(sel_profile, (byte)Param.KeyId, 1, Param.FunctionId,
                        Param.Data, Param.Data.Length);
                    }
                    else
                    {
                        result = HidDevice.SetButtonAssign(sel_profile, (byte)Param.KeyId, sel_fn_layer,
                        Param.FunctionId, Param.Data, Param.Data.Length);
                    }

                }
                #region 设置DPI循环 Fn的按键灯光状态
                // Runs only after a successful base-layer write. Fn-layer edits leave the Fn
                // labels as they are.
                if (result && sel_fn_layer == 0)
                {
                    // buttonParams is the base-layer list here, because this block runs only when
                    // sel_fn_layer is 0.
                    int countDpiCycleOn = 0;
                    bool isDpiGesture = false;
                    foreach (ProfileKeyButtonParam p in buttonParams)
                    {
                        // Counts base-layer buttons with function 0x0a and first data byte 0x4d.
                        // Every button's Data must hold at least one byte here.
                        if (p.FunctionId == 0x0a && p.Data[0] == 0x4d)
                        {
                            countDpiCycleOn++;
                            // Sets the flag once key 0x0E is seen. Its pairing with a count of 1
                            // means key 0x0E was the only match.
                            if (p.KeyId == 0x0e) isDpiGesture = true;
                        }
                    }
                    #region
                    // The Fn labels for keys 0x03, 0x0a and 0x0b are locked only when exactly one
                    // such button exists and it is key 0x0E. Two such buttons, or one on another
                    // key, unlock them.
                    if (countDpiCycleOn == 1 & isDpiGesture)
                    {
                        for (int j = 0; j < ListFnLabelParams.Count; j++)
                        {
                            if (ListFnLabelParams[j].KeyId == 0x03 || ListFnLabelParams[j].KeyId == 0x0a ||
                                ListFnLabelParams[j].KeyId == 0x0b)
                            {
                                ListFnLabelParams[j].IsEnabled = false;
                                // Strips any earlier prefix before adding a new one, so repeated
                                // locked calls do not stack. With string 179 written as S, "Fn"
                                // becomes "(S)Fn", and a second pass still gives "(S)Fn".
                                string str = ListFnLabelParams[j].Content.Replace(String.Format("({0})", GetLanguageString(179)), "");
                                // Prefixes language string 179 in parentheses. The unlock branch
                                // removes exactly this "(text)" form.
                                ListFnLabelParams[j].Content = String.Format("({1}){0}", str, GetLanguageString(179));

                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < ListFnLabelParams.Count; j++)
                        {
                            if (ListFnLabelParams[j].KeyId == 0x03 || ListFnLabelParams[j].KeyId == 0x0a ||
                                ListFnLabelParams[j].KeyId == 0x0b)
                            {
                                ListFnLabelParams[j].IsEnabled = true;
                                string str = ListFnLabelParams[j].Content;
                                // If string 179 changed since the prefix was added, Replace finds
                                // nothing and the old prefix stays.
                                str = str.Replace(String.Format("({0})", GetLanguageString(179)), "");
                                // Formatting with "{0}" returns str as it is, with the prefix
                                // already removed.
                                ListFnLabelParams[j].Content = String.Format("{0}", str);
                            }
                        }
                    }
                    #endregion
                }
                #endregion

                // Returns the device result. A false here still leaves the local profile and both
                // backups holding the new assignment.
                return result;
            }
            return true;
           

        }

        /// <summary>
        /// Same label rule as in SetKeyButtonFunction. It always reads the base layer, whatever
        /// sel_fn_layer is. Change both copies together.
        /// </summary>
        public override void CheckButtonLabelParams()
        {
            // Starts the count from zero on every call. Nothing carries over from
            // SetKeyButtonFunction.
            int countDpiCycleOn = 0;
            bool isDpiGesture = false;
            foreach (ProfileKeyButtonParam p in CurrentProfile.ButtonsParam)
            {
                // Indexes Data[0], so every base-layer button needs at least one data byte, or
                // this throws.
                if (p.FunctionId == 0x0a && p.Data[0] == 0x4d)
                {
                    countDpiCycleOn++;
                    if (p.KeyId == 0x0e) isDpiGesture = true;
                }
            }
            #region
            if (countDpiCycleOn == 1 & isDpiGesture)
            {
                for (int j = 0; j < ListFnLabelParams.Count; j++)
                {
                    if (ListFnLabelParams[j].KeyId == 0x03 || ListFnLabelParams[j].KeyId == 0x0a ||
                        ListFnLabelParams[j].KeyId == 0x0b)
                    {
                        ListFnLabelParams[j].IsEnabled = false;
                        string str = ListFnLabelParams[j].Content;
                        // Unlike SetKeyButtonFunction, this adds the prefix without first removing
                        // an earlier one. Calling it twice while locked gives "(S)(S)text". The
                        // unlock branch's Replace removes every occurrence at once.
                        ListFnLabelParams[j].Content = String.Format("({1}){0}", str, GetLanguageString(179));

                    }
                }
            }
            else
            {
                for (int j = 0; j < ListFnLabelParams.Count; j++)
                {
                    if (ListFnLabelParams[j].KeyId == 0x03 || ListFnLabelParams[j].KeyId == 0x0a ||
                        ListFnLabelParams[j].KeyId == 0x0b)
                    {
                        ListFnLabelParams[j].IsEnabled = true;
                        string str = ListFnLabelParams[j].Content;
                        // string.Replace removes every "(S)" occurrence, so any number of stacked
                        // prefixes comes off in one call.
                        str = str.Replace(String.Format("({0})", GetLanguageString(179)), "");
                        ListFnLabelParams[j].Content = String.Format("{0}", str);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Auto-property with no validation. It starts at 0 and this class never sets it.
        /// </summary>
        public Byte GlassFlag
        {
            get;
            set;
        }

        /// <summary>
        /// Matches PixHeight, and both match the 128 × 128 factor used in FrameAddressUnit.
        /// </summary>
        public int PixWidth
        {
            get { return 128; }
        }


        public int PixHeight
        {
            get { return 128; }
        }


        /// <summary>
        /// 0x8000 is 32768, which is 128 × 128 × 2.
        /// </summary>
        public int FrameAddressUnit
        {
            get { return 0x8000; }
        }


        /// <summary>
        /// Plain get and set over the backing field. No copy is made, so the caller and this object
        /// share one list.
        /// </summary>
        public List<Stream> GifOrginalStreams
        {
            get { return _gifOrginalStreams; }
            set { _gifOrginalStreams = value; }
        }

        /// <summary>
        /// Plain get and set over the backing field. InitDefaultFlashTable receives this object
        /// during Initialize.
        /// </summary>
        public TgUsbHidDevice.FlashTable FlashTable
        {
            get
            {
                return _flashTable;
            }
            set
            {
                _flashTable = value;
            }
        }

        public TgUsbHidDevice.FlashTable DefaultFlashTable
        {
            get
            {
                return _defaultFlashTable;
            }
            set
            {
                _defaultFlashTable = value;
            }
        }


        /// <summary>
        /// A fixed constant for this model. A subclass has to override it to report another value.
        /// </summary>
        public override int ReportId
        {
            get
            {
                return 10;
            }
        }


        /// <summary>
        /// Fixed values with no setter. Calibration code reads them through the sensor interfaces
        /// this class implements.
        /// </summary>
        public int ParamLength
        {
            get
            {
                return 3;
            }
        }

        public byte DistanceRange
        {
            get { return 2; }
        }


        public int SensorCalibritionSelectedId
        {
            get
            {
                return _sensorCalibritionSelectedId;
            }
            set
            {
                _sensorCalibritionSelectedId = value;
            }
        }


        public string SensorParameterPath
        {
            get
            {
                return _sensorParameterPath;
            }
            set
            {
                _sensorParameterPath = value;
            }
        }

        public List<CalibrationParam> CalibrationParams
        {
            get
            {
                return _calibrationParams;
            }
            set
            {
                _calibrationParams = value;
            }
        }


        /// <summary>
        /// Passes straight through to HidDevice. speed and rate are filled through ref, and the
        /// bool result comes from HidDevice unchanged.
        /// </summary>
        public bool GetReportRate(byte profileId, ref byte speed, ref byte rate)
        {
            return HidDevice.GetReportRate(profileId, ref speed, ref rate);
        }

        /// <summary>
        /// Fixed bounds of 3 and 30. Nothing in this class clamps a value to them.
        /// </summary>
        public double MinSleepTime
        {
            get { return 3; }
        }

        public double MaxSleepTime
        {
            get  {  return 30;  }
        }

        /// <summary>
        /// Keys are single bits, and each step up halves the rate: 0x01 → 8000 down to 0x40 → 125.
        /// The wireless subclasses override this with a five-entry table.
        /// </summary>
        private Dictionary<int, int> _dictHighSpeed = new Dictionary<int, int>()
        {
            { 0x01, 8000 },
            { 0x02, 4000 },
            { 0x04, 2000 },
            { 0x08, 1000 },
            { 0x10, 500 },
            { 0x20, 250 },
            { 0x40, 125 }
        };
        /// <summary>
        /// Returns the same dictionary instance each time. Looking up a key that is not a single
        /// listed bit, such as 0x03, throws KeyNotFoundException.
        /// </summary>
        public override Dictionary<int, int> DictHighSpeed
        {
            get { return _dictHighSpeed; }
        }


        public override bool IsHighSpeedDongle => true;


        /// <summary>
        /// Both flags are fixed true for this class. A subclass must override them to report
        /// otherwise.
        /// </summary>
        public override bool IsSupportLcdOpenSwitch => true;

        public override string FwUpdateTool
        {
            get
            {
                // Only a file name is returned, with no path.
                return "LANBERIO_Device_FirmwareUpdater_Hs.exe";
            }
        }
    }
    
}
