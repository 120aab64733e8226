using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace BelteTor
{
    public class TK53HRT : TgKeyboard, ITgTravelV3, ITravel, ITravelAdvance, ISOCD, ITravelCalibration, IMultiAxisAdjust, IRTAdaptive, IDeadZoneAdjust, ILedTg, ILed
    {
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static readonly Version s_version = Assembly.GetName().Version;
        private static readonly int s_swVersion =
            (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;
        private static ProfileBase s_profileDefault = new TgLedKeyboardProfile(Assembly);

        private static Color[] _staticColors = new Color[]
        {
            Color.FromArgb(255, 255, 0, 0),
            Color.FromArgb(255, 255, 128, 0),
            Color.FromArgb(255, 255, 255, 0),
            Color.FromArgb(255, 0, 255, 0),
            Color.FromArgb(255, 255, 0, 128),
            Color.FromArgb(255, 128, 0, 128),
            Color.FromArgb(255, 128, 0, 255),
            Color.FromArgb(255, 128, 0, 128),
            Color.FromArgb(255, 255, 0, 128),
            Color.FromArgb(255, 0, 255, 0),
            Color.FromArgb(255, 255, 255, 0),
            Color.FromArgb(255, 255, 128, 0),
            Color.FromArgb(255, 255, 0, 0)
        };

        private static Color[] _staticColors_side = new Color[]
        {
            Color.FromArgb(255, 255, 0, 0),
            Color.FromArgb(255, 255, 128, 0),
            Color.FromArgb(255, 0, 255, 0),
            Color.FromArgb(255, 255, 0, 128),
            Color.FromArgb(255, 128, 0, 128),
            Color.FromArgb(255, 128, 0, 255),
            Color.FromArgb(255, 128, 0, 255),
            Color.FromArgb(255, 128, 0, 128),
            Color.FromArgb(255, 255, 0, 128),
            Color.FromArgb(255, 0, 255, 0),
            Color.FromArgb(255, 255, 128, 0),
            Color.FromArgb(255, 255, 0, 0)
        };

        private static Color[] _loopColors = new Color[]
        {
            Color.FromArgb(255, 255, 0, 0),
            Color.FromArgb(255, 255, 255, 0),
            Color.FromArgb(255, 167, 244, 50),
            Color.FromArgb(255, 0, 255, 0),
            Color.FromArgb(255, 0, 255, 255),
            Color.FromArgb(255, 0, 0, 255),
            Color.FromArgb(255, 255, 0, 255),
            Color.FromArgb(255, 128, 255, 255)
        };

        public override string ProductName
        {
            get { return "A68"; }
        }
        public override int SwVersion
        {
            get { return s_swVersion; }
        }

        public override ProfileBase ProfileDefalut
        {
            get { return s_profileDefault; }
            set { s_profileDefault = value; }
        }

        public override bool IsSuportWinLock
        {
            get { return true; }
        }

        protected override void Initialize()
        {
            ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK53HRT;component/Images/TK53HRT.png"));
            ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK53HRT;component/Images/TK53HRT.png"));
            ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK53HRT;component/Images/TK53HRT_Mask.png")) ;
            ImgTravel = new BitmapImage(new Uri("pack://application:,,,/TK53HRT;component/Images/TK53HRT.png"));
        }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            ProfileBase profile = new TgLedKeyboardProfile(id, profileId, name, isOnBoard);
            
            profile.CopyFunctionParam(s_profileDefault);

            return profile;
        }

         public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TgLedKeyboardProfile(profile);
        }

         public override KeyUnit[] KeyUnitArray
         {
             get { return _keyUnitArray; }
         }

         public override HidKeyParameter[] HidKeyMap
         {
             get { return _hidKeyMap; }
         }

         public override List<byte> LedRegionType
         {
             get { return _ledRegionType; }
             set { _ledRegionType = value; }
         }

         public override List<Color> LedColor
         {
             get { return _ledColor; }
         }

         public override List<Color[]> LedShowColor
         {
             get { return _ledShowColor; }
         }

         public override int[] MatrixIds
         {
             get { return _matrixIds; }
         }

         public override List<string[,]> LedPathData
         {
             get { return _pathData; }
         }

         public override List<Color[]> RaindropColorTabel
         {
             get { return _raindropColorTabel; }
         }

         public override List<Effect> PathEffect
         {
             get { return _pathEffect; }
         }

         public override int[] RegionNameLangId
         {
             get { return _regionNameLangId; }
         }

         public override LedEffectIndex[] AvsEffect
         {
             get { return _avsEffect; }
         }

         public override byte[] BrightnessLevel
         {
             get { return _brightnessLevel; }
         }

         public override uint[] LightWaveArray
         {
             get { return _lightWaveArray; }
         }

         public override List<Color[]> WaveColorTabel
         {
             get { return _waveColorTabel; }
         }

         public Color GetSideStaticColor(int i)
         {
             Color color =  _staticColors_side[i / 3];

             color.R = (byte)((1 - (i % 3) / 9.0) * color.R);
             color.G = (byte)((1 - (i % 3) / 9.0) * color.G);
             color.B = (byte)((1 - (i % 3) / 9.0) * color.B);

             return color;
         }

        #region Led

        #region 键盘LED效果
         private const double KEY_WIDTH = 47;
         private const double KEY_HEIGHT = 47;
         private const double ROW1 = 80;
         private const double ROW2 = 128;
         private const double ROW3 = 176;
         private const double ROW4 = 224;
         private const double ROW5 = 272;
          
         public KeyUnit[] _keyUnitArray;
         private HidKeyParameter[] _hidKeyMap;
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

        readonly uint[] _lightWaveArray = new uint[]
        {
            3007916510, 3998392862, 3173735470, 3190116334, 2281921046, 2323597910, 2281921046, 2323597910,
            2315401814, 2694923350, 2656493078, 2723932694, 2139835350, 2806906390, 2778578454, 2790947862,
            2278670358, 2037882902, 2237995094, 2067970582, 2270940694, 3985891638, 3148835350, 3382247510,
            4061962202, 2249692246, 2249692246, 2249692246, 2249692246, 2249692246, 2155251734, 2050724374,
            2249692246, 2249692246, 2249692246, 2249692246, 2249692246, 2249692246, 2249692246, 2249692246,
            2249692246, 2249692246, 2249692246, 2249692246, 2249692246, 2249692246, 2249692246, 1942036054,
            2181659670, 1927942230, 1912749078, 1548524886, 1537286166, 1548527990, 1911755798, 2204531542,
            1928236374, 1912881558, 1673038614, 2315401814, 1673038614, 2315401814, 2307205718, 3000178454,
            2829377494, 2988967254, 1917118806, 1846164758, 2112404502, 1642151318, 1908390998, 3657697494,
            2790263062, 3132464470, 4049379030, 1896079254, 1896079254, 1896079254, 1896079254, 1896079254,
            2012765526, 1878343510, 1928108918, 1893703542, 2036601750, 1895550294, 1928105686, 1962610006,
            1962610006, 1962610006, 1962610006, 1962610006, 1962610006, 1962610006, 1896070102, 1896070102,
            1879226134, 3531681110, 2020338518, 1560393526, 1560983350, 834254678, 823081302, 834119978,
            1559537462, 1928109142, 1560328406, 1559279862, 1320893782, 2064498614, 1320893782, 2064498614,
            2090140022, 2840600982, 2850058582, 2896554326, 1567207254, 1576525206, 1628751702, 1399915926,
            1613421398, 3248198486, 2420922550, 2793479030, 4035997654, 1543030614, 1526972246, 1543030614,
            1526916950, 1526916950, 1675195222, 1530382230, 1527037270, 1610784150, 1540021078, 1527810966,
            1561499030, 1612723542, 1527088022, 1542848406, 1527349142, 1612068182, 1562181526, 1546057110,
            1528201622, 1626819478, 1529987094, 1526916950, 1527116247, 1341035415, 1471574709, 1255612821,
            1345656277, 549763671, 538517863, 549895575, 1544720277, 1342494037, 1255499669, 1069779797,
            1072849941, 1954871957, 1072849941, 1954871957, 2087921557, 2610408917, 2603138965, 2808642389,
            1068607349, 1069345589, 1325625461, 1017642933, 1263416949, 2874856277, 1880587605, 2328926037,
            3813352981, 1054784469, 1051130325, 1054797381, 1050696117, 1814094549, 2011105237, 1814094549,
            2011105237, 2020710805, 1082999189, 1688911189, 1822319509, 1562174037, 1052931413, 1823104021,
            1019508629, 1560910421, 2245712981, 1539507541, 1050696117, 1560319349, 1052551029, 1050696117,
            1053410005, 1148733589, 1273781333, 1150571093, 1210346645, 275608023, 258236375, 275608023, 1163034773,
            1014112663, 1150682775, 935360343, 1148697429, 1821473429, 1020345495, 1821473429, 1020345495,
            2295511189, 1747546773, 2160262293, 2364410709, 952591965, 1246745685, 1507444821, 950871573,
            1750543509, 2544167061, 1374200469, 1872539861, 3369020501, 968127381, 966006421, 968127381, 967268565,
            1535821461, 1742115413, 1535821461, 1742115413, 2076344469, 1026001493, 1243460181, 1547934357,
            1815346325, 971672217, 1049584277, 950637717, 2126419541, 1350043301, 1815959189, 967268565, 967268565,
            967268565, 968704405, 967268565, 1444345429, 1145933205, 1140945489, 927821397, 1016639637, 1014114325,
            2013907029, 1017643157, 1025591957, 256813141, 1041106005, 1150234197, 1019518101, 1150234197,
            1019518101, 1830481493, 1308802453, 1752592981, 1882126421, 1012426133, 1011442901, 1769572949,
            1932477845, 1306436181, 1881730645, 1129561685, 1881730645, 2505034677, 2817877685, 1017102549,
            1012913061, 1017102549, 1010785429, 1367232661, 1380562581, 1367232661, 1380562581, 1259987115,
            1046911701, 1125312665, 1536758421, 1805764373, 1020866453, 1013870421, 1015704277, 2885787989,
            1165849461, 2251602069, 1372540565, 1013870421, 1016797845, 1012421845, 1380505685, 1012421845,
            1070814357, 871699285, 908470357, 769706325, 546176725, 322646005, 538867861, 778868181, 368273285,
            789148501, 764180405, 809396565, 809396565, 809396565, 809396565, 809396565, 809396565, 809396565,
            809396565, 809396565, 809396565, 809396565, 809396565, 809396565, 809396565, 809396565, 809396565,
            809396565, 809396565, 1146065045, 1201848277, 535979413, 853024149, 426777557, 878486485, 536831573,
            1795338133, 1058064277, 446150037, 98642069, 446150037, 98642069, 437562773, 874425237, 941083093,
            276458901, 425603509, 1324420565, 506544085, 691094933, 3503052629, 1424711061, 1233188245, 2342243157,
            614304693, 638158709, 614304693, 638158709, 514262965, 948019349, 1210425237, 1644020567, 1078875029,
            1146064661, 3389689237, 1506748821, 1386236821, 250618261, 262590101, 250575637, 552413077, 520962133,
            514537429, 468945877, 730698133, 520952277, 665294421, 631593301, 732037717, 393837205, 786026197,
            474223829, 1422342293, 596427349, 991768149, 480088661, 686135637, 819265237, 379908181, 426660373,
            3767948181, 1910177269, 2559138325, 4207708693, 272787477, 196530133, 272787477, 440517461, 633970453,
            443892373, 584297621, 500544917, 558505557, 3857991765, 1028083797, 3857991765, 1028083797,
            14987221, 4094640149, 14987221, 352158933, 275487829, 130899093, 116384853, 3789232917, 85223253,
            2460353429, 550453845, 1556484181, 751054485, 739349077, 751054485, 739349077, 253981333, 298536725,
            251648661, 326298581, 331036629, 4030113877, 337852501, 3952981653, 3966712149, 234400469, 440591061,
            1445128085, 307794069, 497538389, 248826709, 451122517, 543716309, 2792584853, 32335061, 586088149,
            2009544341, 3662284437, 4283864277, 3415253653, 998265813, 1090690421, 3574269269, 25812181,
            2115617749, 4046021781, 569952341, 960399445, 3181722325, 20614757, 20838485, 2995178581, 2986809045,
            2053058081, 1329137173, 2610419173, 503125909, 2330351621, 678056277, 1073367477, 493482069, 3001040341,
            596212021, 3063372245, 574313333, 2212216917, 1342344277, 3152493205, 13630933, 13598165, 2431046101,
            1039701781, 846118549, 822751893, 273840853, 293004773, 273840853, 293004773, 2378395781, 2519835797,
            2378395781, 2519835797, 2143578133, 1330701013, 4185412245, 476796117, 3222461077, 1474275093,
            4174731733, 2562824789, 1643751605, 3263616149, 430219861, 2631543061, 658990101, 141328917, 826273621,
            406431509, 557780565, 2831833813, 486362453, 546373653, 2333368981, 70690709, 898682709, 1296216661,
            325320277, 549001237, 350429669, 557391509, 1148730453, 3182125909, 2975032149, 1986327061, 3086593301,
            3133290005, 4286542933, 1426275733, 4219211605, 4279269717, 4066979669, 3979148949, 4232552853,
            1764889429, 4148879189, 420323285, 4156374549, 4020055253, 2222889813, 2370350805, 674374805, 3860011605,
            1844512085, 1556436693, 410749653, 427656021, 437297109, 1766718933, 3048308565, 3165708373, 3124645013,
            1588273493, 2838121173, 1719054229, 2261766101, 1438229781, 1778747029, 2648264021, 2496389205, 646396885,
            725798357, 269679061, 2725148373, 1942231317, 2599808341, 3478445525, 3764934997, 3515407149, 2020372565,
            1878264725, 3589313493, 1792788757, 3439401813, 2500842133, 1742334549, 2426636821, 650775061, 297431413,
            650775061, 410857429, 2254781333, 262355221, 409004565, 1941839957, 2420902101, 19024917, 2437213781,
            1111736917, 1870591317, 1830036501, 2133633685, 522348117, 1967516629, 1692081365, 403701
        };
        private const int VA1 = 20;
        private const int VA2 = 150;

        private List<Color[]> _waveColorTabel;
        //跑马灯
        private int _loopIndex_Run;
        private bool isRandom;
        //雨滴
        private static LedInterface.RaindropInfo[] s_randropInfo = new LedInterface.RaindropInfo[10];
        private static int s_raindropTempId;
        private bool random;
        public override bool MultiLedEffectStatic(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            bool rFlash = false;
            Color[] l_fMatrix = new Color[region.MatrixX * region.MatrixY];

            if (region.LedDynamic.LedTimer == 0)
            {
                if (ledParam.ColorList.Count == 0)
                {
                    for (int j = 0; j < region.MatrixY; j++)
                    {
                        for (int k = 0; k < region.MatrixX; k++)
                        {
                            if (region.LedId == 4)
                            {
                                l_fMatrix[j + k * region.MatrixY] = GetSideStaticColor(j);
                            }
                            else
                            {
                                l_fMatrix[j + k * region.MatrixY] = _staticColors[j / 3];
                            }
                        }
                    }
                    for (int j = 0; j < region.MatrixX; j++)
                    {
                        for (int k = 0; k < region.MatrixY; k++)
                        {
                            region.LedFramMatrix[j, k] = l_fMatrix[j * region.MatrixY + k];
                        }
                    }
                }
                else
                {
                    List<Color> l_colors = LedInterface.DataToColorArray(ledParam.ColorList);
                    region.LedDynamic.StaticParam.Colour = l_colors[0];

                    for (int j = 0; j < region.MatrixX; j++)
                    {
                        for (int k = 0; k < region.MatrixY; k++)
                        {
                            region.LedFramMatrix[j, k] = region.LedDynamic.StaticParam.Colour;
                        }
                    }
                }
            }

            if(region.LedDynamic.LedTimer <= 40)
            {
                region.LedDynamic.LedTimer += 1;
                if (region.LedDynamic.LedTimer % 10 == 0)
                    rFlash = true;
            }
            return rFlash;
        }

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
                    region.LedDynamic.BreathingParam.Colour = GetOneColorByProfile(ledParam, ref region.LedDynamic.TimeCount);
                }
            }

            //变速
            if (ledParam.Speed == LedSpeed.Slow)
            {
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

            if (region.LedDynamic.BreathingParam.Stage == 0)
            {
                if (region.LedDynamic.LedTimer >= 1500)
                {
                    region.LedDynamic.LedTimer = 0;
                    region.LedDynamic.BreathingParam.Stage = 1;
                }
            }
            //阶段2，键盘渐亮
            else if (region.LedDynamic.BreathingParam.Stage == 1)
            {
                region.LedDynamic.BreathingParam.Opacity = region.LedDynamic.LedTimer / 1500.0;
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
            //阶段4，键盘渐灭
            else if (region.LedDynamic.BreathingParam.Stage == 3)
            {
                region.LedDynamic.BreathingParam.Opacity = (2000 - region.LedDynamic.LedTimer) / 2000.0;
                if (region.LedDynamic.LedTimer >= 1900)
                {
                    region.LedDynamic.LedTimer = 0;
                    region.LedDynamic.BreathingParam.Stage = 4;
                }
            }
            //阶段5，全部关闭
            else if (region.LedDynamic.BreathingParam.Stage == 4)
            {
                region.LedDynamic.BreathingParam.Opacity -= 0.01;
                if (region.LedDynamic.BreathingParam.Opacity <= 0)
                {
                    region.LedDynamic.LedTimer = 0;
                    region.LedDynamic.BreathingParam.Stage = 0;
                    region.LedDynamic.BreathingParam.Opacity = 0;
                }
            }

            //led矩阵全部改为此颜色
            for (int j = 0; j < region.MatrixX; j++)
            {
                for (int k = 0; k < region.MatrixY; k++)
                {
                    region.LedFramMatrix[j, k].R = (byte)(region.LedDynamic.BreathingParam.Colour.R * region.LedDynamic.BreathingParam.Opacity);
                    region.LedFramMatrix[j, k].G = (byte)(region.LedDynamic.BreathingParam.Colour.G * region.LedDynamic.BreathingParam.Opacity);
                    region.LedFramMatrix[j, k].B = (byte)(region.LedDynamic.BreathingParam.Colour.B * region.LedDynamic.BreathingParam.Opacity);
                }
            }
            return true;
        }

        public override bool MultiLedEffectStarlit(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            ILedTg led = this;

            int interval;
            region.LedDynamic.LedTimer += 1;


            if (ledParam.Speed == 0)
            {
                interval = 2;
            }
            else
            {
                interval = 4 - ledParam.Speed;
            }

            if (region.LedDynamic.LedTimer >= interval)
            {
                region.LedDynamic.LedTimer = 0;
            }
            else
            {
                return false;
            }

            //删除暗灭步骤的星星
            foreach (LedStarlitParam param in region.LedDynamic.StarlitParams)
            {
                if (param.Step == -1)
                {
                    region.LedDynamic.StarlitParams.Remove(param);
                    break;
                }
            }

            //在矩阵中添加星星
            if (region.LedDynamic.StarlitParams.Count < led.MaxStarlitCount)
            {
                Random rd = new Random();
                int x = rd.Next(0, 10000) % region.MatrixX;
                int y = rd.Next(0, 10000) % region.MatrixY;
                double interv = (rd.Next(500, 1000) / 10000.0);     //0.05~0.1
                double opacity = (rd.Next(128, 255) / 255.0) * 0.95;

                Color color = default(Color);
                if (ledParam.ColorList.Count == 0)
                {
                    color = LedInterface.GetRandColor(_staticColors);
                }
                else
                {
                    List<Color> colors = LedInterface.DataToColorArray(ledParam.ColorList);
                    if (colors.Count != 0)
                    {
                        color = LedInterface.GetRandColor(colors.ToArray());
                    }
                }

                region.LedDynamic.StarlitParams.Add(new LedStarlitParam(x, y, interv, opacity, color));
            }


            //循环检测矩阵中的星星是否需要增亮或减暗
            foreach (LedStarlitParam param in region.LedDynamic.StarlitParams)
            {
                region.LedFramMatrix[param.Row, param.Col].R = (byte)(param.Colour.R * param.Opacity);
                region.LedFramMatrix[param.Row, param.Col].G = (byte)(param.Colour.G * param.Opacity);
                region.LedFramMatrix[param.Row, param.Col].B = (byte)(param.Colour.B * param.Opacity);

                if (param.Step == 0)
                {
                    param.Opacity += param.Interval;
                    if (param.Opacity >= param.MaxOpacity)
                    {
                        param.Opacity = param.MaxOpacity;
                        param.Step = 1;
                    }
                }
                else if (param.Step == 1)
                {
                    param.Opacity -= param.Interval;
                    if (param.Opacity <= 0)
                    {
                        param.Opacity = 0;
                        param.Step = 2;
                    }
                }
                else if (param.Step == 2)
                {
                    param.Step = -1;
                }
            }
            return true;
        }

        public override bool MultiLedEffectKeyboardRunningLight(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            if (region.LedDynamic.LedTimer == 0)
            {
                region.LedDynamic.RuninglightParam.FirstId = 0;
                region.LedDynamic.LedTimer += 1;
            }

            //第一组跑马灯时取一次颜色
            if (region.LedDynamic.RuninglightParam.FirstId == 0)
            {
                if (ledParam.ColorList.Count == 0)
                {
                    region.LedDynamic.RuninglightParam.Colour = _staticColors[_loopIndex_Run];
                    _loopIndex_Run++;
                    _loopIndex_Run = _loopIndex_Run > _staticColors.Length - 1 ? _loopIndex_Run - _staticColors.Length : _loopIndex_Run;
                }
                else
                {
                    region.LedDynamic.RuninglightParam.Colour = GetOneColorByProfile(ledParam, ref region.LedDynamic.TimeCount);
                }
            }

            //变速
            int limit;
            if (ledParam.Speed == LedSpeed.Slow)
            {
                limit = 80;
            }
            else if (ledParam.Speed == LedSpeed.Fast)
            {
                limit = 40;
            }
            else
            {
                limit = 60;
            }

            region.LedDynamic.RuninglightParam.Flag += interval;

            while (region.LedDynamic.RuninglightParam.Flag >= limit)
            {
                region.LedDynamic.RuninglightParam.Flag -= limit;
            }

            if (region.LedDynamic.RuninglightParam.Flag < interval)
            {
                //计算出各个灯珠的亮度感
                int[] ints = new int[region.LedDynamic.RuninglightParam.Count];
                for (int i = 0; i < region.LedDynamic.RuninglightParam.Count; i++)
                {
                    if ((region.LedDynamic.RuninglightParam.FirstId - i) >= (region.MatrixX * region.MatrixY))    //从后往前，把之前的余晖算出来
                    {
                        ints[i] = region.LedDynamic.RuninglightParam.Ids[(region.MatrixX * region.MatrixY) - 1];
                    }
                    else if ((region.LedDynamic.RuninglightParam.FirstId - i) >= 0)
                    {
                        ints[i] = region.LedDynamic.RuninglightParam.Ids[(region.LedDynamic.RuninglightParam.FirstId - i)];
                    }
                }

                double l_fMod = region.LedDynamic.RuninglightParam.Count; 
                int id = 0;           //记录按键id
                int value = 0;
                for (int j = 0; j < region.MatrixX; j++)
                {
                    for (int k = 0; k < region.MatrixY; k++)
                    {
                        int i = Array.IndexOf(ints, id);
                        if (i >= 0)
                        {
                            value = (int)(region.LedDynamic.RuninglightParam.Colour.R * (l_fMod - i) / l_fMod);
                            region.LedFramMatrix[j, k].R = (byte)((value > 255) ? 255 : value);
                            value = (int)(region.LedDynamic.RuninglightParam.Colour.G * (l_fMod - i) / l_fMod);
                            region.LedFramMatrix[j, k].G = (byte)((value > 255) ? 255 : value);
                            value = (int)(region.LedDynamic.RuninglightParam.Colour.B * (l_fMod - i) / l_fMod);
                            region.LedFramMatrix[j, k].B = (byte)((value > 255) ? 255 : value);
                        }
                        else
                        {
                            region.LedFramMatrix[j, k] = Color.FromRgb(0, 0, 0);
                        }
                        id++;
                    }
                }

                region.LedDynamic.RuninglightParam.FirstId++;
                if (region.LedDynamic.RuninglightParam.FirstId >= (region.MatrixX * region.MatrixY + region.LedDynamic.RuninglightParam.Count))
                {
                    region.LedDynamic.RuninglightParam.FirstId = 0;
                }

                return true;
            }
            return false;
        }

        public override bool MultiLedEffectKeyboardReactive(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            Color color = new Color();
            if (region.LedDynamic.LedTimer == 0)
            {
                region.LedDynamic.LedTimer += 1;
                if (ledParam.ColorList.Count == 0)
                {
                    isRandom = true;
                }
                else
                {
                    isRandom = false;
                    List<Color> lstColor = LedInterface.DataToColorArray(ledParam.ColorList);
                    if (lstColor.Count != 0)
                    {
                        color = LedInterface.GetRandColor(lstColor.ToArray());
                    }

                    foreach (LedReactiveParam param in region.LedDynamic.ReactiveParams)
                    {
                        param.Colour = color;
                    }
                }
            }
            else
            {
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

                bool state = false;
                int k = 0;
                foreach (LedReactiveParam param in region.LedDynamic.ReactiveParams)
                {

                    if (param.Step != -1)
                    {
                        if (param.Step < -1)
                        {
                            k += 1;
                            continue;
                        }

                        state = true;
                        int row = k / region.MatrixY;
                        int col = k % region.MatrixY;
                        region.LedFramMatrix[row, col].R = (byte)(param.Colour.R * (float)param.Opacity);
                        region.LedFramMatrix[row, col].G = (byte)(param.Colour.G * (float)param.Opacity);
                        region.LedFramMatrix[row, col].B = (byte)(param.Colour.B * (float)param.Opacity);

                        if (param.Step == 0)
                        {
                            if (isRandom)
                            {
                                color = LedInterface.GetRandColor(_staticColors);
                                param.Colour = color;
                            }
                            param.Opacity = 1;
                            param.Step = 1;
                        }
                        else if (param.Step == 1)
                        {
                            param.Opacity += 0.5;
                            if (param.Opacity >= 1)
                            {
                                param.Opacity = 1;
                            }
                        }
                        else if (param.Step == 2)
                        {
                            param.Opacity -= fadeStep;
                            if (param.Opacity <= 0)
                            {
                                param.Opacity = 0;
                                param.Step = 3;
                            }
                        }
                        else if (param.Step == 3)
                        {
                            param.Opacity = 0;
                            param.Step = -2;
                        }
                    }

                    k += 1;
                }

                if (!state)
                    return state;
            }

            return true;
        }

        public override bool MultiLedEffectRaindrop(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam)
        {
            ILedTg led = this;

            int i = 0;
            Color[] l_colors = new Color[led.RaindropColorTabel[region.ID].Length];
            Color[] l_fMatrix = new Color[region.MatrixX * region.MatrixY];

            if (ledParam.ColorList.Count == 0)
            {
                l_colors = led.RaindropColorTabel[region.ID];
            }
            else
            {
                for (int j = 0; j < l_colors.Length; j++)
                {
                    l_colors[j] = LedInterface.DataToColorArray(ledParam.ColorList)[0];
                }
            }

            LedInterface.RaindropRun(ref s_randropInfo, ref l_fMatrix, l_colors, region.MatrixX, region.MatrixY, ref s_raindropTempId);

            foreach (LedRaindropParam param in region.LedDynamic.RaindropParams)
            {
                if (param.Step != -1)
                {
                    int j = i / region.MatrixY;
                    int k = i % region.MatrixY;
                    param.ColorId = s_raindropTempId;
                    LedInterface.RaindropTrigger(ref s_randropInfo, ref l_fMatrix, l_colors, j, k, region.MatrixX, region.MatrixY, ref param.ColorId);
                    s_raindropTempId = param.ColorId;
                    param.Step = -1;
                }

                i++;
            }

            for (int j = 0; j < region.MatrixX; j++)
            {
                for (int k = 0; k < region.MatrixY; k++)
                {
                    region.LedFramMatrix[j, k] = l_fMatrix[j * region.MatrixY + k];
                }
            }
            return true;
        }

        public override bool MultiLedEffectLightWave(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            if (region.LedDynamic.LedTimer == 0)
            {
                List<Color> lstColor = LedInterface.DataToColorArray(ledParam.ColorList);
                if (ledParam.ColorList.Count == 0)
                {
                    region.LedDynamic.LightWaveParam.RandColor = new Color[_staticColors.Length];
                    Array.Copy(_staticColors, region.LedDynamic.LightWaveParam.RandColor, _staticColors.Length);
                }
                else
                {
                    region.LedDynamic.LightWaveParam.RandColor = new[] { lstColor[0] };
                }

                region.LedDynamic.LedTimer += 1;
            }

            int i;
            if (ledParam.Speed == LedSpeed.Slow)
            {
                i = (int)(interval * 2 / 3.0);
            }
            else if (ledParam.Speed == LedSpeed.Fast)
            {
                i = (int)(interval * 4 / 2.0);
            }
            else
            {
                i = interval;
            }

            region.LedDynamic.LedTimer += i;
            if (region.LedDynamic.LedTimer > 80)
            {
                region.LedDynamic.LedTimer -= 80;
                ILedTg led = this;
                Color[] l_fMatrix = new Color[region.MatrixX * region.MatrixY];
                LedInterface.LightWaveRun(led.LightWaveArray, region.LedDynamic.LightWaveParam.RandColor, ref l_fMatrix, region.MatrixX, region.MatrixY, ref region.LedDynamic.LightWaveParam.Flag, ref region.LedDynamic.LightWaveParam.Offset);

                for (int j = 0; j < region.MatrixX; j++)
                {
                    for (int k = 0; k < region.MatrixY; k++)
                    {
                        region.LedFramMatrix[j, k] = l_fMatrix[j * region.MatrixY + k];
                    }
                }
            }
            return true;
        }

        public override bool MultiLedEffectRainbowW(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            if (region.LedDynamic.LedTimer == 0)
            {
                List<Color> lstColor = LedInterface.DataToColorArray(ledParam.ColorList);
                if (ledParam.ColorList.Count == 0)
                {
                    region.LedDynamic.RainbowWParam.RandColor = new Color[_staticColors.Length];
                    Array.Copy(_staticColors, region.LedDynamic.RainbowWParam.RandColor, _staticColors.Length);
                }
                else
                {
                    region.LedDynamic.RainbowWParam.RandColor = new[] { lstColor[0] };
                }

                region.LedDynamic.LedTimer += 1;
            }

            int i;
            if (ledParam.Speed == LedSpeed.Slow)
            {
                i = (int)(interval * 2 / 3.0);
            }
            else if (ledParam.Speed == LedSpeed.Fast)
            {
                i = (int)(interval * 4 / 2.0);
            }
            else
            {
                i = interval;
            }

            region.LedDynamic.LedTimer += i;
            if (region.LedDynamic.LedTimer > 100)
            {
                region.LedDynamic.LedTimer -= 100;
                ILedTg led = this;
                Color[] l_fMatrix = new Color[region.MatrixX * region.MatrixY];
                LedInterface.RainbowWRun(led.RainbowArray, region.LedDynamic.RainbowWParam.RandColor, ref l_fMatrix, region.MatrixX, region.MatrixY, ref region.LedDynamic.RainbowWParam.Flag, ref region.LedDynamic.RainbowWParam.Offset);

                for (int j = 0; j < region.MatrixX; j++)
                {
                    for (int k = 0; k < region.MatrixY; k++)
                    {
                        region.LedFramMatrix[j, k] = l_fMatrix[j * region.MatrixY + k];
                    }
                }
            }
            return true;
        }

        public override bool MultiLedEffectSteadyStream(DeviceBase device, TgLedRegion region, ProfileLedParam ledParam, int interval)
        {
            if (region.LedDynamic.LedTimer == 0)
            {
                List<Color> lstColor = LedInterface.DataToColorArray(ledParam.ColorList);
                if (ledParam.ColorList.Count == 0)
                {
                    random = true;
                }
                else
                {
                    random = false;
                    region.LedDynamic.SteadystreamParam.Colour = lstColor[0];
                }

                region.LedDynamic.LedTimer += 1;
            }

            int i;
            if (ledParam.Speed == LedSpeed.Slow)
            {
                i = (int)(interval * 2 / 3.0);
            }
            else if (ledParam.Speed == LedSpeed.Fast)
            {
                i = (int)(interval * 4 / 2.0);
            }
            else
            {
                i = interval;
            }

            region.LedDynamic.SteadystreamParam.Flag += i;
            if (region.LedDynamic.SteadystreamParam.Flag > 70)
            {
                region.LedDynamic.SteadystreamParam.Flag -= 70;
                Color[] l_fMatrix = new Color[region.MatrixX * region.MatrixY];
                if (random)
                {
                    SteadyStreamRun(_staticColors, ref l_fMatrix, region.MatrixX, region.MatrixY, ref region.LedDynamic.SteadystreamParam.Offset);
                }
                else
                {
                    SteadyStreamRun(region.LedDynamic.SteadystreamParam.Colour, ref l_fMatrix, region.MatrixX, region.MatrixY, ref region.LedDynamic.SteadystreamParam.Offset);
                }


                for (int j = 0; j < region.MatrixX; j++)
                {
                    for (int k = 0; k < region.MatrixY; k++)
                    {
                        region.LedFramMatrix[j, k] = l_fMatrix[j * region.MatrixY + k];
                    }
                }
            }

            return true;
        }

        private static readonly uint MAX_RUN_LED = 10;
        private static readonly uint DECAY_RATE = 100 / MAX_RUN_LED;
        private static readonly uint DIFF_LED_NUM = (MAX_RUN_LED / 2);
        
          public static void SteadyStreamRun(Color[] colorArray, ref Color[] colors, int X, int Y, ref int timer)
        {                          
            uint i, j;
            if (timer < Y)
            {
                for (i = 0; i < MAX_RUN_LED; i++)
                {
                    j = (uint)(timer + i + DIFF_LED_NUM);
                    if (j >= MAX_RUN_LED)
                    {
                        j = j - MAX_RUN_LED;
                        if (j < Y)
                        {
                            for (int k = 0; k < X; k++)
                            {
                                if (k % 2 == 0)
                                {
                                    colors[j + ((k) * Y)].A = 255;
                                    colors[j + ((k ) * Y)].R = (byte)(colorArray[k].R - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].R / 100);
                                    colors[j + ((k) * Y)].G = (byte)(colorArray[k].G - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].G / 100);
                                    colors[j + ((k) * Y)].B = (byte)(colorArray[k].B - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].B / 100);
                                }
                                else
                                {
                                    colors[((k + 1) * Y) - 1 - j].A = 255;
                                    colors[((k + 1) * Y) - 1 - j].R = (byte)(colorArray[k].R - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].R / 100);
                                    colors[((k + 1) * Y) - 1 - j].G = (byte)(colorArray[k].G - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].G / 100);
                                    colors[((k + 1) * Y) - 1 - j].B = (byte)(colorArray[k].B - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].B / 100);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < MAX_RUN_LED; i++)
                {
                    j = (uint)(timer + i - DIFF_LED_NUM);
                    if (j <= (2 * Y) && j > Y)
                    {
                        j = (uint)((2 * Y) - j);
                        for (int k = 0; k < X; k++)
                        {
                            if (k % 2 == 0)
                            {
                                colors[j + ((k ) * Y)].A = 255;
                                colors[j + ((k ) * Y)].R = (byte)(colorArray[k].R - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].R / 100);
                                colors[j + ((k ) * Y)].G = (byte)(colorArray[k].G - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].G / 100);
                                colors[j + ((k ) * Y)].B = (byte)(colorArray[k].B - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].B / 100);
                            }
                            else
                            {
                                colors[((k + 1) * Y) - 1 - j].A = 255;
                                colors[((k + 1) * Y) -  1  - j].R = (byte)(colorArray[k].R - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].R / 100);
                                colors[((k + 1) * Y) -  1  - j].G = (byte)(colorArray[k].G - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].G / 100);
                                colors[((k + 1) * Y) -  1  - j].B = (byte)(colorArray[k].B - DECAY_RATE * (MAX_RUN_LED - i) * colorArray[k].B / 100);
                            }
                        }
                    }
                }
            }
            timer++;
            if (timer >= (2 * Y))
            {
                timer = 0;
            }
            
        }

        public static void SteadyStreamRun(Color color, ref Color[] colors, int X, int Y, ref int timer)
        {
            uint i, j;
            if (timer < Y)
            {
                for (i = 0;i < MAX_RUN_LED; i++)
                {
                    j = (uint)(timer + i + DIFF_LED_NUM);
                    if (j >= MAX_RUN_LED)
                    {
                        j = j - MAX_RUN_LED;
                        if (j < Y)
                        {
                            colors[j].A = 255;
                            colors[j].R = (byte)(color.R - DECAY_RATE * (MAX_RUN_LED - i) * color.R / 100);
                            colors[j].G = (byte)(color.G - DECAY_RATE * (MAX_RUN_LED - i) * color.G / 100);
                            colors[j].B = (byte)(color.B - DECAY_RATE * (MAX_RUN_LED - i) * color.B / 100);
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < MAX_RUN_LED; i++)
                {
                    j = (uint)(timer + i - DIFF_LED_NUM);
                    if (j <= (2 * Y) && j > Y)
                    {
                        j = (uint)((2 * Y) - j);
                        colors[j].A = 255;
                        colors[j].R = (byte)(color.R - DECAY_RATE * (MAX_RUN_LED - i) * color.R / 100);
                        colors[j].G = (byte)(color.G - DECAY_RATE * (MAX_RUN_LED - i) * color.G / 100);
                        colors[j].B = (byte)(color.B - DECAY_RATE * (MAX_RUN_LED - i) * color.B / 100);
                    }
                }
            }

            for (i = 0; i < Y; i++)
            {
                colors[(2 * Y) - 1 - i] = colors[i];
            }
            for (i = 0; i < Y; i++)
            {
                colors[(2 * Y) + i].A = colors[(4 * Y) + i].A = colors[i].A;
                colors[(2 * Y) + i].R = colors[(4 * Y) + i].R = colors[i].R;
                colors[(2 * Y) + i].G = colors[(4 * Y) + i].G = colors[i].G;
                colors[(2 * Y) + i].B = colors[(4 * Y) + i].B = colors[i].B;

                colors[(3 * Y) + i].A = colors[Y + i].A = colors[Y + i].A;
                colors[(3 * Y) + i].R = colors[Y + i].R = colors[Y + i].R;
                colors[(3 * Y) + i].G = colors[Y + i].G = colors[Y + i].G;
                colors[(3 * Y) + i].B = colors[Y + i].B = colors[Y + i].B;
            }

            timer++;
            if (timer >= (2 * Y))
            {
                timer = 0;
            }
        }
        #endregion

        #endregion

        
        #region Audiovisualizer
        private AudiovisualDataParam _audioParam
        {
            get { return new AudiovisualDataParam(6, VA1, 0.85f); }
        }
        public override AudiovisualDataParam AudioParam
        {
            get { return _audioParam; }
        }

        public override List<int> MiddleKeyCode { get; } = new List<int>()
        {
            34,35,36,37,38,39,40,41,42,43,44,110,
            58,59,60,61,62,63,64,65,66,67,68,105,
            80,82,83,84,85,86,87,88,89,90,91,72,
            100,102,103,104,105,106,107,108,109,88,89,47
        };

        public override List<int> FirstColumnKeys { get; } = new List<int>()
        {
            106,122,138,154,170
        };

        public override List<int> LastColumnKeys { get; } = new List<int>()
        {
            122,138,154,170,186
        };

        public override bool IsSupportAudioCustom
        {
            get { return true; }
        }

        public override bool IsSuppportAdjustSleepTime
        {
            get { return false; }
        }
        #endregion

        public override bool GetHardWare()
        {
            Array.Clear(KeyButtonIdList, 0, KeyButtonIdList.Length);
            IsVirtual = new bool[256]{
                false,false,false,false,false,false,false,false,//0~7
                false,false,false,false,false,false,false,false,//8~15
                false,false,false,false,false,false,false,false,//16~23
                false,false,false,false,false,false,false,false,//24~31
                false,false,false,false,false,false,false,false,//32~39
                false,false,false,false,false,false,false,false,//40~47
                true,true,true,true,true,true,true,true,//48~55
                true,true,true,true,true,true,true,true,//56~63
                false,false,false,true,true,true,true,false,//64~71
                true,true,true,true,false,false,true,false,//72~79
                false,false,false,false,false,false,false,false,//80~87
                false,false,false,false,false,false,false,false,//88~95
                false,false,false,false,false,false,false,false,//96~103
                false,false,false,false,false,false,false,false,//104~111
                false,false,false,false,false,false,false,false,//112~119
                false,false,false,false,false,false,false,false,//120~127
                true,true,true,true,true,true,true,true,//128~135
                true,true,true,true,true,true,true,true,//136~143
                true,true,true,true,true,true,true,true,//144~151
                true,true,true,true,false,false,false,false,//152~159
                false,false,false,false,false,false,false,false,//160~167
                false,false,false,false,false,false,false,false,//168~175
                false,false,false,false,false,false,false,false,//176~183
                false,false,false,false,false,false,false,false,//184~191
                false,false,false,false,false,false,false,false,//192~199
                false,false,false,false,false,false,false,false,//200~207
                false,false,false,false,false,false,false,false,//208~215
                false,false,false,false,false,false,false,false,//216~223
                false,false,false,false,false,false,false,false,//224~231
                false,false,false,false,false,false,false,false,//232~239
                false,false,false,false,false,false,false,false,//240~247
                false,false,false,false,false,false,false,false//248~255
            };

            Thread.Sleep(10);

            uint keyCount = 0;
            int k = 0;
            do
            {
                byte[] keyList = new byte[256];
                keyCount = HidDevice.GetKeyIdList(ref keyList, 256);

                if (keyCount < (ulong)ProfileDefalut.ButtonsParam.Count)
                {
                    Thread.Sleep(100);
                }

                KeyButtonIdList = keyList;
                k += 1;
            } while ((keyCount < (ulong)ProfileDefalut.ButtonsParam.Count) && (k < 10));

            KeyButtonCount = 0;
            foreach (byte t in KeyButtonIdList)
            {
                if (t != 0)
                    KeyButtonCount += 1;
            }

            bool state;
            state = (KeyButtonCount != 0);

            if (state)
            {
                this.AddVirtualKey();
            }

            if (state && IsLedDevice)
            {
                byte[] regionlist = new byte[256];

                int j = 0;
                uint regionCount;
                do
                {
                    regionCount = HidDevice.GetLedIdList(ref regionlist, regionlist.Length);
                    j++;
                } while ((regionCount <= 0) && (j < 10));

                if ((state = (regionCount != 0)) == false)
                {
                    return state;
                }

                RegionList.Clear();
                for (int i = 0; i < (int)regionCount; i++)
                {
                    TgLedRegion region = new TgLedRegion();
                    region.LedId = regionlist[i];
                    region.ID = i;
                    region.NameId = RegionNameLangId[i];

                    List<byte> bytes = new List<byte>();
                    state = HidDevice.GetLedAttribute(region.LedId, out region.LedType, out region.Fps, out region.MatrixX, out region.MatrixY, out bytes);
                    if (state == true)
                    {
                        region.EffectList.Clear();
                        foreach (var t in bytes)
                        {
                            if (t < 23)
                            {
                                region.EffectList.Add(t);
                            }
                            else if ((t ==(int) LedEffectIndex.ExAsWave) || (t == (int)LedEffectIndex.ExAsRipple) || (t == (int)LedEffectIndex.ExAsEnergy)
                                || (t == (int)LedEffectIndex.ExAsReactive) || (t == (int)LedEffectIndex.ExAsSpectrum) || (t == (int)LedEffectIndex.ExAsAll_light)
                                || (t == (int)LedEffectIndex.ExMatrix) || (t == (int)LedEffectIndex.ExGame) || (t == (int)LedEffectIndex.ExAnalog))
                            {
                                region.EffectList.Add(t);
                            }
                        }

                        if (this is ILedV2)
                        {
                            region.LedType = LedRegionType[i];
                        }
#if !LED_STATIC
                        region.LedType = LedRegionType[i];
#endif
                        region.InitLedDynamicParam();

#if !LED_STATIC
                        LedInterface.SortLedEffect(this as ILed, i, ref region.EffectList);
#endif
                        if (i == 0)
                        {
                            region.EffectList.Add((byte)LedEffectIndex.ExStatic);
                            region.EffectList.Add((byte)LedEffectIndex.ExSideStatic);
                            if (!region.EffectList.Contains((byte)LedEffectIndex.ColorShift))
                                region.EffectList.Add((byte)LedEffectIndex.ChangingColor);
                            region.EffectList.Add((byte)LedEffectIndex.ExBreathing);
                            if (!region.EffectList.Contains((byte)LedEffectIndex.ColorfulBreathing))
                                region.EffectList.Add((byte)LedEffectIndex.Colorful);
                            region.EffectList.Add((byte)LedEffectIndex.ExTailLight);
                            region.EffectList.Add((byte)LedEffectIndex.ExAura);
                            region.EffectList.Add((byte)LedEffectIndex.ExStarlit);
                            if (!region.EffectList.Contains((byte)LedEffectIndex.RandomWave))
                                region.EffectList.Add((byte)LedEffectIndex.ExRunningLight);
                            region.EffectList.Add((byte)LedEffectIndex.ExRibbon);
                            region.EffectList.Add((byte)LedEffectIndex.ExLayerBloom);
                            if (!region.EffectList.Contains((byte)LedEffectIndex.WaterRipple))
                                region.EffectList.Add((byte)LedEffectIndex.ExRipple);
                            if (!region.EffectList.Contains((byte)LedEffectIndex.RippleHalfRainbow))
                                region.EffectList.Add((byte)LedEffectIndex.ExRaindrop);
                            if (!region.EffectList.Contains((byte)LedEffectIndex.AquaMoa))
                                region.EffectList.Add((byte)LedEffectIndex.ExEnergy);
                            if (!region.EffectList.Contains((byte)LedEffectIndex.ReactiveLight))
                                region.EffectList.Add((byte)LedEffectIndex.ExReactive);
                            if (!region.EffectList.Contains((byte)LedEffectIndex.ExAsReactive))
                                region.EffectList.Add((byte)LedEffectIndex.ExSpecify);
                            region.EffectList.Add((byte)LedEffectIndex.ExMatrix);
                            region.EffectList.Add((byte)LedEffectIndex.ExGame);
                            region.EffectList.Add((byte)LedEffectIndex.ExAnalog);

                            region.EffectList.Add((byte)LedEffectIndex.ExSleep);
                        }
                        else if (i == 1)
                        {
                            region.EffectList.Add((byte)LedEffectIndex.ExStatic);
                        }
                        RegionList.Add(region);
                    }
                }

            }

            if (state && this is IBattery)
            {
                IBattery battery = (IBattery)this;
                byte productState = 0;
                byte battValue = 0;
                byte lightValue = 0;
                byte reportRate = 0;
                BatteryInterface.GetBattery(battery, ref productState, ref battValue, ref lightValue, ref reportRate);
            }

            if (state && this is IPerformaceInterface)
            {
                byte performaceStatus = 0;

                HidDevice.GetPerformaceStatus(ref performaceStatus);

                IPerformaceInterface perInterface = this as IPerformaceInterface;
                if (perInterface != null)
                    perInterface.PerformaceStatus = performaceStatus;
            }
             return state;
        }

        public bool SetRTAdapative(bool open)
        {
            return HidDevice.SetRTAdaptive((byte)(open ? 1 : 0));
        }
        public bool GetRTAdapative(ref bool open)
        {
            byte value = 0;
            bool state = HidDevice.GetRTAdaptive(ref value);
            if (state)
            {
                open = (value == 1);
            }
            return state;
        }

        public double MinValue { get { return 0.0; } }
        public double MaxValue { get { return 0.08; } }
        public double CurrentValue { get { return 0.04; } }

        public bool SetDeadZoneValue(byte value)
        {
            return HidDevice.SetDeadZoneAdjustment(1, (short)value);
        }

        public byte GetDeadZoneValue()
        {
            short value = 0;
            HidDevice.GetDeadZoneAdjustment(1, ref value);
            return (byte)value;
        }

       public byte[] SupportAxisTypes { get { return new byte[] {0,1,2,3,4,5,6,7,8}; } }

        public bool GetAxisType(byte[] keys, ref byte[] types)
        {
            return HidDevice.GetMixedAxis(keys, ref types);
        }

        public bool SetAxisType(byte[] keys, byte type)
        {
            return HidDevice.SetMixedAxis(keys, type); 
        }

        public override bool IsSupportSTFunction { get { return true; } }

        public bool EntryTravelCalibrationMode()
        {
            return HidDevice.SetTravelCalibration(true);
        }

        public bool ExitTravelCalibrationMode()
        {
            return HidDevice.SetTravelCalibration(false);
        }

        public override Thickness PresetDksMargin
        {
            get { return new Thickness(0.0, -130.0, 0.0, 0.0); }
        }

        Thickness _rtProductMargin = new Thickness(0);
        public override Thickness RTProductMargin
        {
            get { return _rtProductMargin; }
        }


        Dictionary<int, int> _keyboardReport;
        public override Dictionary<int, int> KeyboardReport
        {
            get
            {
                return _keyboardReport;
            }
        }

        public override bool IsSupportReport
        {
            get
            {
                return true;
            }
        }
    }
}
