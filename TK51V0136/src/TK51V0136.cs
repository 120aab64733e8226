/*
 * Describes one keyboard model to the host application: its names, images, key outline paths,
 * trigger-travel choices and how it reads its keys, LED regions and profiles over HID. GetHardWare
 * reads the key id list and builds one LED region with a filtered and extended effect list, and
 * GetProfiles then settles on a single profile, loading it from disk storage or device memory and
 * aligning its Mac-mode flag with the keyboard. The MultiLedEffect methods are per-tick renderers:
 * each keeps its progress in region.LedDynamic between calls, treats LedTimer 0 as the first call,
 * writes region.LedFramMatrix and returns whether a frame was produced. The default profile and
 * the raindrop state are static, so all instances share them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BelteTor;
using UsbHidDevice;

namespace BelteTor
{
    /// <summary>
    /// The ILed and ILedTg members at the end of the class are explicit implementations that
    /// forward straight to the base class, so a caller going through the interface and one going
    /// through the class reach the same state.
    /// </summary>
    public class TK51V0136 : TgKeyboard, IBattery, ITgTravel, ISOCD, IMultiTrigger, ILedTg, IMutiKeyAssign, IRTSOCDCoexist
    {
        //单个按键的尺寸
        private const double KEY_WIDTH = 33;
        private const double KEY_WIDTH_L = 34;
        private const double KEY_HEIGHT = 33;
        //按键的上边距
        //只有媒件的高度是43，其它都是33,多出的10像素加到按键的Margin.Top上面
        private const double ROW_MEDIA = 43d;
        //每行按键的上边距
        private const double ROW1 = 72;
        /// <summary>
        /// Past ROW2 the offsets step by 34 or 35 (116, 150, 185, 219, 253), while ROW2 sits 44
        /// below ROW1, one more than ROW_MEDIA.
        /// </summary>
        private const double ROW2 = 116;
        private const double ROW3 = 150;
        private const double ROW4 = 185;
        private const double ROW5 = 219;
        private const double ROW6 = 253;
        /// <summary>
        /// Declared with new, so it hides the inherited member of the same name; the KeyUnitArray
        /// override below returns this field rather than the inherited one.
        /// </summary>
        public new KeyUnit[] _keyUnitArray;
        private HidKeyParameter[] _hidKeyMap;
        /// <summary>
        /// Filled per instance from MatrixRegionTypes(); GetHardWare indexes it by region index to
        /// set each region's LedType, so it needs an entry for every region built there. The
        /// LedRegionType setter can replace the whole list.
        /// </summary>
        private List<byte> _ledRegionType = MatrixRegionTypes();
        /// <summary>
        /// These three fields are handed out unchanged by the MatrixIds, AvsEffect and
        /// BrightnessLevel overrides.
        /// </summary>
        private int[] _matrixIds;
        private LedEffectIndex[] _avsEffect;
        private byte[] _brightnessLevel;
        private readonly List<byte[]> _waveLevelList;
        private readonly List<byte[]> _waterfallList;
        /// <summary>
        /// Seven opaque colours that act as the default palette whenever the profile gives no
        /// colours: the static frame picks by column / 3, starlit and reactive pick at random, the
        /// running light rotates through them, and light wave, rainbow and steady stream use the
        /// whole set.
        /// </summary>
        private static Color[] _staticColors = new Color[] { Color.FromArgb(0xFF, 0xFF, 0x00, 0x00), Color.FromArgb(0xFF, 0xFF, 0x80, 0x00), Color.FromArgb(0xFF, 0xFF, 0xFF, 0x00), Color.FromArgb(0xFF, 0x00, 0xFF, 0x00), Color.FromArgb(0xFF, 0xFF, 0x00, 0x80), Color.FromArgb(0xFF, 0x80, 0x00, 0x80), Color.FromArgb(0xFF, 0x80, 0x00, 0xFF) };
        /// <summary>
        /// Eight opaque colours used only by the breathing effect, which picks one at random per
        /// cycle when the profile has no colours.
        /// </summary>
        private static Color[] _loopColors = new Color[] { Color.FromArgb(0xFF, 0xFF, 0x00, 0x00), Color.FromArgb(0xFF, 0xFF, 0xFF, 0x00), Color.FromArgb(0xFF, 0xA7, 0xF4, 0x32), Color.FromArgb(0xFF, 0x00, 0xFF, 0x00), Color.FromArgb(0xFF, 0x00, 0xFF, 0xFF), Color.FromArgb(0xFF, 0x00, 0x00, 0xFF), Color.FromArgb(0xFF, 0xFF, 0x00, 0xFF), Color.FromArgb(0xFF, 0x80, 0xFF, 0xFF) };
        /// <summary>
        /// Position of the next _staticColors entry for the running light. It is an instance field,
        /// so every region of one keyboard shares a single rotation, and it stays between 0 and 6.
        /// </summary>
        private int _loopIndex_Run = 0;
        /// <summary>
        /// Static initialisers run in the order written, so Assembly must stay above s_version and
        /// s_profileDefault, which both read it.
        /// </summary>
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (((s_version.Major << 24) | (s_version.Minor << 16)) | (s_version.Build << 8)) | s_version.Revision;
        /// <summary>
        /// Set by the reactive effect on its first call (true when the profile has no colours) and
        /// read on later calls to decide whether each key press takes a fresh random colour.
        /// </summary>
        private bool isRandom = false;
        /// <summary>
        /// Built once for the class; CreateProfile copies its function parameters into every new
        /// profile, and GetProfiles compares stored profiles' button counts against it.
        /// </summary>
        private static ProfileBase s_profileDefault =
                new TgLedKeyboardProfile(Assembly);
        /// <summary>
        /// The raindrop state is shared across instances because these fields are static; it is
        /// sized for 10 drops.
        /// </summary>
        private static LedInterface.RaindropInfo[] s_randropInfo = new LedInterface.RaindropInfo[10];
        /// <summary>
        /// Carried by ref through RaindropRun and RaindropTrigger, so every raindrop call continues
        /// from the value the previous call left, across all instances.
        /// </summary>
        private static int s_raindropTempId = 0;
        /// <summary>
        /// Set on the steady stream's first call: true when the profile has no colours, which makes
        /// every later step use the whole _staticColors palette.
        /// </summary>
        private bool random = false;

        /// <summary>
        /// ProductName and FwProductName return the same text.
        /// </summary>
        public override string ProductName => "A98 RT";
        public override string FwProductName => "A98 RT";
        public override int SwVersion => s_swVersion;
        /// <summary>
        /// The setter writes the static field, so replacing the default profile changes it for
        /// every instance of this class.
        /// </summary>
        public override ProfileBase ProfileDefalut { get => s_profileDefault; set => s_profileDefault = value; }
        public override bool IsSuportWinLock => true;

        /// <summary>
        /// Both constructors pass the same two identifiers to TgKeyboard; the second also hands
        /// over an existing device object.
        /// </summary>
        public TK51V0136() : base(0x260D, 0x0136) { }

        public TK51V0136(object deviceObject) : base(0x260D, 0x0136, deviceObject) { }

        /// <summary>
        /// Sets the images and feature values that the rest of the class relies on; TriggerTravel
        /// is only filled here.
        /// </summary>
        protected override void Initialize()
        {
            // ProductImage, ImgLedOff and ImgTravel load the same picture; only ImgMask comes from
            // a separate file. Each call creates new BitmapImage objects.
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK51V0136;component/Images/TK51V.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK51V0136;component/Images/TK51V.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK51V0136;component/Images/TK51V_Mask.png"));
            ImgTravel = new BitmapImage(new Uri("pack://application:,,,/TK51V0136;component/Images/TK51V.png"));

            IsSupportNotification = true;

            // These are the trigger travel values this device offers.
            TriggerTravel = new List<double>() { 1.2, 2.00 };
        }

        /// <summary>
        /// The new profile starts from the shared default's function parameters, so a change made
        /// through the ProfileDefalut setter shows up in every profile created after it.
        /// </summary>
        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            var profile = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            profile.CopyFunctionParam(s_profileDefault);
            return profile;
        }
        /// <summary>
        /// Builds a new TgLedKeyboardProfile from the given one instead of returning the same
        /// object.
        /// </summary>
        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TgLedKeyboardProfile(profile);
        }

        public override KeyUnit[] KeyUnitArray => _keyUnitArray;

        public override HidKeyParameter[] HidKeyMap => _hidKeyMap;

        public override List<byte> LedRegionType { get => _ledRegionType; set => _ledRegionType = value; }

        public override int[] MatrixIds => _matrixIds;

        /// <summary>
        /// Each row must hold 18 outline paths, and "M0,0 … z" marks an empty slot. The paths are
        /// indexed by matrix row and column, so the order must match the device's LED matrix.
        /// </summary>
        public override List<string[,]> LedPathData
        {
            // A fresh list and array are built on every read, so each caller gets its own copy to
            // change, at the cost of an allocation per access.
            get
            {
                List<string[,]> pathData = new List<string[,]>();
                // Six rows of 18 slots. Each real slot is a closed four-point rectangle in WPF
                // path syntax: "M25,111 L25,148 L61,148 L61,111 z" spans x 25 to 61 and y 111 to
                // 148. Some entries are taller, such as the last real one of Row3 (y 196 to 271),
                // so one slot can outline a key that covers two rows.
                pathData.Add
                    (new string[,]
                    {
                // Row0
                {
                @"M25,111 L25,148 L61,148 L61,111 z", @"M98,111 L98,148 L135,148 L135,111 z",
                @"M135,111 L135,148 L173,148 L173,111 z", @"M173,111 L173,148 L210,148 L210,111 z",
                @"M210,111 L210,148 L247,148 L247,111 z", @"M267,111 L267,148 L305,148 L305,111 z",
                @"M305,111 L305,148 L342,148 L342,111 z", @"M342,111 L342,148 L380,148 L380,111 z",
                @"M380,111 L380,148 L417,148 L417,111 z", @"M437,111 L437,148 L474,148 L474,111 z",
                @"M474,111 L474,148 L512,148 L512,111 z", @"M512,111 L512,148 L549,148 L549,111 z",
                @"M549,111 L549,148 L586,148 L586,111 z", @"M606.5,111 L606.5,148 L644,148 L644,111 z",
                @"M644,111 L644,148 L681,148 L681,111 z", @"M681,111 L681,148 L718,148 L718,111 z",
                @"M718,111 L718,148 L756,148 L756,111 z", @"M0,0 L0,0 L0,0 L0,0 z" },
                // Row1
                {
                @"M25,159 L25,195.5 L61,195.5 L61,159 z", @"M62,159 L62,195.5 L99,195.5 L99,159 z",
                @"M99.5,159 L99.5,195.5 L136,195.5 L136,159 z", @"M137,159 L137,195.5 L174,195.5 L174,159 z",
                @"M174,159 L174,195.5 L211,195.5 L211,159 z", @"M212,159 L212,195.5 L249,195.5 L249,159 z",
                @"M249,159 L249,195.5 L286,195.5 L286,159 z", @"M287,159 L287,195.5 L324,195.5 L324,159 z",
                @"M324.5,159 L324.5,195.5 L362,195.5 L362,159 z", @"M362,159 L362,195.5 L399,195.5 L399,159 z",
                @"M399,159 L399,195.5 L436.5,195.5 L436.5,159 z", @"M437,159 L437,195.5 L474,195.5 L474,159 z",
                @"M474.5,159 L474.5,195.5 L511.5,195.5 L511.5,159 z", @"M512,159 L512,195.5 L586,195.5 L586,159 z",
                @"M606.5,159 L606.5,195.5 L644,195.5 L644,159 z", @"M644,159 L644,195.5 L681,195.5 L681,159 z",
                @"M681,159 L681,195.5 L718,195.5 L718,159 z", @"M718,159 L718,195.5 L756,195.5 L756,159 z" },
                // Row2
                {
                @"M25,196 L25,233 L80.5,233 L80.5,196 z", @"M81,196 L81,233 L118,233 L118,196 z",
                @"M118,196 L118,233 L155,233 L155,196 z", @"M155.5,196 L155.5,233 L192.5,233 L192.5,196 z",
                @"M193,196 L193,233 L230,233 L230,196 z", @"M230.5,196 L230.5,233 L267.5,233 L267.5,196 z",
                @"M268,196 L268,233 L305,233 L305,196 z", @"M305.5,196 L305.5,233 L342.5,233 L342.5,196 z",
                @"M343,196 L343,233 L380,233 L380,196 z", @"M380.5,196 L380.5,233 L417.5,233 L417.5,196 z",
                @"M418,196 L418,233 L455,233 L455,196 z", @"M455.5,196 L455.5,233 L494.5,233 L494.5,196 z",
                @"M495,196 L495,233 L542,233 L542,196 z", @"M542.5,196 L542.5,233 L586,233 L586,196 z",
                @"M606.5,196 L606.5,233 L644,233 L644,196 z", @"M644,196 L644,233 L681,233 L681,196 z",
                @"M681,196 L681,233 L718,233 L718,196 z", @"M0,0 L0,0 L0,0 L0,0 z" },
                // Row3
                {
                @"M25,234 L25,270.5 L89.5,270.5 L89.5,234 z", @"M90,234 L90,270.5 L127,270.5 L127,234 z",
                @"M127.5,234 L127.5,270.5 L164.5,270.5 L164.5,234 z", @"M165,234 L165,270.5 L202,270.5 L202,234 z",
                @"M202.5,234 L202.5,270.5 L239.5,270.5 L239.5,234 z", @"M240,234 L240,270.5 L277,270.5 L277,234 z",
                @"M277.5,234 L277.5,270.5 L314.5,270.5 L314.5,234 z", @"M315,234 L315,270.5 L352,270.5 L352,234 z",
                @"M352.5,234 L352.5,270.5 L389.5,270.5 L389.5,234 z", @"M390,234 L390,270.5 L427,270.5 L427,234 z",
                @"M427.5,234 L427.5,270.5 L464.5,270.5 L464.5,234 z", @"M465,234 L465,270.5 L502,270.5 L502,234 z",
                @"M502.5,234 L502.5,270.5 L586,270.5 L586,234 z", @"M606.5,234 L606.5,270.5 L644,270.5 L644,234 z",
                @"M644,234 L644,270.5 L681,270.5 L681,234 z", @"M681,234 L681,270.5 L718,270.5 L718,234 z",
                @"M718,196 L718,271 L756,271 L756,196 z", @"M0,0 L0,0 L0,0 L0,0 z" },
                // Row4
                {
                @"M25,271 L25,308 L108,308 L108,271 z", @"M108.5,271 L108.5,308 L145.5,308 L145.5,271 z",
                @"M146,271 L146,308 L183,308 L183,271 z", @"M183.5,271 L183.5,308 L220.5,308 L220.5,271 z",
                @"M221,271 L221,308 L258,308 L258,271 z", @"M258.5,271 L258.5,308 L295.5,308 L295.5,271 z",
                @"M296,271 L296,308 L333,308 L333,271 z", @"M333.5,271 L333.5,308 L370.5,308 L370.5,271 z",
                @"M371,271 L371,308 L408,308 L408,271 z", @"M408.5,271 L408.5,308 L445.5,308 L445.5,271 z",
                @"M446,271 L446,308 L483,308 L483,271 z", @"M483.5,271 L483.5,308 L549,308 L549,271 z",
                @"M559,280.5 L559,317.5 L596,317.5 L596,280.5 z", @"M606,271 L606,308 L643,308 L643,271 z",
                @"M644,271 L644,308 L681,308 L681,271 z", @"M681,271 L681,308 L718,308 L718,271 z",
                @"M0,0 L0,0 L0,0 L0,0 z", @"M0,0 L0,0 L0,0 L0,0 z" },
                // Row5
                {
                @"M25,308.5 L25,345.5 L70.5,345.5 L70.5,308.5 z", @"M71.5,308.5 L71.5,345.5 L117.5,345.5 L117.5,308.5 z",
                @"M118.5,308.5 L118.5,345.5 L164.5,345.5 L164.5,308.5 z", @"M165.5,308.5 L165.5,345.5 L398.5,345.5 L398.5,308.5 z",
                @"M399.5,308.5 L399.5,345.5 L445.5,345.5 L445.5,308.5 z", @"M446.5,308.5 L446.5,345.5 L492.5,345.5 L492.5,308.5 z",
                @"M522,318 L522,355 L558.5,355 L558.5,318 z", @"M559,318 L559,355 L596,355 L596,318 z",
                @"M597,318 L597,355 L633,355 L633,318 z", @"M644,308.5 L644,345.5 L680.5,345.5 L680.5,308.5 z",
                @"M681,308.5 L681,345.5 L718,345.5 L718,308.5 z", @"M718.5,271 L718.5,345.5 L756,345.5 L756,271 z",
                @"M0,0 L0,0 L0,0 L0,0 z", @"M0,0 L0,0 L0,0 L0,0 z", @"M0,0 L0,0 L0,0 L0,0 z", @"M0,0 L0,0 L0,0 L0,0 z", @"M0,0 L0,0 L0,0 L0,0 z", @"M0,0 L0,0 L0,0 L0,0 z" },
                    });

                // The list always holds exactly one array.
                return pathData;
            }
        }

        public override LedEffectIndex[] AvsEffect => _avsEffect;

        public override byte[] BrightnessLevel => _brightnessLevel;


        public override List<byte[]> WaveLevelList => _waveLevelList;

        public override List<byte[]> WaterfalllList => _waterfallList;

        public double MinSleepTime => 3;

        public double MaxSleepTime => 30;

        #region UIEffect

        /// <summary>
        /// The frame is painted only on the call where LedTimer is 0; the later calls leave
        /// LedFramMatrix as it is and only advance the timer that decides the return value.
        /// </summary>
        public override bool MultiLedEffectStatic(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            bool flag = false;
            // This buffer is used only by the default-palette branch; the user-colour branch
            // writes the matrix directly.
            Color[] color = new Color[region.MatrixX * region.MatrixY];
            if (region.LedDynamic.LedTimer == 0)
            {
                if (ledParam.ColorList.Count == 0)
                {
                    for (int i = 0; i < region.MatrixY; i++)
                    {
                        for (int j = 0; j < region.MatrixX; j++)
                        {
                            // Default palette with no user colours: the colour changes every 3
                            // rows, so _staticColors (7 entries) covers up to 21 values of i; i/3
                            // must stay below 7. The buffer is laid out column by column (i +
                            // j*MatrixY) and read back below as i*MatrixY + j.
                            color[i + j * region.MatrixY] = _staticColors[i / 3];
                        }
                    }
                    // Traced through both loops, LedFramMatrix[x, y] ends up as _staticColors[y /
                    // 3], so the colour changes along the second index: y = 7 gives 7 / 3 = 2, the
                    // third palette entry, whatever x is.
                    for (int i = 0; i < region.MatrixX; i++)
                    {
                        for (int j = 0; j < region.MatrixY; j++)
                        {
                            region.LedFramMatrix[i, j] = color[i * region.MatrixY + j];
                        }
                    }
                }
                else
                {
                    // Only the first user colour is used, and it is kept in StaticParam.Colour as
                    // well as being written to every LED.
                    region.LedDynamic.StaticParam.Colour = LedInterface.DataToColorArray(ledParam.ColorList)[0];
                    for (int i = 0; i < region.MatrixX; i++)
                    {
                        for (int j = 0; j < region.MatrixY; j++)
                        {
                            region.LedFramMatrix[i, j] = region.LedDynamic.StaticParam.Colour;
                        }
                    }
                }
            }

            // The static frame is reported as changed on timer ticks 10, 20, 30 and 40; after that
            // the timer stops at 41 and the method returns false.
            if (region.LedDynamic.LedTimer <= 40)
            {
                region.LedDynamic.LedTimer++;
                if (region.LedDynamic.LedTimer % 10 == 0)
                {
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Breathing advances by the scaled interval on every call and always returns true. The
        /// colour is chosen only when stage 0 begins with LedTimer at 0, which is the first call
        /// and each point where stage 4 finishes, so the colour changes once per full cycle.
        /// </summary>
        public override bool MultiLedEffectBreathing(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            if (region.LedDynamic.BreathingParam.Stage == 0 && region.LedDynamic.LedTimer == 0)
            {
                if (ledParam.ColorList.Count == 0)
                {
                    region.LedDynamic.BreathingParam.Colour = LedInterface.GetRandColor(_loopColors);
                }
                else
                {
                    region.LedDynamic.BreathingParam.Colour = TgDevice.GetOneColorByProfile(ledParam, ref region.LedDynamic.TimeCount);
                }
            }
            //	动态效果时间间隔
            if (ledParam.Speed == LedSpeed.Slow)
            {
                // Slow adds two thirds of the interval and Fast adds one and a half times it: with
                // interval 30, slow adds 20, fast adds 45 and normal adds 30, so stage 1's 1500
                // takes 75, about 34 or 50 calls.
                region.LedDynamic.LedTimer += (int)(interval * 2 / 3.0);
            }
            else if (ledParam.Speed == LedSpeed.Fast)
            {
                region.LedDynamic.LedTimer += (int)(interval * 3 / 2.0);
            }
            else
            {
                region.LedDynamic.LedTimer += interval;
            }
            // The breathing cycle has five stages: stage 0 stays dark for 1500, stage 1 rises over
            // 1500, stage 2 holds full brightness for 200, stage 3 falls along (2000 - t)/2000
            // until t reaches 1900 (opacity about 0.05), and stage 4 fades by 0.01 per call down
            // to 0.
            if (region.LedDynamic.BreathingParam.Stage == 0)
            {
                if (region.LedDynamic.LedTimer >= 1500)
                {
                    region.LedDynamic.LedTimer = 0;
                    region.LedDynamic.BreathingParam.Stage = 1;
                }
            }
            else if (region.LedDynamic.BreathingParam.Stage == 1)
            {
                // Opacity follows the accumulated time linearly, so LedTimer 750 gives 0.5. The
                // stage switch then sets exactly 1 in case the last step overshot.
                region.LedDynamic.BreathingParam.Opacity = region.LedDynamic.LedTimer / 1500.0;//亮灭的幅度
                if (region.LedDynamic.LedTimer >= 1500)
                {
                    region.LedDynamic.LedTimer = 0;
                    region.LedDynamic.BreathingParam.Stage = 2;
                    region.LedDynamic.BreathingParam.Opacity = 1;
                }
            }
            else if (region.LedDynamic.BreathingParam.Stage == 2)
            {
                if (region.LedDynamic.LedTimer >= 200)
                {
                    region.LedDynamic.LedTimer = 0;
                    region.LedDynamic.BreathingParam.Stage = 3;
                }
            }
            else if (region.LedDynamic.BreathingParam.Stage == 3)
            {
                // The fall starts just under 1 (LedTimer holds one step already) and reaches 0.5
                // at 1000.
                region.LedDynamic.BreathingParam.Opacity = (2000 - region.LedDynamic.LedTimer) / 2000.0;
                if (region.LedDynamic.LedTimer >= 1900)
                {
                    region.LedDynamic.LedTimer = 0;
                    region.LedDynamic.BreathingParam.Stage = 4;
                }
            }
            else if (region.LedDynamic.BreathingParam.Stage == 4)
            {
                // Stage 4 is counted in calls, not time: from about 0.05 it takes about five
                // calls, whatever the speed.
                region.LedDynamic.BreathingParam.Opacity -= 0.01;
                if (region.LedDynamic.BreathingParam.Opacity <= 0)
                {
                    region.LedDynamic.LedTimer = 0;
                    region.LedDynamic.BreathingParam.Stage = 0;
                    region.LedDynamic.BreathingParam.Opacity = 0;
                }
            }

            for (int i = 0; i < region.MatrixX; i++)
            {
                for (int j = 0; j < region.MatrixY; j++)
                {
                    // Each channel is scaled by the opacity and truncated to a byte, so R 255 at
                    // opacity 0.5 becomes 127. Alpha is not touched and keeps whatever the matrix
                    // already holds.
                    region.LedFramMatrix[i, j].R = (byte)(region.LedDynamic.BreathingParam.Colour.R * (float)region.LedDynamic.BreathingParam.Opacity);
                    region.LedFramMatrix[i, j].G = (byte)(region.LedDynamic.BreathingParam.Colour.G * (float)region.LedDynamic.BreathingParam.Opacity);
                    region.LedFramMatrix[i, j].B = (byte)(region.LedDynamic.BreathingParam.Colour.B * (float)region.LedDynamic.BreathingParam.Opacity);
                }
            }

            return true;
        }

        /// <summary>
        /// Starlit draws only on every mod-th call; on the other calls it returns false and changes
        /// nothing.
        /// </summary>
        public override bool MultiLedEffectStarlit(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            // The cast works because the class implements ILedTg; it is needed to read
            // MaxStarlitCount and is used only for that here.
            ILedTg tgDevice = this as ILedTg;
            region.LedDynamic.LedTimer++;
            int mod;
            // Speed 0 uses a modulus of 2; otherwise it is 4 - Speed, so a higher speed value
            // draws a frame on more of the calls.
            if (ledParam.Speed == 0)
            {
                mod = 2;
            }
            else
            {
                // With Speed 1 the modulus is 3: LedTimer goes 1, 2, 3, and the third call resets
                // it and draws, so one frame in three.
                mod = 4 - ledParam.Speed;
            }
            if (region.LedDynamic.LedTimer >= mod)
            {
                region.LedDynamic.LedTimer = 0;
            }
            else
            {
                return false;
            }
            // Only one finished star (Step -1) is removed per call; the break is needed because
            // removing from the list during foreach would throw on the next iteration.
            foreach (LedStarlitParam led in region.LedDynamic.StarlitParams)
            {
                if (led.Step == -1)
                {
                    region.LedDynamic.StarlitParams.Remove(led);
                    break;
                }
            }
            // A new star is added only while the count is below MaxStarlitCount, and at most one
            // per call.
            if (region.LedDynamic.StarlitParams.Count < tgDevice.MaxStarlitCount)
            {
                // The row is drawn from MatrixX and the column from MatrixY, and the % keeps both
                // inside the matrix whatever Next returns.
                System.Random rand = new System.Random();

                int row = rand.Next(0, 10000) % region.MatrixX;
                int col = rand.Next(0, 10000) % region.MatrixY;
                // This gives an opacity step between 0.05 and 0.1 per frame, and the peak opacity
                // falls between about 0.48 and 0.95.
                double interval = rand.Next(500, 1000) / 10000.0;
                double maxOpacity = rand.Next(128, 255) / 255.0 * 0.95;
                Color color = new Color();
                if (ledParam.ColorList.Count == 0)
                {
                    color = LedInterface.GetRandColor(_staticColors);
                }
                else
                {
                    List<Color> colors = LedInterface.DataToColorArray(ledParam.ColorList);
                    if (colors.Count > 0)
                    {
                        color = LedInterface.GetRandColor(colors.ToArray());
                    }
                }
                region.LedDynamic.StarlitParams.Add(new LedStarlitParam(row, col, interval, maxOpacity, color));
            }

            // Every star is drawn with its current opacity before that opacity advances, so the
            // frame shows the state of the previous step. Stars on the same LED overwrite each
            // other, and the last in the list wins.
            foreach (LedStarlitParam led in region.LedDynamic.StarlitParams)
            {
                region.LedFramMatrix[led.Row, led.Col].R = (byte)(led.Colour.R * led.Opacity);
                region.LedFramMatrix[led.Row, led.Col].G = (byte)(led.Colour.G * led.Opacity);
                region.LedFramMatrix[led.Row, led.Col].B = (byte)(led.Colour.B * led.Opacity);

                if (led.Step == 0)
                {
                    // With an Interval of 0.05 and a MaxOpacity of 0.5, the star takes about ten
                    // frames to rise and about ten to fall, spends one frame at step 2, and is
                    // then marked -1 for removal on a later call.
                    led.Opacity += led.Interval;
                    if (led.Opacity >= led.MaxOpacity)
                    {
                        led.Opacity = led.MaxOpacity;
                        led.Step = 1;
                    }
                }
                else if (led.Step == 1)
                {
                    led.Opacity -= led.Interval;
                    if (led.Opacity <= 0.0)
                    {
                        led.Opacity = 0.0;
                        led.Step = 2;
                    }
                }
                else if (led.Step == 2)
                {
                    led.Step = -1;
                }
            }

            return true;
        }

        /// <summary>
        /// The running light lights a short trail that moves one position per drawn frame, fading
        /// toward its tail, and blanks every other LED.
        /// </summary>
        public override bool MultiLedEffectKeyboardRunningLight(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            // LedTimer here only marks the first call: it becomes 1 and is not advanced further in
            // this method.
            if (region.LedDynamic.LedTimer == 0)
            {
                region.LedDynamic.RuninglightParam.FirstId = 0;
                region.LedDynamic.LedTimer++;
            }

            // FirstId returns to 0 at the start of each pass, so a new colour is taken for every
            // pass, from the rotating palette or from the profile.
            if (region.LedDynamic.RuninglightParam.FirstId == 0)
            {
                if (ledParam.ColorList.Count == 0)
                {
                    region.LedDynamic.RuninglightParam.Colour = _staticColors[_loopIndex_Run];
                    _loopIndex_Run++;
                    // This wraps the colour index; the wrap value _loopIndex_Run - Length
                    // comes out as 0, so every round starts again from the first colour.
                    _loopIndex_Run = _loopIndex_Run > _staticColors.Length - 1
                        ? _loopIndex_Run - _staticColors.Length
                        : _loopIndex_Run;
                }
                else
                {
                    region.LedDynamic.RuninglightParam.Colour = TgDevice
                        .GetOneColorByProfile(ledParam, ref region.LedDynamic.TimeCount);
                }
            }

            int baseInterval;

            if (ledParam.Speed == LedSpeed.Slow)//	慢
            {
                baseInterval = 80;
            }
            else if (ledParam.Speed == LedSpeed.Fast)//	快
            {
                baseInterval = 40;
            }
            else
            {
                baseInterval = 60;
            }

            // Flag gathers the caller's interval across calls, so slower speeds need more calls
            // before a frame is drawn.
            region.LedDynamic.RuninglightParam.Flag += interval;

            // A frame is drawn only once the accumulated time reaches baseInterval (80, 60 or 40
            // for slow, normal or fast); otherwise the call returns false with no change.
            if (region.LedDynamic.RuninglightParam.Flag >= baseInterval)
            {
                while (region.LedDynamic.RuninglightParam.Flag >= interval)
                {
                    region.LedDynamic.RuninglightParam.Flag -= baseInterval;
                }
            }
            else
            {
                return false;
            }

            // Entries that the loop below does not set stay 0.
            int[] ids = new int[region.LedDynamic.RuninglightParam.Count];
            for (int i = 0; i < region.LedDynamic.RuninglightParam.Count; i++)
            {
                // The trail spans positions FirstId down to FirstId - Count + 1. Positions past
                // the end are clamped to the last id, and negative positions stay at 0 in ids.
                if (region.LedDynamic.RuninglightParam.FirstId - i >= region.MatrixX * region.MatrixY)
                {
                    ids[i] = region.LedDynamic.RuninglightParam.Ids[region.MatrixX * region.MatrixY - 1];
                }
                else if (region.LedDynamic.RuninglightParam.FirstId - i >= 0)
                {
                    // Ids maps a trail position to a matrix index in row-major order (i * MatrixY
                    // + j), so the path the light follows comes from that table and not from the
                    // loops here.
                    ids[i] = region.LedDynamic.RuninglightParam.Ids[region.LedDynamic.RuninglightParam.FirstId - i];
                }
            }

            double count = region.LedDynamic.RuninglightParam.Count;
            int id = 0;
            // id counts LEDs row by row to match those indices: with MatrixY 18, LED [1, 2] has id
            // 20.
            for (int i = 0; i < region.MatrixX; i++)
            {
                for (int j = 0; j < region.MatrixY; j++)
                {
                    int indexOf = System.Array.IndexOf(ids, id);
                    if (indexOf >= 0)
                    {
                        // Trail brightness falls off in a straight line: the head (indexOf 0) is
                        // at full colour and entry k is at (Count - k)/Count. For example, with
                        // Count 4 the steps are 100%, 75%, 50% and 25%.
                        int r = (int)(region.LedDynamic.RuninglightParam.Colour.R * (count - indexOf) / count);
                        region.LedFramMatrix[i, j].R = (byte)(r > 255 ? 255 : r);
                        r = (int)(region.LedDynamic.RuninglightParam.Colour.G * (count - indexOf) / count);
                        region.LedFramMatrix[i, j].G = (byte)(r > 255 ? 255 : r);
                        r = (int)(region.LedDynamic.RuninglightParam.Colour.B * (count - indexOf) / count);
                        region.LedFramMatrix[i, j].B = (byte)(r > 255 ? 255 : r);
                    }
                    else
                    {
                        // LEDs outside the trail are set to black, which wipes the trail's
                        // previous position.
                        region.LedFramMatrix[i, j] = System.Windows.Media.Color.FromRgb(0, 0, 0);
                    }

                    id++;
                }
            }

            // Taking a matrix of 108 LEDs and a Count of 4 as an example, FirstId runs from 0 to
            // 111 and then starts over at 0.
            region.LedDynamic.RuninglightParam.FirstId++;
            // The head runs Count steps past the last LED so the tail can leave the matrix before
            // the trail starts again from 0.
            if (region.LedDynamic.RuninglightParam.FirstId >= region.MatrixX * region.MatrixY + region.LedDynamic.RuninglightParam.Count)
            {
                region.LedDynamic.RuninglightParam.FirstId = 0;
            }

            return true;
        }

        /// <summary>
        /// Reactive lights keys whose entries in ReactiveParams have been given a step outside this
        /// method, then fades them. The first call only sets the colour mode and returns true.
        /// </summary>
        public override bool MultiLedEffectKeyboardReactive(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            Color color = new Color();
            if (region.LedDynamic.LedTimer == 0)
            {
                region.LedDynamic.LedTimer++;
                if (ledParam.ColorList.Count == 0)
                {
                    isRandom = true;
                }
                else
                {
                    isRandom = false;
                    List<Color> cc = LedInterface.DataToColorArray(ledParam.ColorList);
                    if (cc.Count > 0)
                    {
                        color = LedInterface.GetRandColor(cc.ToArray());
                    }
                    // In user-colour mode one colour is drawn from the user's list and given to
                    // every key, so all presses share it until the effect restarts.
                    foreach (LedReactiveParam led in region.LedDynamic.ReactiveParams)
                    {
                        led.Colour = color;
                    }
                }
            }
            else
            {
                // The fade step sets how many calls a key needs to go dark: 0.05 takes 20 calls
                // from full brightness, 0.07 takes 15 and 0.025 takes 40.
                double fadeStep;
                if (ledParam.Speed == LedSpeed.Slow)
                {
                    fadeStep = 0.025;
                }
                else if (ledParam.Speed == LedSpeed.Fast)
                {
                    fadeStep = 0.07;
                }
                else
                {
                    fadeStep = 0.05;
                }
                bool isEffective = false;
                int cnt = 0;
                foreach (LedReactiveParam led in region.LedDynamic.ReactiveParams)
                {
                    // Reactive step codes: -1 is idle, and any value below -1 (the -2 set after a
                    // fade ends) is skipped but still advances cnt, so the row and column stay in
                    // line with the list index.
                    if (led.Step != -1)
                    {
                        if (led.Step < -1)
                        {
                            cnt++;
                            continue;
                        }
                        else
                        {
                            isEffective = true;
                            // The list index maps to row-major coordinates: with MatrixY 18, entry
                            // 20 is row 1, column 2.
                            int row = cnt / region.MatrixY;
                            int col = cnt % region.MatrixY;
                            // The key is drawn with the opacity it had before this call's step, so
                            // a freshly pressed key shows its old opacity for one frame.
                            region.LedFramMatrix[row, col].R =
                                (byte)(led.Colour.R * (float)led.Opacity);
                            region.LedFramMatrix[row, col].G =
                                (byte)(led.Colour.G * (float)led.Opacity);
                            region.LedFramMatrix[row, col].B =
                                (byte)(led.Colour.B * (float)led.Opacity);
                            if (led.Step == 0)
                            {
                                // With no user colour, each key press takes a new random colour
                                // from the palette the moment it is triggered.
                                if (isRandom)
                                {
                                    color = LedInterface.GetRandColor(_staticColors);
                                    led.Colour = color;
                                }
                                led.Opacity = 1;
                                led.Step = 1;
                            }
                            else if (led.Step == 1)
                            {
                                // Step 1 keeps the key at full brightness, since adding 0.5 is
                                // clamped back to 1; this method never moves a key from step 1 to
                                // step 2.
                                led.Opacity += 0.5;
                                if (led.Opacity >= 1)
                                {
                                    led.Opacity = 1.0;
                                }
                            }
                            else if (led.Step == 2)
                            {
                                led.Opacity -= fadeStep;
                                if (led.Opacity <= 0.0)
                                {
                                    led.Opacity = 0.0;
                                    led.Step = 3;
                                }
                            }
                            else if (led.Step == 3)
                            {
                                led.Opacity = 0;
                                led.Step = -2;
                            }
                        }
                    }
                    cnt++;
                }

                // Returns false when no key is lit or fading, so the caller can skip redrawing.
                if (isEffective == false)
                {
                    return isEffective;
                }
            }
            // Reached on the first call and whenever any key is lit or fading.
            return true;
        }

        /// <summary>
        /// Raindrop advances all drops every call, starts a new drop at each key that has been
        /// marked as pressed, and always returns true.
        /// </summary>
        public override bool MultiLedEffectRaindrop(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            ILedTg tgDevice = this as ILedTg;
            int cnt = 0;
            // Every raindrop colour slot uses the first user colour; with none, the device's
            // per-region raindrop table is used.
            Color[] cl = new Color[tgDevice.RaindropColorTabel[region.ID].Length];
            // A new buffer is built each call and fully copied over LedFramMatrix at the end, so
            // LEDs that no drop paints come out at the default Color value.
            Color[] ca = new Color[region.MatrixX * region.MatrixY];
            if (ledParam.ColorList.Count == 0)
            {
                // The table's own array takes the place of the one allocated above and is passed
                // on as is, not copied.
                cl = tgDevice.RaindropColorTabel[region.ID];
            }
            else
            {
                for (int i = 0; i < cl.Length; i++)
                {
                    // The user colour list is converted again for every slot, and only its first
                    // colour is kept.
                    cl[i] = LedInterface.DataToColorArray(ledParam.ColorList)[0];
                }
            }
            // The raindrop state lives in static fields, so it is shared by every instance and
            // every region of this class.
            LedInterface.RaindropRun(ref s_randropInfo, ref ca, cl, (int)region.MatrixX, (int)region.MatrixY, ref s_raindropTempId);

            foreach (LedRaindropParam led in region.LedDynamic.RaindropParams)
            {
                // Each pressed key (Step not -1) starts one drop at its own row and column, then
                // is marked consumed so it fires only once.
                if (led.Step != -1)
                {
                    int row = cnt / region.MatrixY;
                    int col = cnt % region.MatrixY;
                    // The shared id goes in through led.ColorId and comes back out, so drops
                    // started in one call get successive ids.
                    led.ColorId = s_raindropTempId;
                    LedInterface.RaindropTrigger(ref s_randropInfo, ref ca, cl, row, col, (int)region.MatrixX, (int)region.MatrixY, ref led.ColorId);
                    s_raindropTempId = led.ColorId;
                    led.Step = -1;
                }
                cnt++;
            }

            for (int i = 0; i < region.MatrixX; i++)
            {
                for (int j = 0; j < region.MatrixY; j++)
                {
                    // The buffer is read in row-major order, the same layout the row and column
                    // above are computed in.
                    region.LedFramMatrix[i, j] = ca[i * region.MatrixY + j];
                }
            }
            return true;
        }

        /// <summary>
        /// Light wave scales the interval by speed, accumulates it in LedTimer and steps the wave
        /// only past 80; it returns true even on calls that draw nothing.
        /// </summary>
        public override bool MultiLedEffectLightWave(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            if (region.LedDynamic.LedTimer == 0)
            {
                // The list is converted even when empty, but colorList[0] is read only in the
                // branch where the profile has colours.
                List<Color> colorList = LedInterface.DataToColorArray(ledParam.ColorList);
                if (ledParam.ColorList.Count == 0)
                {
                    region.LedDynamic.LightWaveParam.RandColor = new Color[_staticColors.Length];
                    // Array.Copy gives the region its own palette, so changes to RandColor do not
                    // reach the static _staticColors.
                    System.Array.Copy(_staticColors, region.LedDynamic.LightWaveParam.RandColor, _staticColors.Length);
                }
                else
                {
                    region.LedDynamic.LightWaveParam.RandColor = new[] { colorList[0] };
                }

                region.LedDynamic.LedTimer++;
            }

            int baseInterval;
            // Fast multiplies the step by 2 (4/2), while the breathing effect uses 3/2; slow is
            // two thirds of the interval.
            if (ledParam.Speed == LedSpeed.Slow)//	慢
            {
                baseInterval = (int)(interval * 2 / 3.0);
            }
            else if (ledParam.Speed == LedSpeed.Fast)//	快
            {
                baseInterval = (int)(interval * 4 / 2.0);
            }
            else
            {
                baseInterval = interval;
            }

            // Worked at normal speed with interval 30: the first call leaves 1 + 30 = 31, then 61,
            // then 91, which passes 80 and leaves 11 for the next round.
            region.LedDynamic.LedTimer += baseInterval;

            // A wave frame advances once the accumulated time passes 80, and the remainder carries
            // into the next call.
            if (region.LedDynamic.LedTimer > 80)
            {
                ILedTg tgDevice = this as ILedTg;
                region.LedDynamic.LedTimer -= 80;

                Color[] ca = new Color[region.MatrixX * region.MatrixY];
                // LightWaveArray comes from ILedTg, and Flag and Offset travel by ref so the wave
                // carries on from where the previous frame ended.
                LedInterface.LightWaveRun(tgDevice.LightWaveArray, region.LedDynamic.LightWaveParam.RandColor, ref ca, (int)region.MatrixX, (int)region.MatrixY, ref region.LedDynamic.LightWaveParam.Flag, ref region.LedDynamic.LightWaveParam.Offset);

                for (int i = 0; i < region.MatrixX; i++)
                {
                    for (int j = 0; j < region.MatrixY; j++)
                    {
                        region.LedFramMatrix[i, j] = ca[i * region.MatrixY + j];
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rainbow wave follows the same first-call set-up and speed scaling as light wave, with a
        /// threshold of 100 instead of 80.
        /// </summary>
        public override bool MultiLedEffectRainbowW(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            if (region.LedDynamic.LedTimer == 0)
            {
                List<Color> colorList = LedInterface.DataToColorArray(ledParam.ColorList);
                if (ledParam.ColorList.Count == 0)
                {
                    region.LedDynamic.RainbowWParam.RandColor = new Color[_staticColors.Length];
                    System.Array.Copy(_staticColors, region.LedDynamic.RainbowWParam.RandColor, _staticColors.Length);
                }
                else
                {
                    region.LedDynamic.RainbowWParam.RandColor = new[] { colorList[0] };
                }

                region.LedDynamic.LedTimer++;
            }
            int baseInterval;
            if (ledParam.Speed == LedSpeed.Slow)//	慢
            {
                baseInterval = (int)(interval * 2 / 3.0);
            }
            else if (ledParam.Speed == LedSpeed.Fast)//	快
            {
                baseInterval = (int)(interval * 4 / 2.0);
            }
            else
            {
                baseInterval = interval;
            }

            // At fast speed with interval 30 the step is 60: after the first call LedTimer is 61,
            // then 121, which passes 100 and leaves 21.
            region.LedDynamic.LedTimer += baseInterval;

            // The rainbow wave steps each time the accumulated time passes 100.
            if (region.LedDynamic.LedTimer > 100)
            {
                ILedTg tgDevice = this as ILedTg;
                region.LedDynamic.LedTimer -= 100;

                Color[] ca = new Color[region.MatrixX * region.MatrixY];
                // RainbowArray comes from ILedTg; Flag and Offset carry the position between
                // frames the same way as in the light wave.
                LedInterface.RainbowWRun(tgDevice.RainbowArray, region.LedDynamic.RainbowWParam.RandColor, ref ca, (int)region.MatrixX, (int)region.MatrixY, ref region.LedDynamic.RainbowWParam.Flag, ref region.LedDynamic.RainbowWParam.Offset);

                for (int i = 0; i < region.MatrixX; i++)
                {
                    for (int j = 0; j < region.MatrixY; j++)
                    {
                        region.LedFramMatrix[i, j] = ca[i * region.MatrixY + j];
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Steady stream uses LedTimer only to mark the first call; the time is gathered in
        /// SteadystreamParam.Flag.
        /// </summary>
        public override bool MultiLedEffectSteadyStream(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            if (region.LedDynamic.LedTimer == 0)
            {
                List<Color> colorList = LedInterface.DataToColorArray(ledParam.ColorList);
                if (ledParam.ColorList.Count == 0)
                {
                    random = true;
                }
                else
                {
                    random = false;
                    region.LedDynamic.SteadystreamParam.Colour = colorList[0];
                }

                region.LedDynamic.LedTimer++;
            }

            int baseInterval;
            if (ledParam.Speed == LedSpeed.Slow)
            {
                baseInterval = (int)(interval * 2 / 3.0);
            }
            else if (ledParam.Speed == LedSpeed.Fast)
            {
                baseInterval = (int)(interval * 4 / 2.0);
            }
            else
            {
                baseInterval = interval;
            }
            region.LedDynamic.SteadystreamParam.Flag += baseInterval;

            // The steady stream steps each time the accumulated time passes 70; with no user
            // colour it cycles through the static palette.
            if (region.LedDynamic.SteadystreamParam.Flag > 70)
            {
                // Subtracting 70 keeps the remainder: a Flag of 90 draws one frame and leaves 20.
                region.LedDynamic.SteadystreamParam.Flag -= 70;
                Color[] ca = new Color[region.MatrixX * region.MatrixY];

                // random is an instance field, so the last region to start this effect decides the
                // mode for all regions of this keyboard.
                if (random)
                {
                    LedInterface.SteadyStreamRun(_staticColors, ref ca, (int)region.MatrixX, (int)region.MatrixY, ref region.LedDynamic.SteadystreamParam.Offset);
                }
                else
                {
                    // In user-colour mode the single-colour overload is used, with the first user
                    // colour saved on the first call.
                    LedInterface.SteadyStreamRun(region.LedDynamic.SteadystreamParam.Colour, ref ca, (int)region.MatrixX, (int)region.MatrixY, ref region.LedDynamic.SteadystreamParam.Offset);
                }

                for (int i = 0; i < region.MatrixX; i++)
                {
                    for (int j = 0; j < region.MatrixY; j++)
                    {
                        region.LedFramMatrix[i, j] = ca[i * region.MatrixY + j];
                    }
                }
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Expression-bodied, so each read of AudioParam returns a new object built with the same
        /// three fixed values.
        /// </summary>
        AudiovisualDataParam _audioParam => new AudiovisualDataParam(6, 20, 0.85f);
        public override AudiovisualDataParam AudioParam => _audioParam;
        /// <summary>
        /// Reads key ids, then LED regions, then battery and performance status; each later stage
        /// runs only while result is still true, and the final result is returned.
        /// </summary>
        public override bool GetHardWare()
        {
            // The key id list is cleared first so that a failed read cannot leave stale ids
            // behind.
            Array.Clear(KeyButtonIdList, 0, KeyButtonIdList.Length);
            // A new array of 256 flags replaces IsVirtual on every call, before AddVirtualKey
            // runs.
            IsVirtual = new bool[256];
            bool result;
            uint nCount = 0;
            int i = 0;
            // Up to ten reads; the loop stops early once the reported count reaches the default
            // profile's button count.
            do
            {
                byte[] ids = new byte[256];
                nCount = HidDevice.GetKeyIdList(ref ids, 256);
                // Each try replaces KeyButtonIdList with a new array, so the last read is kept
                // even if it came back short.
                KeyButtonIdList = ids;
                i++;
            } while (nCount < (uint)ProfileDefalut.ButtonsParam.Count && i < 10);

            KeyButtonCount = 0;
            // Zero entries are empty slots, so only the non-zero ids count toward KeyButtonCount.
            foreach (var item in KeyButtonIdList)
            {
                if (item != 0)
                {
                    KeyButtonCount += 1;
                }
            }

            // Success needs only one non-zero id, so a short read that still holds ids counts as
            // found.
            result = KeyButtonCount > 0;
            if (result)
            {
                AddVirtualKey();
            }



            // LED regions are built only when keys were found and the device reports LED support.
            if (result && IsLedDevice)
            {
                byte[] ids = new byte[256];
                int j = 0;
                do
                {
                    // Retries up to ten times until the device reports a non-zero count.
                    nCount = HidDevice.GetLedIdList(ref ids, ids.Length);
                    j++;
                } while (nCount <= 0 && j < 10);

                // The LED id query result is overridden here: exactly one region is always built
                // from ids[0], whatever the device returned, and the retry loop above only serves
                // to fill ids.
                nCount = 1;

                // Because nCount was just forced to 1, this check always passes and the early
                // return below is never taken.
                result = nCount > 0;
                if (!result)
                {
                    return result;
                }

                // Clearing first means a second call rebuilds the region list instead of adding to
                // it.
                RegionList.Clear();

                for (int id = 0; id < nCount; id++)
                {
                    TgLedRegion region = new TgLedRegion();
                    region.LedId = ids[id];
                    region.ID = id;
                    // RegionNameLangId must have an entry for each region index, here index 0.
                    region.NameId = RegionNameLangId[id];

                    List<byte> effectList = new List<byte>();
                    // If the attribute read fails, the region is not added, result stays false,
                    // the battery and performance steps are skipped and the method returns false
                    // with an empty region list.
                    result = HidDevice.GetLedAttribute(
                        region.LedId,
                        out region.LedType,
                        out region.Fps,
                        out region.MatrixX,
                        out region.MatrixY,
                        out effectList
                        );
                    if (result)
                    {
                        // The effect list is emptied before refilling, so entries from an earlier
                        // read do not stay.
                        region.EffectList.Clear();
                        foreach (byte item in effectList)
                        {
                            // Ids below EffectIdEnd are accepted as they are; ids above it are
                            // kept only if they appear in this fixed list, and all others are
                            // dropped.
                            if (item < (byte)EffectId.EffectIdEnd)
                            {
                                region.EffectList.Add(item);
                            }
                            else
                            {
                                if (item == (byte)EffectId.EffectId_AVSBounce ||
                                    item == (byte)EffectId.EffectId_AVSPulse ||
                                    item == (byte)EffectId.EffectId_AVSLeadeer ||
                                    item == 30 ||
                                    item == 31 ||
                                    item == 32 ||
                                    item == (byte)EffectId.EffectId_StrackLight ||
                                    item == (byte)EffectId.EffectId_GridBreathingLight ||
                                    item == (byte)EffectId.EffectId_StreamerTrail)
                                {
                                    region.EffectList.Add(item);
                                }
                            }
                        }

                        if (!(this is ILedV2))
                        {
                            region.LedType = LedRegionType[id];
                        }

                        // LedType always comes from LedRegionType, whatever the device reported
                        // and whether or not this is ILedV2, so LedRegionType needs an entry for
                        // every region index.
                        region.LedType = LedRegionType[id];

                        // Called once the region's size, LedType and effects are in place, ahead
                        // of any effect tick that reads LedDynamic.
                        region.InitLedDynamicParam();

                        // Sorting runs before the additions below, so the added effects stay at
                        // the end in the order written.
                        LedInterface.SortLedEffect(this as ILed, id, ref region.EffectList);
                        // The audio-visual and extended effects are added only to region 0, after
                        // sorting. Where the device already reports the paired effect (Pulse,
                        // Leadeer, Bounce, StreamerTrail, GridBreathingLight), the alternative is
                        // left out.
                        if (id == 0)
                        {
                            region.EffectList.Add((byte)EffectId.EffectId_AVSStatic);
                            region.EffectList.Add((byte)EffectId.EffectId_AVSWave);
                            if (!region.EffectList.Contains((byte)EffectId.EffectId_AVSPulse))
                            {
                                region.EffectList.Add((byte)EffectId.EffectId_AVSThrob);
                            }
                            region.EffectList.Add((byte)EffectId.EffectId_AVSRing);
                            if (!region.EffectList.Contains((byte)EffectId.EffectId_AVSLeadeer))
                            {
                                region.EffectList.Add((byte)EffectId.EffectId_AVSFold);
                            }
                            region.EffectList.Add((byte)EffectId.EffectId_AVSBunbling);
                            region.EffectList.Add((byte)EffectId.EffectId_AVSString);
                            region.EffectList.Add((byte)EffectId.EffectId_AVSShuffle);
                            if (!region.EffectList.Contains((byte)EffectId.EffectId_AVSBounce))
                            {
                                region.EffectList.Add((byte)EffectId.EffectId_AVSJump);
                            }
                            region.EffectList.Add((byte)EffectId.EffectId_AVSTunnel);
                            region.EffectList.Add((byte)EffectId.EffectId_AVSFan);
                            if (!region.EffectList.Contains((byte)EffectId.EffectId_StrackLight))
                            {
                                region.EffectList.Add((byte)EffectId.EffectId_Landscape);
                            }
                            if (!region.EffectList.Contains((byte)EffectId.EffectId_StreamerTrail))
                            {
                                region.EffectList.Add((byte)EffectId.EffectId_StreamerTrail2);
                            }
                            if (!region.EffectList.Contains((byte)EffectId.EffectId_GridBreathingLight))
                            {
                                region.EffectList.Add((byte)EffectId.EffectId_GridBreathingLight2);
                            }
                            region.EffectList.Add((byte)EffectId.EffectId_DuelLight2);
                            region.EffectList.Add((byte)EffectId.EffectId_Stargazing2);
                            region.EffectList.Add((byte)EffectId.EffectId_Ripples2);
                            region.EffectList.Add((byte)EffectId.EffectId_Twinkle2);
                            // This extra effect id is added unconditionally, after all the named
                            // ones.
                            region.EffectList.Add(152);
                        }
                        // Only regions whose attributes were read end up in RegionList.
                        RegionList.Add(region);
                    }
                }
            }


            // The battery query's return value is not checked and does not change result.
            if (result && this is IBattery)
            {
                IBattery battery = this as IBattery;
                byte batLevel = 0, batStatus = 0, voltage = 0, reserved = 0;
                BatteryInterface.GetBattery(battery, ref batLevel, ref batStatus, ref voltage, ref reserved);
            }

            if (result && this is IPerformaceInterface)
            {
                byte status = 0;
                HidDevice.GetPerformaceStatus(ref status);
                IPerformaceInterface per = this as IPerformaceInterface;
                if (per != null)
                {
                    per.PerformaceStatus = status;
                }
            }
            return result;
        }

        /// <summary>
        /// The device passed in is not used; the hardware state is read again from this keyboard's
        /// own connection.
        /// </summary>
        public override bool CopyHardWare(DeviceBase device)
        {
            return GetHardWare();
        }

        public override bool IsSupportSTFunction => true;
        /// <summary>
        /// Set in Initialize to the two travel values this model offers.
        /// </summary>
        public List<double> TriggerTravel { get; set; }
        public override bool IsSupportAddProfile => false;
        public override bool IsSuppportSetFnKey => false;

        /// <summary>
        /// The explicit IBattery members map to the inherited BatteryLevel and BatteryStatus, so
        /// both access paths share one value.
        /// </summary>
        byte IBattery.BatteryLevel
        {
            get => BatteryLevel;
            set => BatteryLevel = value;
        }

        byte IBattery.BatteryStatus
        {
            get => BatteryStatus;
            set => BatteryStatus = value;
        }
        /// <summary>
        /// The ISOCD list is the same object as the inherited SettingSOCDNums.
        /// </summary>
        List<int> ISOCD.SettingSOCDNums
        {
            get => SettingSOCDNums;
            set => SettingSOCDNums = value;
        }

        /// <summary>
        /// Settles on a single profile: it checks that the device has profiles, loads the stored
        /// copy or reads it from device memory, chooses the selected profile from settings, syncs
        /// Mac mode and rebuilds the profile info list.
        /// </summary>
        public override bool GetProfiles()
        {
            bool result = false;
            {
                uint profileCount;
                byte[] ids;

                // The list is read only to check that the device has at least one profile; its
                // contents are replaced below.
                profileCount = GetProfileIdList(out ids);
                if (profileCount == 0)
                {
                    return false;
                }

                // Only a single profile is handled: after checking that the device reports any
                // profile at all, the count and id list are replaced with profile id 1.
                profileCount = 1;
                ids = new byte[] { 1 };

                // id is passed by ref and later compared with the chosen profile's ProfileId, so
                // it is taken as the device's active profile id.
                byte id = 1;
                result = HidDevice.GetProfileActive(ref id);
                if (!result)
                {
                    return false;
                }

                // The disk copies are loaded first, so device memory is read only for a profile
                // missing on disk or whose counts do not match.
                GetHardDiskProfile(out _obscProfiles);
                TakeDefaultKeys(null);
                bool isRWMemorry = false;
                // With profileCount 1 the loop runs once, for i 0, looking for ProfileId 1.
                for (int i = 0; i < profileCount; i++)
                {
                    ProfileBase FindProfile = null;
                    foreach (var item in _obscProfiles)
                    {
                        if (item.ProfileId == ids[i])
                        {
                            // A stored profile whose button or Fn-button count differs from the
                            // default layout is treated as not found, so it gets reloaded from
                            // device memory instead of being used.
                            if (item.ButtonsParam.Count != ProfileDefalut.ButtonsParam.Count || item.FnButtonsParam.Count != ProfileDefalut.FnButtonsParam.Count)
                            {
                                break;
                            }

                            FindProfile = item;
                            break;
                        }
                    }

                    // load memorry profile
                    if (FindProfile == null)
                    {
                        int j = 0;
                        // Device memory is read at most twice; a read only counts as good if its
                        // button and Fn-button counts match the default profile.
                        do
                        {
                            result = GetMemorryProfile(i, out FindProfile);
                            // The && chain stops at a failed read, so FindProfile's counts are
                            // read only when the read returned true.
                            result = result && FindProfile.ButtonsParam.Count == ProfileDefalut.ButtonsParam.Count && FindProfile.FnButtonsParam.Count == ProfileDefalut.FnButtonsParam.Count;
                            if (result)
                                break;
                            j++;
                        } while (j < 2);

                        // If both reads fail, the loop stops and the method returns false below,
                        // leaving no profile loaded.
                        if (!result)
                        {
                            break;
                        }

                        // A profile read from memory is written to disk storage, and the
                        // isRWMemorry flag forces the disk list to be re-read after the loop so it
                        // includes that profile.
                        BackupHarddiskProfile(i, FindProfile);
                        isRWMemorry = true;
                    }
                }

                if (!result)
                {
                    return false;
                }

                if (isRWMemorry)
                {
                    GetHardDiskProfile(out _obscProfiles);
                }

                if (_obscProfiles.Count == 0)
                {
                    return false;
                }

                // A snapshot taken before the Mac-mode pass below; it is taken again only if that
                // pass changes a profile.
                ObscProfileBackup = Clone(ObscProfiles);

                // The selected profile index comes from the settings file and defaults to 0; if no
                // profile has that ID, the first profile is selected instead.
                int selId = Convert.ToInt32(Ini.GetValue("Profile", "ID", "0"));

                // Both ids are set twice: here from the settings file, and again after the lookup,
                // where a missing profile has reset selId to 0. A saved ID of 3 with a single
                // profile ends up as 0.
                _sel_profile_id = selId;
                _proactiveSelProfileId = selId;

                ProfileBase sel_profile = null;
                foreach (var profile in ObscProfiles)
                {
                    if (profile.ID == selId)
                    {
                        sel_profile = profile;
                        break;
                    }
                }

                if (sel_profile == null)
                {
                    selId = 0;
                    sel_profile = ObscProfiles[0];
                }

                // The active-profile command is sent only when the device's active id differs from
                // the chosen profile's ProfileId, and it is skipped entirely when the device
                // reports 1 and the chosen ProfileId is 0.
                if (id != 1 || sel_profile.ProfileId != 0)
                {
                    if (id != sel_profile.ProfileId)
                    {
                        HidDevice.SetProfileActive(sel_profile.ProfileId);
                    }
                }

                _sel_profile_id = selId;
                _proactiveSelProfileId = selId;
                // get to single profile
                {
                    // The cast always succeeds because the class derives from TgKeyboard, and this
                    // class's IsSuportWinLock override returns true.
                    TgKeyboard tgKeyboard = this as TgKeyboard;
                    if (tgKeyboard != null && tgKeyboard.IsSuportWinLock)
                    {
                        bool isOn = false;
                        bool isMacMode = false;
                        if (tgKeyboard.IsSuportWinLock)
                        {
                            tgKeyboard.GetWinMacStatus(ref isOn, ref isMacMode);
                        }
                        tgKeyboard.IsWinLock = isOn;
                        tgKeyboard.IsMacMode = isMacMode;

                        {
                            var value = false;
                            // Each profile whose Mac-mode flag disagrees with the keyboard's
                            // current state is adjusted on a clone and copied back; the backup is
                            // refreshed only if at least one profile changed.
                            for (int i = 0, ic = ObscProfiles.Count; i < ic; i++)
                            {
                                // Working on a clone lets SetWinMacStatus change a copy, which is
                                // then copied back into the live profile.
                                var profile = Clone(ObscProfiles[i]);
                                if (profile != null && tgKeyboard.IsMacMode !=
                                    profile.IsMacMode)
                                {
                                    tgKeyboard.SetWinMacStatus(tgKeyboard.IsWinLock, tgKeyboard.IsMacMode, ref profile);
                                    ObscProfiles[i].Copy(profile);
                                    value = true;
                                }
                            }
                            if (value)
                            {
                                ObscProfileBackup = Clone(ObscProfiles);
                            }
                        }
                    }
                }
                CheckTextFunction();
                CheckMacroFunction();

                var list = new ObservableCollection<ProfileInfomation>();
                // The profile IDs are renumbered to match their list positions, so ID and index
                // stay the same for the profile info list built here.
                for (int i = 0; i < ObscProfiles.Count; i++)
                {
                    // After this loop profile IDs equal list positions, which is what the
                    // ProfileInfomation entries and later selection by ID rely on.
                    ObscProfiles[i].ID = i;
                    var profile = new ProfileInfomation(i, ObscProfiles[i].ProfileId, ObscProfiles[i].Name);
                    list.Add(profile);
                }

                ObscProfileInfo = list;

                // Since the class derives from TgKeyboard this test always passes, so travel
                // information is read whenever this point is reached.
                if (this is TgKeyboard || this is ITgTravelV2)
                {
                    ReadTravelInformation();

                }
            }
            return result;
        }

        /// <summary>
        /// Forwards to the base implementation with the same arguments.
        /// </summary>
        void ILedTg.SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
        {
            base.SetAudiovisualizerParam(profile_sel, regionSelId, asvMode, avsSyncedBg);
        }

        /// <summary>
        /// Each ILed member below only forwards to the base member of the same name, so state set
        /// through the interface lands on the base object.
        /// </summary>
        VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc
        {
            get => base.VirtualLedEffectFrameFunc;
            set => base.VirtualLedEffectFrameFunc = value;
        }

        List<TgLedRegion> ILed.RegionList { get => base.RegionList; set => base.RegionList = value; }
        TgLedRegion ILed.MainRegion => base.MainRegion;
        BitmapImage ILed.ImgMask { get => base.ImgMask; set => base.ImgMask = value; }
        BitmapImage ILed.ImgLedOff { get => base.ImgLedOff; set => base.ImgLedOff = value; }
        BitmapImage ILed.ImgSideMask { get => base.ImgSideMask; set => base.ImgSideMask = value; }
        BitmapImage ILed.ImgSideLedOff { get => base.ImgSideLedOff; set => base.ImgSideLedOff = value; }
        BitmapImage ILed.ImgReserved { get => base.ImgReserved; set => base.ImgReserved = value; }

        /// <summary>
        /// Both SetLedEffect overloads pass every argument through to the base overload with the
        /// same parameters.
        /// </summary>
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
        }
        bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd)
        {
            return base.SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
        }
        /// <summary>
        /// Forwards the selected index unchanged to the base method.
        /// </summary>
        bool ILed.SetLedEffectByProfile(int selectedId)
        {
            return base.SetLedEffectByProfile(selectedId);
        }
        bool ILed.SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            return base.SetLedBrigtness(profileId, ledId, level);
        }
        /// <summary>
        /// The two id conversions forward to the base methods, which hold the mapping between
        /// region ids and selection indices.
        /// </summary>
        int ILed.RegionIdToSelectedId(byte regionId)
        {
            return base.RegionIdToSelectedId(regionId);
        }
        byte ILed.SelectedIdToRegionId(int selectedId)
        {
            return base.SelectedIdToRegionId(selectedId);
        }
    }

}
