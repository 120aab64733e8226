using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Media.Imaging;
using LangLibrary;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// Common core of every device (keyboards, mice, dongles): identity, support flags, the
    /// profile store and its files, the macro and text lists shared by all devices, the
    /// profile events and the page and label slots the program fills.
    /// The constructors call Initialize(), where each product loads its images and defaults.
    /// Profiles are stored one file per profile ("ID.FILE_EXT" in profileDirectory), written with
    /// BinaryFormatter and read back through the product's binder from newBinder().
    /// </summary>
    public abstract class DeviceBase
    {
        #region デリゲート
        /// <summary> プロファイル選択変更の通知 </summary>
        public delegate void ProfileSelectedChangedEvent(byte profileId, int selectedId, int oldSelId);

        /// <summary> プロファイル切替の通知 </summary>
        public delegate void SwicthProfilesNotifyEvent();
        #endregion

        #region イベント
        /// <summary> プロファイル選択変更（ページが足したり外したりする） </summary>
        public ProfileSelectedChangedEvent ProfileSelectedChanged;

        /// <summary> プロファイル切替開始 </summary>
        public SwicthProfilesNotifyEvent SwicthProfilesNotifty;

        /// <summary> Jmキーボードが外された </summary>
        public static Action JmKeyboardRemove;
        #endregion

        #region 共通リスト（全デバイス共有）

        /// <summary> マクロ情報 </summary>
        public static ObservableCollection<MacroInfo> ObscMacroInfo = new ObservableCollection<MacroInfo>();

        /// <summary> マクロ（情報と行）。ファイルはGlobal.MacroDirectoryに一つずつ </summary>
        public static ObservableCollection<MacroPackage> ObscMacroPkg = new ObservableCollection<MacroPackage>();

        /// <summary> テキスト </summary>
        public static ObservableCollection<TextBase> ObscTexts = new ObservableCollection<TextBase>();
        #endregion

        #region プロテクトメンバ変数
        /// <summary> プロファイル一覧 </summary>
        protected ObservableCollection<ProfileBase> _obscProfiles = new ObservableCollection<ProfileBase>();

        /// <summary> 選択中のプロファイル番号 </summary>
        protected int _sel_profile_id;

        /// <summary> デバイス側から切り替えられたプロファイル番号 </summary>
        protected int _proactiveSelProfileId;
        #endregion

        #region プライベートメンバ変数
        private IniOperator _ini;
        #endregion

        #region コンストラクタ
        /// <summary> コンストラクタ </summary>
        protected DeviceBase()
        {
            Initialize();
        }

        /// <summary> コンストラクタ </summary>
        protected DeviceBase(ushort vid, ushort pid)
        {
            Vid = vid;
            Pid = pid;
            Initialize();
        }

        /// <summary> コンストラクタ（deviceObject: 見つかったデバイスの情報） </summary>
        protected DeviceBase(ushort vid, ushort pid, object deviceObject)
        {
            Vid = vid;
            Pid = pid;
            DeviceObject = deviceObject;
            Initialize();
        }
        #endregion

        #region 識別
        public ushort Vid { get; protected set; }
        public ushort Pid { get; protected set; }

        /// <summary> 見つかったデバイスの情報（コンストラクタに渡されたもの） </summary>
        public object DeviceObject { get; protected set; }

        /// <summary> 商品名 </summary>
        public virtual string ProductName { get { return string.Empty; } }

        /// <summary> swのバージョン </summary>
        public virtual int SwVersion { get { return 0; } }

        /// <summary> ファームウェア上の商品名 </summary>
        public virtual string FwProductName { get { return ProductName; } }

        /// <summary> fwのバージョン </summary>
        public int FwVersion { get; protected set; }

        public DeviceType DevType { get; protected set; }
        /// <summary> The opened interface's path; setting it also takes the serial number </summary>
        public string DevicePath
        {
            get { return _devicePath; }
            protected set
            {
                _devicePath = value;
                SerialNumber = ReadSerialNumber(value);
            }
        }
        private string _devicePath;

        public string SerialNumber { get; protected set; }

        /// <summary>
        /// The HID serial string of the interface at path, or the path where the device has none.
        /// </summary>
        private static string ReadSerialNumber(string path)
        {
            try
            {
                string serial = HidSharp.DeviceList.Local.GetHidDevices().FirstOrDefault(d => d.DevicePath == path)?.GetSerialNumber();
                return string.IsNullOrEmpty(serial) ? path : serial;
            }
            catch (Exception)
            {
                return path;
            }
        }

        /// <summary> デバイスが使える状態 </summary>
        public bool IsActive { get; protected set; }

        /// <summary> 通信（ファミリーが自分の型で開く） </summary>
        public UsbHidDevice.UsbHidDeviceBase HidDevice { get; protected set; }

        /// <summary> ファームウェアの種類（通信から） </summary>
        public virtual FirmwareType FwType
        {
            get { return HidDevice != null ? HidDevice.FwType : default(FirmwareType); }
        }
        #endregion

        #region 対応フラグ
        public bool IsSupportLed { get { return this is ILed; } }
        public bool IsLedDevice { get { return this is ILed; } }
        public bool IsSupportDpi { get { return this is IDpi; } }
        public bool IsSupportDpiLed { get { return this is IDpiLed; } }
        public bool HasBattery { get { return this is IBattery; } }
        public bool HasLcd { get { return this is ILcd || this is IJmLcd; } }
        public bool IsWirelessDevice { get { return this is IWireless; } }
        public bool IsSupportSensorCalibrate { get { return this is ISensorCalibrate; } }
        public bool IsBtDevice { get; protected set; }

        /// <summary> リフト距離を設定できる </summary>
        public bool IsSupportLifted { get { return this is ILiftedJm || this is ILiftedThreeJm; } }

        /// <summary> 通知を出すデバイス（Initializeで設定） </summary>
        public bool IsSupportNotification { get; set; }

        /// <summary> ドライバ機能が使える（プログラムが設定） </summary>
        public bool IsSupportDriverFunc { get; set; } = true;

        /// <summary> Tgの命令（Welveren）で話すデバイス </summary>
        public bool IsWelverenDevice { get { return this is TgDeviceBase; } }

        /// <summary> キー応答時間を設定できる（Initializeで設定） </summary>
        public bool IsSupportResponseTime { get; protected set; }

        /// <summary> 遠距離モードを設定できる（Initializeで設定） </summary>
        public bool IsSupprotLongDistanceMode { get; protected set; }
        public virtual bool IsJxFirmware { get { return false; } }
        public virtual bool IsEnableReportRateEdit { get { return true; } }
        public virtual bool IsSupportLcdOpenSwitch { get { return false; } }
        public virtual bool IsSupportThree { get { return false; } }
        public virtual bool IsSupport0Ms { get { return false; } }

        #region ページが問う（AIキー）
        /// <summary>
        /// The site the AI key (function 0x5F) opens. No file gives it: read from the device's
        /// config.ini, [Function] AiWebsite.
        /// </summary>
        public string Ai_Website { get { return Ini.GetValue("Function", "AiWebsite", ""); } }
        #endregion

        /// <summary> 手動で変更中（デバイスからの通知を無視する） </summary>
        public bool IsManualSetDpi { get; set; }
        public bool IsManualSetProfile { get; set; }
        public bool IsManualSetLed { get; set; }

        /// <summary> プロファイル切替が終わった </summary>
        public bool IsSwitchProfileFinished { get; protected set; } = true;

        /// <summary> Fnキーが押されている </summary>
        public bool IsFnButtonPressed { get; set; }

        /// <summary> 前回のHIDボタン状態 </summary>
        public int PreHidButtonFlag { get; set; }

        /// <summary> デバイス上の名前の長さ </summary>
        public virtual int NameSize { get { return 0; } }

        /// <summary> 板載プロファイルの数 </summary>
        public virtual uint MAX_MEMORY_PROFILE { get { return 1; } }

        /// <summary> リフト距離の表示名 </summary>
        public List<string> LiftedModels { get; } = new List<string>();
        #endregion

        #region 画像
        public BitmapImage ProductImage { get; set; }
        public BitmapImage ImgMask { get; set; }
        public BitmapImage ImgLedOff { get; set; }
        public BitmapImage ImgSideMask { get; set; }
        public BitmapImage ImgSideLedOff { get; set; }
        public BitmapImage ImgReserved { get; set; }
        public BitmapImage ImgTravel { get; set; }

        /// <summary> 正面／側面の画像の大きさ（ImgLedOff／ImgSideLedOffから） </summary>
        public double PicWidthFront { get { return ImgLedOff != null ? ImgLedOff.PixelWidth : 0; } }
        public double PicHeightFront { get { return ImgLedOff != null ? ImgLedOff.PixelHeight : 0; } }
        public double PicWidthSide { get { return ImgSideLedOff != null ? ImgSideLedOff.PixelWidth : 0; } }
        public double PicHeightSide { get { return ImgSideLedOff != null ? ImgSideLedOff.PixelHeight : 0; } }

        /// <summary> RT設定画面の商品画像の位置 </summary>
        public virtual Thickness RTProductMargin { get { return new Thickness(0); } }

        /// <summary> RT設定画面のヒントの位置 </summary>
        public virtual Thickness RtSelectTipsMargin { get { return new Thickness(0); } }
        #endregion

        #region LED
        /// <summary> LEDの領域（ILedの機器、RegionIdToSelectedIdの番号順） </summary>
        public List<TgLedRegion> RegionList { get; set; } = new List<TgLedRegion>();

        /// <summary> 主な領域（先頭、領域がなければnull） </summary>
        public TgLedRegion MainRegion
        {
            get { return RegionList.Count > 0 ? RegionList[0] : null; }
        }

        /// <summary> ソフトウェア効果のフレームを受け取る </summary>
        public VirtualLedEffectFrame VirtualLedEffectFrameFunc { get; set; }
        #endregion

        #region ページ・ラベル
        /// <summary> ページ（ボタン/ページ番号で引く、無いページはnull） </summary>
        public ObservableCollection<UiLibrary.FrameSubPage> ObscPages { get; } = new ObservableCollection<UiLibrary.FrameSubPage>();

        /// <summary> キー／ボタン（通常レイヤー） </summary>
        public ObservableCollection<KeyButtonParamBase> ObscKeyButtons { get; set; } = new ObservableCollection<KeyButtonParamBase>();

        /// <summary> キー／ボタン（Fnレイヤー） </summary>
        public ObservableCollection<KeyButtonParamBase> ObscFnKeyButtons { get; set; } = new ObservableCollection<KeyButtonParamBase>();

        /// <summary> 選択中のキー </summary>
        public KeyButtonParamBase CurrentButton { get; set; }

        /// <summary> 選択中のレイヤー（0: 通常, 1: Fn） </summary>
        public byte sel_fn_layer { get; set; }

        public List<LabelParamBase> ListLabelParams { get; set; } = new List<LabelParamBase>();
        public List<LabelParamBase> ListFnLabelParams { get; set; } = new List<LabelParamBase>();
        public List<KeyTravelLabelParam> ListTravelParams { get; set; } = new List<KeyTravelLabelParam>();
        #endregion

        #region プロファイル
        /// <summary> プロファイル一覧 </summary>
        public ObservableCollection<ProfileBase> ObscProfiles
        {
            get { return _obscProfiles; }
            set { _obscProfiles = value; }
        }

        /// <summary> 最後に保存したプロファイル（変更の比較用） </summary>
        public ObservableCollection<ProfileBase> ObscProfileBackup { get; set; } = new ObservableCollection<ProfileBase>();

        /// <summary> プロファイル一覧の表示用情報 </summary>
        public ObservableCollection<ProfileInfomation> ObscProfileInfo { get; set; } = new ObservableCollection<ProfileInfomation>();

        /// <summary> デフォルトプロファイル </summary>
        public virtual ProfileBase ProfileDefalut { get; set; }

        /// <summary>
        /// Index of the selected profile. Setting another index calls ProfileSelectedChangedFunc
        /// with the new profile's slot, the new index and the old one.
        /// </summary>
        public int sel_profile_id
        {
            get { return _sel_profile_id; }
            set
            {
                int old = _sel_profile_id;
                if (value == old)
                {
                    return;
                }
                _sel_profile_id = value;
                if (value >= 0 && value < ObscProfiles.Count)
                {
                    ProfileSelectedChangedFunc(ObscProfiles[value].ProfileId, value, old);
                }
            }
        }

        /// <summary> 選択中のプロファイルのデバイス上の番号 </summary>
        public byte sel_profile
        {
            get { return CurrentProfile == null ? (byte)0 : CurrentProfile.ProfileId; }
        }

        /// <summary> 選択中のプロファイル（範囲外ならnull） </summary>
        public ProfileBase CurrentProfile
        {
            get { return _sel_profile_id >= 0 && _sel_profile_id < ObscProfiles.Count ? ObscProfiles[_sel_profile_id] : null; }
        }

        /// <summary> プロファイルの保存先 </summary>
        public string profileDirectory
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Profiles", ProductName); }
        }

        /// <summary> デバイスの設定ファイル（profileDirectory\config.ini） </summary>
        public IniOperator Ini
        {
            get
            {
                if (_ini == null)
                {
                    Directory.CreateDirectory(profileDirectory);
                    _ini = new IniOperator(Path.Combine(profileDirectory, "config.ini"));
                }
                return _ini;
            }
        }
        #endregion

        #region パブリック メソッド
        /// <summary> プロファイルを生成する </summary>
        public virtual ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new ProfileBase(id, profileId, name, isOnBoard);
        }

        /// <summary> プロファイルを生成する（コピー用） </summary>
        public virtual ProfileBase CreateProfile(ProfileBase profile)
        {
            return new ProfileBase(profile);
        }

        /// <summary> UBinderを生成する </summary>
        public virtual SerializationBinder newBinder()
        {
            return new UBinder();
        }

        /// <summary> Deep copy through a BinaryFormatter round trip with this device's binder. </summary>
        public T Clone<T>(T obj)
        {
            if (obj == null)
            {
                return default(T);
            }
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                formatter.Binder = newBinder();
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// Reads every stored profile of this device, in ID order. A file that does not read
        /// back as a profile is skipped.
        /// </summary>
        public void GetHardDiskProfile(out ObservableCollection<ProfileBase> profiles)
        {
            List<ProfileBase> list = new List<ProfileBase>();
            if (Directory.Exists(profileDirectory))
            {
                foreach (string file in Directory.GetFiles(profileDirectory, "*." + ProfileBase.FILE_EXT))
                {
                    try
                    {
                        using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                        {
                            BinaryFormatter formatter = new BinaryFormatter();
                            formatter.Binder = newBinder();
                            ProfileBase profile = formatter.Deserialize(stream) as ProfileBase;
                            if (profile != null)
                            {
                                list.Add(profile);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            list.Sort((a, b) => a.ID.CompareTo(b.ID));
            profiles = new ObservableCollection<ProfileBase>(list);
        }

        /// <summary> 選択中のプロファイルにDPI段階を保存する（IDpiのマウス） </summary>
        public bool SaveSensorDpiParam(byte activeStage, List<int> dpiList, int dpiCount)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return false;
            }
            profile.DpiParam.ActiveStage = activeStage;
            profile.DpiParam.LevelCount = dpiCount;
            profile.DpiParam.DpiValueList = new List<int>(dpiList);
            BackupHarddiskProfile(profile.ID, profile);
            return true;
        }

        /// <summary> 現在のプロファイルにレポートレートを保存する </summary>
        public bool SaveReportrateParam(byte usb_speed, byte rate)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return false;
            }
            profile.DpiParam.Speed = usb_speed;
            profile.DpiParam.Rate = rate;
            BackupHarddiskProfile(profile.ID, profile);
            return true;
        }

        /// <summary> プロファイルをファイルに保存する（id: ファイル名の番号） </summary>
        public void BackupHarddiskProfile(int id, ProfileBase profile)
        {
            Directory.CreateDirectory(profileDirectory);
            using (FileStream stream = new FileStream(Path.Combine(profileDirectory, id + "." + ProfileBase.FILE_EXT), FileMode.Create, FileAccess.Write))
            {
                new BinaryFormatter().Serialize(stream, profile);
            }
        }

        /// <summary> すべてのプロファイルをファイルに保存する </summary>
        public void BackupHarddiskProfiles(ObservableCollection<ProfileBase> profiles)
        {
            foreach (ProfileBase profile in profiles)
            {
                BackupHarddiskProfile(profile.ID, profile);
            }
        }

        /// <summary> directoryのプロファイルファイルをすべて削除する </summary>
        public void DeleteAllHarddiskProfile(string directory)
        {
            if (!Directory.Exists(directory))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(directory, "*." + ProfileBase.FILE_EXT))
            {
                File.Delete(file);
            }
        }

        /// <summary> プロファイル一覧をファイルに保存し、比較用の控えを取り直す </summary>
        public void SaveProfiles()
        {
            BackupHarddiskProfiles(ObscProfiles);
            ObscProfileBackup = Clone(ObscProfiles);
        }

        /// <summary> デバイスのメモリからプロファイルを読む（メモリを持たないデバイスはfalse） </summary>
        public virtual bool GetMemorryProfile(int selId, out ProfileBase profile)
        {
            profile = null;
            return false;
        }

        /// <summary>
        /// Loads the profiles. This base takes the stored ones; with none stored it creates
        /// MAX_MEMORY_PROFILE onboard profiles and stores them. Families with a device memory
        /// override it.
        /// </summary>
        public virtual bool GetProfiles()
        {
            GetHardDiskProfile(out _obscProfiles);
            if (_obscProfiles.Count == 0)
            {
                for (int i = 0; i < MAX_MEMORY_PROFILE; i++)
                {
                    ProfileBase profile = CreateProfile(i, (byte)(i + 1), string.Format("Profile {0}", i), true);
                    BackupHarddiskProfile(i, profile);
                    _obscProfiles.Add(profile);
                }
            }
            ObscProfileBackup = Clone(ObscProfiles);
            int selId = Convert.ToInt32(Ini.GetValue("Profile", "ID", "0"));
            _sel_profile_id = _proactiveSelProfileId = (selId >= 0 && selId < ObscProfiles.Count) ? selId : 0;
            CheckTextFunction();
            CheckMacroFunction();
            ObservableCollection<ProfileInfomation> infoList = new ObservableCollection<ProfileInfomation>();
            for (int i = 0; i < ObscProfiles.Count; i++)
            {
                ObscProfiles[i].ID = i;
                infoList.Add(new ProfileInfomation(i, ObscProfiles[i].ProfileId, ObscProfiles[i].Name));
            }
            ObscProfileInfo = infoList;
            return true;
        }

        /// <summary> プロファイルを初期値に戻す（デバイスに命令があるファミリーが実装） </summary>
        public virtual bool ResetProfile(byte profileId)
        {
            return false;
        }

        /// <summary> デバイスの情報を読む </summary>
        public virtual bool GetHardWare()
        {
            return true;
        }

        /// <summary> 別の接続（有線/無線）の同じデバイスから情報を写す </summary>
        public virtual bool CopyHardWare(DeviceBase device)
        {
            return true;
        }

        /// <summary> キーの機能を設定する（デバイスに命令があるファミリーが実装） </summary>
        public virtual bool SetKeyButtonFunction(KeyButtonParamBase param, bool isSave = false)
        {
            return false;
        }

        /// <summary> 選択中のプロファイルのキーをデフォルトに戻してデバイスに書く（ファミリーが実装） </summary>
        public virtual bool SetFunctionDefault()
        {
            return false;
        }

        /// <summary> 選択中のプロファイルのキーを控えからデバイスに戻す（ファミリーが実装） </summary>
        public virtual bool SetFunctionBackup()
        {
            return false;
        }

        /// <summary> キー応答時間を読む </summary>
        public virtual bool GetKeyResponseTime(ProfileBase profile, ref byte responseTime)
        {
            return false;
        }

        /// <summary> キー応答時間を設定する </summary>
        public virtual bool SetKeyResponseTime(ProfileBase profile, byte responseTime)
        {
            return false;
        }

        /// <summary> キーの名前 </summary>
        public virtual string GetKeyString(int keyId)
        {
            return string.Empty;
        }

        /// <summary> 言語文字列（id: LangKeyの値） </summary>
        public string GetLanguageString(int id)
        {
            return Language.GetText(id);
        }

        /// <summary> キーの機能が板載メモリに保存できないか（できないものがあるファミリーが実装） </summary>
        public virtual bool IsUnstorability(ProfileKeyButtonParam param, ProfileBase profile)
        {
            return false;
        }

        /// <summary> プロファイルのセンサー設定をデバイスと合わせる（センサーを持つファミリーが実装） </summary>
        public virtual void CheckAndSetSensor(ProfileBase profile)
        {
        }

        /// <summary> プロファイルのLED設定をデバイスと合わせる（LEDを持つファミリーが実装） </summary>
        public virtual void CheckAndSetLed(ProfileBase profile)
        {
        }

        /// <summary> デバイスの動作モードを設定する（モード命令のあるファミリーが実装） </summary>
        public virtual bool SetDeviceMode(DeviceMode mode)
        {
            return false;
        }

        /// <summary> プロファイルの監視を止める（監視するファミリーが実装） </summary>
        public virtual void StopProfileMonitor()
        {
        }

        /// <summary> 通信を閉じる </summary>
        public virtual void Free()
        {
            if (HidDevice != null)
            {
                HidDevice.CloseDeviceHandle();
            }
        }

        /// <summary> 生のHID入力レポートからキーを引く（KeyIdが負なら該当なし、キーを報告するファミリーが実装） </summary>
        public virtual HidKeyParameter GetHidKeyParam(byte[] data)
        {
            return new HidKeyParameter(-1, false, 0);
        }

        /// <summary> TgMouseとして（それ以外はnull） </summary>
        public TgMouse toTgMouse()
        {
            return this as TgMouse;
        }

        /// <summary> デバッグ出力 </summary>
        public static void DebugString(string text)
        {
            DebugEx.DebugString(text);
        }

        /// <summary> 全デバイスのマクロの割り当て数を0にする </summary>
        public static void ClearMacroBindingCount()
        {
            foreach (MacroInfo info in ObscMacroInfo)
            {
                info.Binding = 0;
            }
        }

        /// <summary> 全デバイスのテキストの割り当て数を0にする </summary>
        public static void ClearTextBindingCount()
        {
            foreach (TextBase text in ObscTexts)
            {
                text.Binding = 0;
            }
        }

        /// <summary>
        /// Counts, for each macro, the keys of this device's profiles bound to it (function
        /// 12 to 15, the macro id in the first data byte).
        /// </summary>
        public void CheckMacroFunction()
        {
            foreach (ProfileBase profile in ObscProfiles)
            {
                foreach (ProfileKeyButtonParam param in AllButtons(profile))
                {
                    if (param.FunctionId >= 12 && param.FunctionId <= 15)
                    {
                        foreach (MacroInfo info in ObscMacroInfo)
                        {
                            if (info.TheId == param.Data[0])
                            {
                                info.Binding++;
                            }
                        }
                    }
                }
            }
        }

        /// <summary> テキストの割り当て数を数える（機能 210、データ先頭がテキストID） </summary>
        public void CheckTextFunction()
        {
            foreach (ProfileBase profile in ObscProfiles)
            {
                foreach (ProfileKeyButtonParam param in AllButtons(profile))
                {
                    if (param.FunctionId == 210)
                    {
                        foreach (TextBase text in ObscTexts)
                        {
                            if (text.ID == param.Data[0])
                            {
                                text.Binding++;
                            }
                        }
                    }
                }
            }
        }
        #endregion


        #region プロテクト メソッド
        /// <summary> 初期化（画像とデフォルト、商品が実装） </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Keeps the effect in the selected profile's LED parameter of regionId (the families'
        /// SetLedEffect then send it); false without a selected profile.
        /// </summary>
        protected bool StoreLedEffect(byte regionId, byte effectId, byte flag, byte speed, List<byte> colorList, bool isRandow)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return false;
            }
            foreach (ProfileLedParam param in profile.LedParams)
            {
                if (param.RegionId == regionId)
                {
                    param.ActiveEffect = effectId;
                    param.Flag = flag;
                    param.Speed = speed;
                    param.ColorList = new List<byte>(colorList);
                    param.IsRandom = isRandow;
                }
            }
            return true;
        }

        /// <summary> 明るさをprofileIdのプロファイルのLED設定（regionId）に入れる </summary>
        protected bool StoreBrightness(byte profileId, byte regionId, byte level)
        {
            bool result = false;
            foreach (ProfileBase profile in ObscProfiles)
            {
                if (profile.ProfileId != profileId)
                {
                    continue;
                }
                foreach (ProfileLedParam param in profile.LedParams)
                {
                    if (param.RegionId == regionId)
                    {
                        param.Brightness = level;
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Puts param into the selected profile's layer (sel_fn_layer) at param.ID and keeps the
        /// profile (backup and file) for the families' SetKeyButtonFunction; null without a selected profile.
        /// </summary>
        protected ProfileKeyButtonParam StoreKeyButtonFunction(KeyButtonParamBase param)
        {
            ProfileBase profile = CurrentProfile;
            if (profile == null)
            {
                return null;
            }
            ProfileKeyButtonParam button = (sel_fn_layer == 0 ? profile.ButtonsParam : profile.FnButtonsParam)[param.ID];
            button.FunctionId = param.FunctionId;
            button.KeyId = param.KeyId;
            button.Context = param.Context;
            button.Name = param.Name;
            button.CopyParam(param.Data);
            ObscProfileBackup[sel_profile_id] = Clone(profile);
            BackupHarddiskProfile(sel_profile_id, profile);
            return button;
        }

        /// <summary>
        /// Called when sel_profile_id changes: stores the choice in the settings file and raises
        /// ProfileSelectedChanged. Families that switch the device's slot override it.
        /// </summary>
        protected virtual void ProfileSelectedChangedFunc(byte profileId, int selectedId, int oldSelId)
        {
            Ini.SetValue("Profile", "ID", selectedId.ToString());
            if (ProfileSelectedChanged != null)
            {
                ProfileSelectedChanged(profileId, selectedId, oldSelId);
            }
        }
        #endregion

        #region プライベート メソッド
        private static IEnumerable<ProfileKeyButtonParam> AllButtons(ProfileBase profile)
        {
            foreach (ProfileKeyButtonParam param in profile.ButtonsParam)
            {
                yield return param;
            }
            foreach (ProfileKeyButtonParam param in profile.FnButtonsParam)
            {
                yield return param;
            }
        }
        #endregion
    }
}
