/*
 * Describes one keyboard model to the host software: fixed names, a packed software version, the
 * key layout array, travel ranges, label and editability rules for keys, and LED frame handling.
 * GetHardWare is the discovery step. It reads the key id list and LED id list through HidDevice,
 * adds virtual keys, and rebuilds RegionList with a single region whose effect list is filtered
 * and then extended with virtual effects. SetLedFrame and SetVirtualLedEffectFrame index into
 * RegionList, so they rely on GetHardWare having succeeded first. Key ids pass through
 * GetRealKeyId before their display string is looked up, and the ILed, ILedTg and ISOCD members at
 * the end forward straight to TgKeyboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace BelteTor
{
    public class TK51QRT0179 : TgKeyboard, ITgTravel, ITravel, ITravelAdvance, ISOCD, ITravelCalibration, ILedTg, ILed
    {
        /// <summary>
        /// One default profile is shared by every instance of this class. The ProfileDefalut setter
        /// replaces it for all of them, and CreateProfile copies function parameters from whatever
        /// it holds at that moment.
        /// </summary>
        static ProfileBase s_profileDefault = new TgLedKeyboardProfile(System.Reflection.Assembly.GetExecutingAssembly());

        #region 产品位置坐标（键盘下面空白部分）

        const double KEY_WIDTH = 30;

        const double KEY_HEIGHT = 30;

        const double ROW_MEDIA = 30;

        const double ROW1 = 20;
        const double ROW2 = 58;
        const double ROW3 = 90;
        const double ROW4 = 121;
        const double ROW5 = 151;
        const double ROW6 = 182;
        #endregion

        #region 按键位置数据
        /// <summary>
        /// KeyUnitArray returns this same array instance, so changing an entry changes the layout
        /// every caller sees. KeyTravelToLabelParam walks it by index and passes that index along
        /// with each key id, so reordering entries changes which position a travel label is tied
        /// to.
        /// </summary>
        public KeyUnit[] _keyUnitArray = new[]
        {
            new KeyUnit(1),
            new KeyUnit(4),
            new KeyUnit(7),
            new KeyUnit(10),
            new KeyUnit(13),
            new KeyUnit(16),
            new KeyUnit(19),
            new KeyUnit(22),
            new KeyUnit(25),
            new KeyUnit(28),
            new KeyUnit(31),
            new KeyUnit(34),
            new KeyUnit(37),
            new KeyUnit(40),
            new KeyUnit(43),
            new KeyUnit(45),
            new KeyUnit(-9),
            new KeyUnit(46),
            new KeyUnit(-11),
            new KeyUnit(0,0,121),


            
            new KeyUnit(52),
            new KeyUnit(2),
            new KeyUnit(5),
            new KeyUnit(8),
            new KeyUnit(11),
            new KeyUnit(14),
            new KeyUnit(17),
            new KeyUnit(20),
            new KeyUnit(23),
            new KeyUnit(26),
            new KeyUnit(29),
            new KeyUnit(32),
            new KeyUnit(35),
            new KeyUnit(38),
            new KeyUnit(41),
            new KeyUnit(47),
            new KeyUnit(48),
            new KeyUnit(49),
            new KeyUnit(-11),
            new KeyUnit(0,0,151),


            new KeyUnit(54),
            new KeyUnit(54),
            new KeyUnit(3),
            new KeyUnit(6),
            new KeyUnit(9),
            new KeyUnit(12),
            new KeyUnit(15),
            new KeyUnit(18),
            new KeyUnit(21),
            new KeyUnit(24),
            new KeyUnit(27),
            new KeyUnit(30),
            new KeyUnit(33),
            new KeyUnit(36),
            new KeyUnit(39),
            new KeyUnit(42),
            new KeyUnit(0,32),
            new KeyUnit(50),
            new KeyUnit(51),
            new KeyUnit(-11),
            new KeyUnit(108),


            new KeyUnit(109),
            new KeyUnit(54),
            new KeyUnit(55),
            new KeyUnit(56),
            new KeyUnit(57),
            new KeyUnit(58),
            new KeyUnit(59),
            new KeyUnit(60),
            new KeyUnit(61),
            new KeyUnit(62),
            new KeyUnit(63),
            new KeyUnit(64),
            new KeyUnit(65),
            new KeyUnit(66),
            new KeyUnit(67),
            new KeyUnit(68),
            new KeyUnit(69),
            new KeyUnit(102),
            new KeyUnit(-11),
            new KeyUnit(111),


            new KeyUnit(55),
            new KeyUnit(82),
            new KeyUnit(83),
            new KeyUnit(53),
            new KeyUnit(70),
            new KeyUnit(71),
            new KeyUnit(73),
            new KeyUnit(74),
            new KeyUnit(77),
            new KeyUnit(78),
            new KeyUnit(79),
            new KeyUnit(80),
            new KeyUnit(81),
            new KeyUnit(103),
            new KeyUnit(98),
            new KeyUnit(106),
            new KeyUnit(104),
            new KeyUnit(-11),
            new KeyUnit(107),


            new KeyUnit(56),
            new KeyUnit(86),
            new KeyUnit(87),
            new KeyUnit(72),
            new KeyUnit(75),
            new KeyUnit(76),
            new KeyUnit(84),
            new KeyUnit(85),
            new KeyUnit(0),
            new KeyUnit(90),
            new KeyUnit(0),
            new KeyUnit(0,0,32),
            new KeyUnit(0),
            new KeyUnit(101),
            new KeyUnit(99),
            new KeyUnit(105),
            new KeyUnit(-11),
            new KeyUnit(95),
            new KeyUnit(-11),


            new KeyUnit(57),
            new KeyUnit(110),
            new KeyUnit(88),
            new KeyUnit(33),
            new KeyUnit(89),
            new KeyUnit(32),
            new KeyUnit(93),
            new KeyUnit(0),
            new KeyUnit(19,100,32),
            new KeyUnit(0),
            new KeyUnit(94),
            new KeyUnit(44),
            new KeyUnit(100),
            new KeyUnit(96),
            new KeyUnit(-11),
            new KeyUnit(0,0,182),


            new KeyUnit(69),
            new KeyUnit(70),
            new KeyUnit(71),
            new KeyUnit(180),
            new KeyUnit(181),
            new KeyUnit(97),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11),
            new KeyUnit(-11)

        };
        #endregion

        #region 设备参数数据
        private HidKeyParameter[] _hidKeyMap;
        /// <summary>
        /// GetHardWare indexes this list by region sort id to set each region's LedType. It
        /// therefore needs at least one entry for the single region built there.
        /// </summary>
        private List<byte> _ledRegionType = MatrixRegionTypes();
        private List<Color> _ledColor;
        private List<Color[]> _ledShowColor;
        private int[] _matrixIds;
        private List<string[,]> _pathData;
        private List<Color[]> _raindropColorTabel;
        private List<Effect> _pathEffect;
        // No file gives the region names: TgKeyboard's default 0 for each region.
        private int[] _regionNameLangId = new int[256];
        private LedEffectIndex[] _avsEffect;
        private byte[] _brightnessLevel;
        private const int VA1 = 20;
        /// <summary>
        /// GetHardWare casts this value to a byte and appends it to region 0's effect list, so it
        /// is treated as an effect id there.
        /// </summary>
        private const int VA2 = 150;
        private List<Color[]> _waveColorTabel;
        #endregion

        #region 产品按键参数数据
        public override string ProductName
        {
            get { return "EK108 RT"; }
        }

        public override string FwProductName
        {
            get { return "EK108 RT V3"; }
        }

        /// <summary>
        /// Static field initializers run in textual order. This field must therefore stay declared
        /// above s_version and s_swVersion, which read it during type initialization.
        /// </summary>
        public static System.Reflection.Assembly Assembly = System.Reflection.Assembly.GetExecutingAssembly();

        static Version s_version = Assembly.GetName().Version;

        static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;
        /// <summary>
        /// 软体版本号
        /// </summary>
        public override int SwVersion => s_swVersion;
        #region 参数

        /// <summary>
        /// Both constructors pass the same two identifiers to TgKeyboard; the second also hands
        /// over the device object.
        /// </summary>
        public TK51QRT0179() : base(0x260D, 0x0179) { }

        public TK51QRT0179(object deviceObject) : base(0x260D, 0x0179, deviceObject) { }

        /// <summary>
        /// 设备模式为Other时默认的模式配置文件
        /// </summary>
        public override ProfileBase ProfileDefalut
        {
            get => s_profileDefault;
            // Assigning here changes the static default for every instance and for all later
            // CreateProfile calls, not just for this object.
            set => s_profileDefault = value;
        }
        /// <summary>
        /// 当前设备是否支持WinLock功能
        /// </summary>
        public override bool IsSuportWinLock
        {
            get { return true; }
        }
        /// <summary>
        /// 刷新功能界面关联的led动态圆角矩形
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="obj"></param>
        public override void SetVirtualLedEffectFrame(int regionId, object obj)
        {
            // Acts only when obj is an Image and the region is a single-LED region. In every other
            // case nothing changes. RegionList must already hold regionId, which GetHardWare
            // provides.
            Image image = obj as Image;
            if (image != null)
            {
                TgLedRegion region = RegionList[regionId];
                if (region.LedType == (byte)DeviceDefineLedType.DEVICE_LED_TYPE_SINGLE_LED)
                {
                    double brightness = CurrentProfile.LedParams[region.ID].Brightness * 1.0 / 255;
                    // Opacity is the product of two 0–1 factors: the profile brightness over 255
                    // and the red channel of matrix cell [0,0] over 255. For example, a brightness
                    // of 128 with red 255 gives about 0.502.
                    image.Opacity = brightness * region.LedFramMatrix[0, 0].R * 1.0 / 255;
                }
            }
        }

        /// <summary>
        /// 当前设备创建config时创建的参数
        /// </summary>
        /// <param name="id"></param>
        /// <param name="profileId"></param>
        /// <param name="name"></param>
        /// <param name="isOnBoard"></param>
        /// <returns></returns>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            ProfileBase tgLedKeyboardProfile = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            // New profiles start from the shared default's function parameters, so anything set on
            // ProfileDefalut before this call carries into the new profile.
            tgLedKeyboardProfile.CopyFunctionParam(s_profileDefault);
            return tgLedKeyboardProfile;
        }

        /// <summary>
        /// 当前设备通过复制profile创建新的profile时创建的参数
        /// </summary>
        /// <param name="profile"></param>
        /// <returns></returns>
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            // Builds the new profile from an existing one without consulting s_profileDefault,
            // unlike the overload above.
            return new TgLedKeyboardProfile(profile);
        }
        /// <summary>
        /// 键盘键帽位置坐标数组
        /// </summary>
        public override KeyUnit[] KeyUnitArray
        {
            get
            {
                return _keyUnitArray;
            }
        }

        /// <summary>
        /// 设备支持的按键定义参数数组
        /// </summary>
        public override HidKeyParameter[] HidKeyMap { get => _hidKeyMap; }



        /// <summary>
        /// /设置键帽按键字符串显示大小和内容（局部方法）设置标签使用，类似皮肤切换
        /// </summary>
        /// <param name="listButtons"></param>
        /// <param name="keyLabelParam"></param>
        /// <param name="id"></param>
        /// <param name="keyId"></param>
        public override void SetKeyLabelParam(List<KeyButtonParamBase> listButtons, KeyLabelParam keyLabelParam, int id, int keyId)
        {
            // The three branches differ only in the fifth and sixth arguments. Key 170 gets 30,
            // keys 171 and 172 get their shape data from GetKeyShapesData, and every other key
            // gets 0. In all three branches the label text comes from GetKeyString, so remapped
            // ids show their mapped string. listButtons must contain index id.
            if (keyId == 170)
            {
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 30, 3, GetKeyPosition(keyId));
            }
            else if (keyId == 171 || keyId == 172)
            {
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 3, GetKeyShapesData(keyId), GetKeyPosition(keyId));
            }
            else
            {
                keyLabelParam.SetKeyLabelParam(id, listButtons[id], GetKeyString(keyId), this, 0, 3, GetKeyPosition(keyId));
            }
            
        }
        /// <summary>
        /// led设备区域类型数组
        /// </summary>
        public override List<byte> LedRegionType { get => _ledRegionType; set => _ledRegionType = value; }
        /// <summary>
        /// 单颜色设备颜色列表
        /// </summary>
        public override List<Color> LedColor { get => _ledColor; }
        /// <summary>
        /// 键盘单颜色显示颜色
        /// </summary>
        public override List<Color[]> LedShowColor { get => _ledShowColor; }
        /// <summary>
        /// 点阵id数组
        /// </summary>
        public override int[] MatrixIds { get => _matrixIds; }
        /// <summary>
        /// led设备矩阵路径地址
        /// </summary>
        public override List<string[,]> LedPathData { get => _pathData; }
        /// <summary>
        /// led设备的颜色表
        /// </summary>
        public override List<Color[]> RaindropColorTabel { get => _raindropColorTabel; }
        /// <summary>
        /// led设备的路径特效列表
        /// </summary>
        public override List<Effect> PathEffect { get => _pathEffect; }
        /// <summary>
        /// led设备led分区名称的语言id
        /// </summary>
        public override int[] RegionNameLangId { get => _regionNameLangId; }
        /// <summary>
        /// 声效特效列表
        /// </summary>
        public override LedEffectIndex[] AvsEffect { get => _avsEffect; }
        /// <summary>
        /// led设备led区域的亮度等级值
        /// </summary>
        public override byte[] BrightnessLevel { get => _brightnessLevel; }
        /// <summary>
        /// led波浪颜色列表
        /// </summary>
        public override List<Color[]> WaveColorTabel { get => _waveColorTabel; }
        /// <summary>
        /// 键盘竞技状态
        /// </summary>
        public byte PerformaceStatus { get; set; }



        /// <summary>
        /// 极速减震最小值
        /// </summary>
        public double MinSleepTime { get => 3; }
        /// <summary>
        /// 极速减震最大值
        /// </summary>
        public double MaxSleepTime { get => 30; }
        /// <summary>
        /// 预设键盘图片在主页位置边距
        /// </summary>
        public override System.Windows.Thickness PresetDksMargin { get => new System.Windows.Thickness(-30, -60, 0, 0); }

        private System.Windows.Thickness _rtProductMargin = new System.Windows.Thickness(0, 0, 0, 0);
        public override System.Windows.Thickness RTProductMargin { get => _rtProductMargin; }

        
        public override bool IsSupportAddProfile => false;
        public bool EntryTravelCalibrationMode()
        {
            // Entry and exit differ only in the flag sent to the device. The result is whatever
            // HidDevice reports, so a false return means the mode switch was not confirmed.
            return HidDevice.SetTravelCalibration(true);
        }

        public bool ExitTravelCalibrationMode()
        {
            return HidDevice.SetTravelCalibration(false);
        }

        /// <summary>
        /// All limits share one unit, and every range uses a step of 0.02. Global and single travel
        /// run from 0.2 to 3.3, which is 155 steps or 156 values. Rapid-trigger travel runs from
        /// 0.02 to 3.3, which is 165 values. The global default of 1.4 sits on the grid: (1.4 −
        /// 0.2) / 0.02 = 60 steps.
        /// </summary>
        public override TgTravelInformation InitTgTravelInformation()
        {
            var value = new TgTravelInformation();
            value.Global_Min = value.Single_Min = 0.2;
            value.RT_Min = 0.02;
            value.Global_Max = value.Single_Max = value.RT_Max = 3.3;
            value.Global_Step = 0.02;
            value.RT_Step = 0.02;
            value.Single_Step = 0.02;
            value.DefaultRtTravel_Pressed = 0.6;
            value.DefaultRtTravel_Release = 0.6;
            value.DefaultGlobalTravel = 1.4;
            return value;
        }

        /// <summary>
        /// 在寄存器值与显示字符的数组查找方法
        /// </summary>
        /// <param name="keyId"></param>
        /// <returns></returns>
        public override string GetKeyString(int keyId)
        {
            // The id is remapped first, so raw ids 30, 90, 101 and 103 are looked up under their
            // replacement values.
            keyId = GetRealKeyId(keyId);
            // Index starts at 0 and stays there when no entry matches. An unknown key therefore
            // gets the string of the first table entry rather than an error. An empty table would
            // make the final indexing throw.
            int index = 0;
            for (int i = 0; i < KEY_ID_STRING_ARRAY.Length; i++)
            {
                // A linear scan where the first matching entry wins, so a duplicate value later in
                // the table is never returned.
                if (KEY_ID_STRING_ARRAY[i].Value == keyId)
                {
                    index = i;
                    break;
                }
            }
            return KEY_ID_STRING_ARRAY[index].KeyString;
        }

        /// <summary>
        /// 获取按键真实ID值
        /// </summary>
        /// <param name="keyId"></param>
        /// <returns></returns>
        public int GetRealKeyId(int keyId)
        {
            // Only four raw ids are substituted with KeyIdEnum values; every other id comes back
            // unchanged. SetUneditableKey disables these same four raw ids.
            switch (keyId)
            {
                case 30://AddProfile(V3 Track_Click)
                    keyId = (int)KeyIdEnum.KEY_V3_TRACK_CLICK;
                    break;
                case 90://DelProfile(V3 eq)
                    keyId = (int)KeyIdEnum.KEY_V3_EQ;
                    break;
                case 101://DelProfile(V3 Time)
                    keyId = (int)KeyIdEnum.KEY_V3_TIME_DATE;
                    break;
                case 103://AddProfile(V3 Winlock)
                    keyId = (int)KeyIdEnum.KEY_WIN_LOCK;
                    break;
                default:
                    break;
            }
            return keyId;
        }



        /// <summary>
        /// 从设备中获取产品硬件特性的方法，主要是初始化产品一些状态作用其他参数在IDevice集合中
        /// </summary>
        /// <returns></returns>
        public override bool GetHardWare()
        {
            Array.Clear(KeyButtonIdList, 0, KeyButtonIdList.Length);
            // Virtual-key flags are reset to 256 false entries before AddVirtualKey runs further
            // down.
            IsVirtual = new bool[0x100];
            uint cnt = 0;
            //1.0 获取按键键值列表
            int i = 0;
            // Re-reads the key id list up to 10 times until the reported count reaches the button
            // count of the default profile. Each pass allocates a fresh 256-byte buffer and stores
            // it in KeyButtonIdList. After the tenth try the last buffer is kept even if the count
            // is still short.
            do
            {
                byte[] buffer = new byte[256];

                cnt = HidDevice.GetKeyIdList(ref buffer, 256);
                KeyButtonIdList = buffer;
                i++;
            } while (cnt < ProfileDefalut.ButtonsParam.Count && i < 10);
            // The key count is taken from the nonzero bytes of the buffer, not from cnt, because
            // zero bytes are empty slots. For example, a buffer with 104 nonzero bytes gives a
            // count of 104.
            KeyButtonCount = 0;
            foreach (var item in KeyButtonIdList)
            {
                if (item != 0)
                    KeyButtonCount++;
            }
            //2.0 需添加项判断并赋值
            bool ret2 = KeyButtonCount != 0;
            if (ret2)
            {
                AddVirtualKey();//通用方法 章尽量不要动
            }
            #region led设备对象功能相关数据获取
            //1) 获取Led硬件特性
            if (ret2 && IsLedDevice)
            {
                //1.1 初始化device中led的通用方法
                byte[] buffer = new byte[256];
                // Retries the LED id list up to 10 times while the count is zero. The count is
                // discarded on the next line, so only buffer[0] is used afterwards, as the LED id
                // of region 0.
                int i2 = 0;
                do
                {
                    //1.1.1 获取led_id列表
                    cnt = HidDevice.GetLedIdList(ref buffer, buffer.Length);
                    i2++;
                } while (cnt <= 0 && i2 < 10);
                cnt = 1;//目前方案led设备只有1个led区域。把cnt变量赋值了。
                // Since cnt was just set to 1, this check passes, and the loop below builds
                // exactly one region.
                ret2 = cnt != 0;
                if (!ret2) return ret2;
                // Clearing first makes a repeated GetHardWare call rebuild the region list instead
                // of appending duplicates.
                RegionList.Clear();
                for (int regionSortId = 0; regionSortId < cnt; regionSortId++)
                {
                    var region = new TgLedRegion();
                    region.LedId = buffer[regionSortId];
                    region.ID = regionSortId;
                    region.NameId = RegionNameLangId[regionSortId];

                    #region led 硬件信息
                    //1 获取单区域led设备属性列表
                    List<byte> EffectList = new List<byte>();
                    // Fills the region's LED type, frame rate and matrix size through out
                    // parameters. If the call fails, the region is not added to RegionList and
                    // ret2 stays false. The battery and status steps are then skipped and the
                    // method returns false.
                    ret2 = HidDevice.GetLedAttribute(region.LedId, out region.LedType, out region.Fps, out region.MatrixX, out region.MatrixY, out EffectList);
                    //2 设备特效
                    if (ret2)
                    {
                        // Keeps device effects below LED_EFFECT_ID23 plus the nine members
                        // LED_EFFECT_ID24 through LED_EFFECT_ID32. LED_EFFECT_ID23 itself and
                        // anything else reported are dropped.
                        region.EffectList.Clear();
                        foreach (var item in EffectList)
                        {
                            //2.1 设备皮肤类型
                            if (item < (byte)LedEffectIndex.LED_EFFECT_ID23)
                            {
                                region.EffectList.Add(item);
                            }
                            else if (item == (byte)LedEffectIndex.LED_EFFECT_ID25
                                || item == (byte)LedEffectIndex.LED_EFFECT_ID26
                                 || item == (byte)LedEffectIndex.LED_EFFECT_ID27
                                   || item == (byte)LedEffectIndex.LED_EFFECT_ID30
                                   || item == (byte)LedEffectIndex.LED_EFFECT_ID31
                                   || item == (byte)LedEffectIndex.LED_EFFECT_ID32
                                   || item == (byte)LedEffectIndex.LED_EFFECT_ID24
                                    || item == (byte)LedEffectIndex.LED_EFFECT_ID29
                                    || item == (byte)LedEffectIndex.LED_EFFECT_ID28
                            )
                            {
                                region.EffectList.Add(item);
                            }
                        }
                        if (!(this is BelteTor.ILedV2))
                        {
                            region.LedType = LedRegionType[regionSortId];
                        }
                        // LedType ends as the entry from LedRegionType, replacing what
                        // GetLedAttribute reported. InitLedDynamicParam runs after this
                        // assignment, so it sees that type.
                        region.LedType = LedRegionType[regionSortId];
                        region.InitLedDynamicParam();
                        //2.2 局部方法
                        LedInterface.SortLedEffect<ILed>(this, regionSortId, ref region.EffectList);
                        //3 虚拟增减效果处理，设备暂不支持的特效也显示
                        if (regionSortId == 0)
                        {
                            //3.2
                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID128));//默认
                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID129));
                            // Several virtual ids are added only when a matching device effect is
                            // missing: 130 without ID26, 132 without ID27, 136 without ID25, 144
                            // without ID24, 145 without ID28 and 146 without ID29. For example, a
                            // device reporting ID26 never gets 130. The checks see the filtered
                            // and sorted device list.
                            if (!region.EffectList.Contains((byte)LedEffectIndex.LED_EFFECT_ID26))
                            {
                                region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID130));
                            }
                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID131));
                            if (!region.EffectList.Contains((byte)LedEffectIndex.LED_EFFECT_ID27))
                            {
                                region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID132));
                            }

                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID133));
                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID134));
                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID135));
                            if (!region.EffectList.Contains((byte)LedEffectIndex.LED_EFFECT_ID25))
                            {
                                region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID136));
                            }
                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID137));
                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID138));

                            if (!region.EffectList.Contains((byte)LedEffectIndex.LED_EFFECT_ID24))
                            {
                                region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID144));
                            }
                            if (!region.EffectList.Contains((byte)LedEffectIndex.LED_EFFECT_ID28))
                            {
                                region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID145));
                            }
                            if (!region.EffectList.Contains((byte)LedEffectIndex.LED_EFFECT_ID29))
                            {
                                region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID146));
                            }
                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID147));
                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID148));

                            region.EffectList.Add((byte)(LedEffectIndex.LED_EFFECT_ID149));

                            // VA2 (150) goes in as a byte after ID149 and before ID152, in that
                            // order.
                            region.EffectList.Add((byte)VA2);
                            region.EffectList.Add((byte)LedEffectIndex.LED_EFFECT_ID152);
                        }
                        // The region is added only when GetLedAttribute succeeded.
                        RegionList.Add(region);
                    }
                    #endregion

                }
            }
            #endregion

            #region 电池模块
            //电池数据获取
            if (ret2 && this is IBattery)
            {
                // The four values are read into locals that this method does not use afterwards.
                // Any lasting effect comes from inside BatteryInterface.GetBattery.
                IBattery battery = (IBattery)this;
                byte isCharging = 0;//是否充电
                byte batteryLevel = 0;//电池电量
                byte batteryLife = 0;//电池寿命
                byte batteryV = 0;
                BatteryInterface.GetBattery(battery, ref isCharging, ref batteryLevel, ref batteryLife, ref batteryV);
            }
            #endregion

            #region 设备状态模块
            //读取设备状态信息
            if (ret2 && this is IPerformaceInterface)
            {
                byte ret3 = 0;
                // The status byte read here is stored in PerformaceStatus. SetLedFrame checks it,
                // and a value of 1 blanks the LED frame.
                HidDevice.GetPerformaceStatus(ref ret3);
                IPerformaceInterface performaceInterface = this as IPerformaceInterface;
                if (performaceInterface != null)
                    performaceInterface.PerformaceStatus = ret3;
            }

            #endregion

            return ret2;
        }

        /// <summary>
        /// 行程编辑页面 构建label集合
        /// </summary>
        /// <returns></returns>
        public override List<KeyTravelLabelParam> KeyTravelToLabelParam(int pageIndex)
        {
            // Produces a label only for layout entries that have a nonzero Id, exactly two
            // position points and a matching travel parameter. Entries failing any test are
            // skipped silently. An Id that appears in several entries yields one label per entry.
            List<KeyTravelLabelParam> travelLabelParams = new List<KeyTravelLabelParam>();
            for (int i = 0, l = KeyUnitArray.Length; i < l; ++i)
            {
                KeyTravelLabelParam keyTravelLabelParam = new KeyTravelLabelParam();
                if (KeyUnitArray[i].Id != 0 && KeyUnitArray[i].PositionPoints.Count == 2)
                {
                    keyTravelLabelParam.KeyId = (int)KeyUnitArray[i].Id;
                    // Stops at the first travel parameter with the same key id. pageIndex is
                    // passed through unchanged to the label setup.
                    foreach (var item in TgTravelParam.TgTravelKeyParams)
                    {
                        if (item.KeyId == keyTravelLabelParam.KeyId)
                        {
                            SetKeyLabelParam(keyTravelLabelParam, i, keyTravelLabelParam.KeyId, item, pageIndex);
                            travelLabelParams.Add(keyTravelLabelParam);
                            break;
                        }
                    }

                }
            }
            return travelLabelParams;
        }

        /// <summary>
        /// 行程字体大小
        /// </summary>
        public override int TravelFontSize => 6;

        #region 行程页面新增函数

        /// <summary>
        /// 0x0295  指定键禁用可编辑 (v3新增键值设置键盘不可编辑)
        /// </summary>
        /// <param name="keyId"></param>
        /// <param name="keyButton"></param>
        public override void SetUneditableKey(int keyId, KeyButtonParamBase keyButton)
        {

            // Disables a button if its raw key id is 107 or one of the four ids remapped by
            // GetRealKeyId, or if its function id is in the set 39–48 or 56. The check compares
            // raw ids, not remapped ones.
            if (keyId == 107 || keyId == 30 || keyId == 90 || keyId == 101 ||
                 keyId == 103 || keyButton.FunctionId == 39 ||
                 keyButton.FunctionId == 40 ||
                 keyButton.FunctionId == 41 ||
                 keyButton.FunctionId == 42 ||
                 keyButton.FunctionId == 43 ||
                 keyButton.FunctionId == 48 ||
                 keyButton.FunctionId == 47 ||
                 keyButton.FunctionId == 44 ||
                 keyButton.FunctionId == 45 ||
                 keyButton.FunctionId == 46 ||
                 keyButton.FunctionId == 56 )
            {
                // This method only ever sets IsEnabled to false. A button that no longer matches
                // keeps whatever state it already had, so re-enabling has to happen before this
                // call.
                keyButton.IsEnabled = false;
            }


            if (keyButton.FunctionId == 10)
            {
                // For function 10, the first data byte decides, with both ends included. For
                // example, 0xA0 and 0xA5 disable the button, but 0xA6 does not. Data must hold at
                // least one byte here.
                if (keyButton.Data[0] >= 0xA0 && keyButton.Data[0] <= 0xA5)
                {
                    keyButton.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// led图片获取
        /// </summary>
        /// <param name="device"></param>
        /// <param name="regionSortId"></param>
        /// <param name="interval"></param>
        /// <param name="obj"></param>
        public override bool SetLedFrame(DeviceBase device, int regionSortId, int interval, object obj)
        {
            // The incoming region index is replaced with 0, so every call works on the first
            // region. That region must exist in RegionList.
            regionSortId = 0;
            TgLedRegion region = RegionList[regionSortId];
            IPerformaceInterface performaceInterface = this as IPerformaceInterface;
            if (performaceInterface != null && performaceInterface.PerformaceStatus == 1)//竞技模式时，背光显示黑色
            {
                // While the status is 1, every cell of the matrix is set to black and the method
                // reports success. The single-LED and matrix frame builders are not called in that
                // case.
                for (int i = 0; i < region.MatrixX; i++)
                {
                    for (int j = 0; j < region.MatrixY; j++)
                    {
                        region.LedFramMatrix[i, j] = Color.FromRgb(0, 0, 0);
                    }
                }
                return true;
            }

            bool ret = false;
            // Dispatches on the LED type fixed in GetHardWare. Any type other than single LED or
            // RGB matrix leaves ret false.
            if (region.LedType == (byte)DeviceDefineLedType.DEVICE_LED_TYPE_SINGLE_LED)
            {
                ret = SetSingleLedFrame(device, regionSortId, interval, obj);
            }
            else if(region.LedType == (byte)DeviceDefineLedType.DEVICE_LED_TYPE_RGB_MATRIX_LED)
            {
                ret = SetMultiLedFrame(device, regionSortId, interval, obj);
            }
            return ret;

        }
        #endregion





        #endregion
        #endregion

        #region 触发单元配置功能
        /// <summary>
        /// The explicit ISOCD member reads and writes the base list directly, with no extra
        /// handling.
        /// </summary>
        List<int> ISOCD.SettingSOCDNums { get => base.SettingSOCDNums; set => base.SettingSOCDNums = value; }
        #endregion

        #region 灯光页面功能

        /// <summary>
        /// 光效音效同步接口 20210918新增
        /// </summary>
        /// <param name="profile_sel"></param>
        /// <param name="regionSelId"></param>
        /// <param name="asvMode"></param>
        /// <param name="avsSyncedBg"></param>
        void ILedTg.SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
        {
            // Passes all four arguments unchanged to the base implementation.
            base.SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        }

        #region 灯光UC页面初始化调用

        /// <summary>
        /// These explicit ILed properties read and write the same-named base members unchanged, so
        /// anything set through the interface is visible on TgKeyboard.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get => base.VirtualLedEffectFrameFunc; set => base.VirtualLedEffectFrameFunc = value; }
        List<TgLedRegion> ILed.RegionList { get => base.RegionList; set => base.RegionList = value; }
        TgLedRegion ILed.MainRegion => base.MainRegion;
        System.Windows.Media.Imaging.BitmapImage ILed.ImgMask { get => base.ImgMask; set => base.ImgMask = value; }
        System.Windows.Media.Imaging.BitmapImage ILed.ImgLedOff { get => base.ImgLedOff; set => base.ImgLedOff = value; }
        System.Windows.Media.Imaging.BitmapImage ILed.ImgSideMask { get => base.ImgSideMask; set => base.ImgSideMask = value; }
        System.Windows.Media.Imaging.BitmapImage ILed.ImgSideLedOff { get => base.ImgSideLedOff; set => base.ImgSideLedOff = value; }
        System.Windows.Media.Imaging.BitmapImage ILed.ImgReserved { get => base.ImgReserved; set => base.ImgReserved = value; }
        #endregion
        #region 灯光UC中的自定义效果调用
        /// <summary>
        /// The two SetLedEffect overloads differ only by the isRandow flag, and both forward
        /// straight to the matching base overload.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        }
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        }
        #endregion

        #region 灯光UC中的设置函数 初始化调用
        /// <summary>
        /// Profile-based effect setup and brightness changes go straight to the base methods, with
        /// arguments unchanged.
        /// </summary>
        bool ILed.SetLedEffectByProfile(int selectedId)
        {
            return base.SetLedEffectByProfile(selectedId);
        }
        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return base.SetLedBrigtness(profileId, ledId, level);
        }
        #endregion
        #region 灯光UC控制类操作 初始化&切换区域时调用
        /// <summary>
        /// Both id conversions forward to the base. With a single region from GetHardWare, they
        /// have only region 0 to map.
        /// </summary>
        int ILed.RegionIdToSelectedId(byte regionId)
        {
            return base.RegionIdToSelectedId(regionId);
        }
        byte ILed.SelectedIdToRegionId(int selectedId)
        {
            return base.SelectedIdToRegionId(selectedId);
        }
        #endregion
        #endregion
    }
}
