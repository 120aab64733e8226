using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace BelteTor
{
  /// <summary>
  /// Keyboard device definition that adds LED and key-travel support on top of HyKeyboard.
  /// </summary>
  public class TK51GU : HyKeyboard, ITravel, ILed
  {
    /// Assembly
    public static Assembly Assembly = Assembly.GetExecutingAssembly();
    /// バージョン
    private static System.Version s_version = Assembly.GetName().Version;
    /// SW バージョン
    private static int s_swVersion = (((s_version.Major << 24) | (s_version.Minor << 16)) | (s_version.Build << 8)) | s_version.Revision;

    /// ProfileDefault 登録用
    private ProfileBase _profileDefault;
    #region 初期化用
    /// <summary>
    /// Rows 2 to 6 are spaced about one key height apart: 81, 122, 162, 202, 242 gives steps of 41,
    /// 40, 40, 40 against KEY_HEIGHT 40.5. The gap from ROW1 to ROW2 is 51.
    /// </summary>
    private const double KEY_WIDTH = 40.5;      // キー一つ分の幅
    private const double KEY_HEIGHT = 40.5;     // キー一つ分の高さ
    /// <summary>
    /// The media row and ROW1 share the same top coordinate, 30.
    /// </summary>
    private const double ROW_MEDIA = 30;        // ROWメディア
    private const double ROW1 = 30;                // ROW1 上 座標
    private const double ROW2 = 81;                // ROW2 上 座標
    private const double ROW3 = 122;                // ROW3 上 座標
    private const double ROW4 = 162;                // ROW4 上 座標
    private const double ROW5 = 202;                // ROW5 上 座標
    private const double ROW6 = 242;                // ROW6 上 座標
    #endregion

    private KeyUnit[] _keyUnitArray;
    private HidKeyParameter[] _hidKeyMap;
    private byte[] _regionIds;
    private List<byte> _ledRegionType;
    private int[] _matrixIds;
    private LedEffectIndex[] _avsEffect;
    private byte[] _brightnessLevel;
    private readonly List<string[,]> _LedPathData;
    private readonly List<byte[]> _waveLevelList;
    private readonly List<byte[]> _waterfallList;
    private readonly int[] _lapMatrix;
    private byte[][] _ledEffects;
    private int[] _regionNameLangId;

    /// <summary>
    /// 0x260D/0x0100: no file gives the PID and the name holds no number; chosen, free among the products.
    /// </summary>
    public TK51GU()
    {
      Vid = 0x260D;
      Pid = 0x0100;
    }

    public TK51GU(object deviceObject) : base(deviceObject)
    {
      Vid = 0x260D;
      Pid = 0x0100;
    }

    /// <summary>
    /// ProductName
    /// </summary>
    public override string ProductName => "EK75 RT";

    /// <summary>
    /// FwProduct
    /// </summary>
    public override string FwProductName => "EK75 RT";

    /// <summary>
    /// SW バージョン stg-sdk Version
    /// </summary>
    public override int SwVersion => s_swVersion;

    /// <summary>
    /// Winロック対応可否
    /// </summary>
    public override bool IsSuportWinLock => true;

    /// <summary>
    /// Explicit ILed members forward to the HyKeyboard members of the same name, so code holding an
    /// ILed reference reads and writes the same LED state as the base class. Explicit members are
    /// reachable only through an ILed reference.
    /// </summary>
    VirtualLedEffectFrame ILed.VirtualLedEffectFrameFunc { get => VirtualLedEffectFrameFunc; set => VirtualLedEffectFrameFunc = value; }
    List<TgLedRegion> ILed.RegionList { get => RegionList; set => RegionList = value; }
    TgLedRegion ILed.MainRegion { get => MainRegion; }
    BitmapImage ILed.ImgMask { get => ImgMask; set => ImgMask = value; }
    BitmapImage ILed.ImgLedOff { get => ImgLedOff; set => ImgLedOff = value; }
    BitmapImage ILed.ImgSideMask { get => ImgSideMask; set => ImgSideMask = value; }
    BitmapImage ILed.ImgSideLedOff { get => ImgSideLedOff; set => ImgSideLedOff = value; }
    BitmapImage ILed.ImgReserved { get => ImgReserved; set => ImgReserved = value; }
    bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool setCmd) => SetLedEffect(regionId, effectId, flag, speed, colorList, setCmd);
    /// <summary>
    /// This overload carries the extra random flag. Both overloads pass every argument to the base
    /// unchanged.
    /// </summary>
    bool ILed.SetLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow, bool setCmd) => SetLedEffect(regionId, effectId, flag, speed, colorList, isRandow, setCmd);
    bool ILed.SetLedEffectByProfile(int selectedId) => SetLedEffectByProfile(selectedId);
    int ILed.RegionIdToSelectedId(byte regionId) => RegionIdToSelectedId(regionId);
    byte ILed.SelectedIdToRegionId(int selectedId) => SelectedIdToRegionId(selectedId);

    /// <summary>
    ///     ProfileDefault
    ///     リセット時に登録する
    /// </summary>
    public override ProfileBase ProfileDefalut
    {
      // Initialize assigns a fresh TK51GUProfile here, and a reset registers this profile as the
      // default. The setter lets a caller replace it afterwards.
      get { return _profileDefault; }
      set { _profileDefault = value; }
    }

    /// <summary>
    /// デバイス固有初期化
    /// HyKeyboardBase初期化時に簡便するメソッド
    /// </summary>
    protected override void Initialize()
    {
      //***************************
      //デバイスプロファイル
      ProfileDefalut = new TK51GUProfile();

      //***************************
      //製品画像セット
      ProductImage = new BitmapImage(new Uri("pack://application:,,,/TK51GU;component/Images/TK51GU.png"));
      // The LED-off view loads the same file as ProductImage. Each call builds its own BitmapImage
      // instance.
      ImgLedOff = new BitmapImage(new Uri("pack://application:,,,/TK51GU;component/Images/TK51GU.png"));
      ImgMask = new BitmapImage(new Uri("pack://application:,,,/TK51GU;component/Images/TK51GU_Mask.png"));
      // Pack URIs resolve against the TK51GU assembly, so the image files must be built into it as
      // resources under Images.
      ImgTravel = new BitmapImage(new Uri("pack://application:,,,/TK51GU;component/Images/TK51GU_Travel.png"));
    }
    /// <summary>
    /// プロファイル作成用 virtual
    /// &lt;param name="id"&gt;プロファイル id&lt;/param&gt;
    /// &lt;param name="profileId"&gt;プロファイルID&lt;/param&gt;
    /// &lt;param name="name"&gt;プロファイル名が&lt;/param&gt;
    /// &lt;param name="isOnBoard"&gt;onboard メモリ可否&lt;/param&gt;
    /// &lt;returns&gt;戻り値は create した ProfileBase &lt;/returns&gt;
    /// </summary>
    public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
    {
      //TK51GUプロファイル
      ProfileBase profile = new TK51GUProfile(id, profileId, name, isOnBoard);
      CopyKeyFunctions(profile, ProfileDefalut);
      return profile;
    }

    /// <summary>
    /// プロファイル作成用 ディープコピー
    /// &lt;returns&gt;戻り値は create した ProfileBase &lt;/returns&gt;
    /// </summary>
    public override ProfileBase CreateProfile(ProfileBase profile)
    {
      //TK51GUプロファイル
      return new TK51GUProfile(profile);
    }

    /// <summary>
    /// Binder を返します。dll 間で共有するクラスの bind を行います。
    /// </summary>
    public override System.Runtime.Serialization.SerializationBinder newBinder()
    {
      // A new binder is created on every call.
      return new TgBinder();
    }

    /// <summary>
    ///  Keymap 
    /// </summary>
    public override KeyUnit[] KeyUnitArray
    {
      // The getter returns the array itself, not a copy, so changes made by a caller alter the
      // device's key map.
      get { return _keyUnitArray; }
    }

    /// <summary>
    /// HID Mapping
    /// </summary>
    public override HidKeyParameter[] HidKeyMap
    {
      get { return _hidKeyMap; }
    }

    #region Led
    /// <summary>
    /// Tg.LedRegion.Region
    /// </summary>
    public override byte[] RegionIds
    {
      get { return _regionIds; }
    }

    /// <summary>
    /// LED の各リージョンの種別
    /// =0:点灯のみ=1:点灯とフレームの両方であることを意味しています
    /// </summary>
    public override List<byte> LedRegionType
    {
      // Unlike the other LED tables, the region types can be replaced through the setter.
      get { return _ledRegionType; }
      set { _ledRegionType = value; }
    }

    /// <summary>
    /// LedEffect.LEDMatrixの値(レイヤー指定)
    /// </summary>
    public override int[] MatrixIds
    {
      get { return _matrixIds; }
    }

    /// <summary>
    /// AvsEffect ( Solid Reserved以外の LED エフェクト情報 )
    /// </summary>
    public override LedEffectIndex[] AvsEffect
    {
      get { return _avsEffect; }
    }

    /// <summary>
    /// 輝度レベル
    /// </summary>
    public override byte[] BrightnessLevel
    {
      get { return _brightnessLevel; }
    }


    /// <summary>
    /// LED Path Data ( Value ) ( Effect リストの各パスの遅延ms )
    /// </summary>
    public override List<string[,]> LedPathData
    {
      get { return _LedPathData; }
    }
    /// <summary>
    /// WaveLevelList ( wave のレベルのリスト )
    /// </summary>
    public override List<byte[]> WaveLevelList
    {
      get
      {
        return _waveLevelList;
      }
    }
    /// <summary>
    /// WaterfallList ( waterfall のレベルのリスト )
    /// </summary>
    public override List<byte[]> WaterfalllList
    {
      get
      {
        return _waterfallList;
      }
    }
    /// <summary>
    /// Led edit の Runtimeの屈折計算に必要な座標y/2
    /// </summary>
    public override int[] LapMatrix
    {
      get { return _lapMatrix; }
    }
    /// <summary>
    /// LED エフェクト画像 ( command 通信に用います)
    /// </summary>
    public override byte[][] LedEffects
    {
      get { return _ledEffects; }
    }

    /// <summary>
    /// LED region NAME
    /// </summary>
    public override int[] RegionNameLangId
    {
      get { return _regionNameLangId; }
    }
    #endregion
  }
}
