using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using LangLibrary;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor
{
    /// <summary>
    /// What the whole program shares: the start-up settings, directories, language, theme and
    /// colours, the log, and small helpers. The devices are in Global.Devices.cs, the calls into
    /// MainWindow in Global.MainWindow.cs.
    /// </summary>
    public static partial class Global
    {
        #region Startup parameters and directories
        public static string[] CmdLine;
        public static IniOperator Ini;

        public static readonly string AppPath = Assembly.GetExecutingAssembly().Location;
        public static readonly string AppDirectory = Path.GetDirectoryName(AppPath);
        /// <summary>
        /// The user's data: settings, log, macros, texts and per-device images live here.
        /// </summary>
        public static readonly string DataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CaldeLor");
        public static readonly string TempDirectory = Path.Combine(DataDirectory, "Temp");
        public static readonly string MacroDirectory = Path.Combine(DataDirectory, "Macro");
        public static readonly string TextsDirectory = Path.Combine(DataDirectory, "Texts");
        private static readonly string LogDirectory = Path.Combine(DataDirectory, "Log");

        /// <summary>
        /// Software version a.b.c.d packed as bytes 3..0.
        /// </summary>
        public static readonly int SwVersion = VersionToInt(Assembly.GetExecutingAssembly().GetName().Version);

        public static bool IsFirstRun;
        public static ExitMode exitMode = new ExitMode();
        public static int FocusDiam = 200;
        public static int FocusOpcaticy = 40;
        public static bool IsNoSpeedLed;
        public static UpdateInfo updateInfo = new UpdateInfo();
        #endregion

        #region Events
        public delegate void LanguageSelectChangedEvent();
        public delegate void ThemeChangedEvent();
        public delegate void KeyboardModeChangedEvent(int mode);
        public delegate void ModeCheckChangedEvent(int mode);

        public static LanguageSelectChangedEvent LanguageChanged;
        public static ThemeChangedEvent ThemeChanged;
        public static KeyboardModeChangedEvent KbModeChanged;
        public static ModeCheckChangedEvent ModeCheckChanged;
        public static Action JmDeviceReset;
        #endregion

        #region Colours and theme
        public static readonly Color COLOR_WHITE = Colors.White;
        public static readonly Color COLOR_BLACK = Colors.Black;
        public static readonly Color COLOR_GRAY = Color.FromRgb(0x80, 0x80, 0x80);
        public static readonly Color COLOR_THEME = Color.FromRgb(251, 201, 62);
        public static readonly Color COLOR_SECONDARY = Color.FromRgb(108, 54, 118);

        public static ThemeMode theme = new ThemeMode();

        /// <summary>
        /// The colour theme. Setting Mode swaps the theme dictionary in the application resources,
        /// stores the choice and raises ThemeChanged.
        /// </summary>
        public class ThemeMode : NotificationBase
        {
            private ThemeColorIndex _mode = ThemeColorIndex.Dark;

            public ThemeColorIndex Mode
            {
                get { return _mode; }
                set
                {
                    if (value != _mode)
                    {
                        _mode = value;
                        NotifyPropertyChanged("Mode");
                        NotifyPropertyChanged("IsDark");
                        NotifyPropertyChanged("IsLight");
                        ApplyTheme();
                        Ini?.SetValue("System", "Theme", value.ToString());
                        ThemeChanged?.Invoke();
                    }
                }
            }

            /// <summary>
            /// The radios' state as their EmptyStringToBoolEx binding reads it: the mode's name while
            /// it is the mode, else empty.
            /// </summary>
            public string IsDark { get { return _mode == ThemeColorIndex.Dark ? _mode.ToString() : string.Empty; } }
            public string IsLight { get { return _mode == ThemeColorIndex.Light ? _mode.ToString() : string.Empty; } }

            /// <summary> Sets Mode from a radio's CommandParameter (Dark or Light) </summary>
            public ModeCommand Command { get; }

            public ThemeMode()
            {
                Command = new ModeCommand(mode => Mode = (ThemeColorIndex)Enum.Parse(typeof(ThemeColorIndex), mode));
            }
        }

        /// <summary>
        /// Puts the dictionary of the current theme where the other theme's dictionary was, so the
        /// brand colours that App moved to the end still win.
        /// </summary>
        private static void ApplyTheme()
        {
            if (Application.Current == null)
                return;
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            var source = new Uri(theme.Mode == ThemeColorIndex.Light ? "Resources/ThemeLight.xaml" : "Resources/ThemeDark.xaml", UriKind.Relative);
            var old = dictionaries.FirstOrDefault(d => d.Source != null && d.Source.OriginalString.StartsWith("Resources/Theme"));
            var themeDictionary = new ResourceDictionary { Source = source };
            if (old == null)
            {
                dictionaries.Insert(0, themeDictionary);
            }
            else
            {
                dictionaries[dictionaries.IndexOf(old)] = themeDictionary;
            }
        }
        #endregion

        #region Language
        public static LangString CurrentLang = new LangString();

        /// <summary>
        /// The older way of reading text: LangIndex and LANG_INDEX keys. A key with the name of a
        /// LangKey, with or without its underscores, gives that key's text in the current
        /// language; any other key gives its name.
        /// </summary>
        public class LangString
        {
            /// <summary>
            /// Language code as the firmware updater takes it: CN or EN.
            /// </summary>
            public string LangKey
            {
                get { return Language.LangId == LanguageIndex.Chinese ? "CN" : "EN"; }
            }

            public string GetString(LangIndex index)
            {
                return GetString(index.ToString());
            }

            public string GetString(LANG_INDEX index)
            {
                return GetString(index.ToString());
            }

            public string MergeString(LangIndex first, LangIndex second)
            {
                return GetString(first) + GetString(second);
            }

            private static string GetString(string name)
            {
                LangLibrary.LangKey key;
                return Enum.TryParse(name, true, out key) || Enum.TryParse(name.Replace("_", ""), true, out key) ? Language.GetText(key) : name;
            }
        }

        /// <summary>
        /// Refreshes the "LangKey.X" strings in the application resources after a language change;
        /// the pages read them with DynamicResource and SetResourceReference.
        /// </summary>
        public static void UpdateSymbols()
        {
            if (Application.Current == null)
                return;
            foreach (LangLibrary.LangKey key in Enum.GetValues(typeof(LangLibrary.LangKey)))
            {
                if (key != LangLibrary.LangKey.Null)
                    Application.Current.Resources[Language.GetKeyString(key)] = Language.GetText(key);
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Reads the settings from the Ini file in DataDirectory, creating the user's directories
        /// the first time, then applies the language and theme. False ends the program.
        /// </summary>
        public static bool InitParameters()
        {
            try
            {
                Directory.CreateDirectory(MacroDirectory);
                Directory.CreateDirectory(TextsDirectory);
                Ini = new IniOperator(Path.Combine(DataDirectory, "Config.ini"));

                IsFirstRun = Ini.GetValue("System", "FirstRun", "1") != "0";
                FocusDiam = Math.Min(540, Math.Max(20, int.Parse(Ini.GetValue("System", "FocusDiam", FocusDiam.ToString()))));
                FocusOpcaticy = int.Parse(Ini.GetValue("System", "FocusOpcaticy", FocusOpcaticy.ToString()));
                NotificationFlag = ushort.Parse(Ini.GetValue("System", "NotificationFlag", NotificationFlag.ToString()));

                ExitModeIndex exit;
                if (Enum.TryParse(Ini.GetValue("System", "ExitMode", exitMode.Mode.ToString()), out exit))
                    exitMode.Mode = exit;
                exitMode.ExitModeChanged += mode => Ini.SetValue("System", "ExitMode", mode.ToString());

                // Without a stored language, a Chinese system starts in Chinese and any other in English.
                LanguageIndex lang;
                string defaultLang = (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? LanguageIndex.Chinese : LanguageIndex.English).ToString();
                if (!Enum.TryParse(Ini.GetValue("System", "Language", defaultLang), out lang) || !Language.SetLanguage(lang))
                    Language.SetLanguage(LanguageIndex.English);
                UpdateSymbols();

                ThemeColorIndex mode;
                if (Enum.TryParse(Ini.GetValue("System", "Theme", theme.Mode.ToString()), out mode))
                    theme.Mode = mode;

                LoadTexts();
                LoadMacros();
                BelteTor.LedController.InitLedEffectBackgroundWorker();
                BelteTor.DataSource.Devices = AllDevices;
                BelteTor.DataSource.Dongles = WirelessDongles;
                return true;
            }
            catch (Exception ex)
            {
                DebugString($"InitParameters: {ex}");
                return false;
            }
        }
        #endregion

        #region Logs and messages
        public enum ExceptionType
        {
            DispatcherUnhandledException,
            ThreadUnhandledException,
            UnobservedTaskException,
        }

        /// <summary>
        /// Button modes of Dialogs.MsgBoxDlg: 0 shows OK only, any other value OK and Cancel.
        /// </summary>
        public static class MsgBoxType
        {
            public const int ComfirmCancel = 1;
        }

        public static void DebugString(string text)
        {
            DebugEx.DebugString(text);
        }

        /// <summary>
        /// Appends the exception to the day's log file {DataDirectory}\Log\yyyyMMdd.log.
        /// </summary>
        public static void SaveLogFile(Exception ex, ExceptionType type)
        {
            DebugString($"{type}: {ex}");
            Directory.CreateDirectory(LogDirectory);
            File.AppendAllText(Path.Combine(LogDirectory, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {type}{Environment.NewLine}{ex}{Environment.NewLine}");
        }

        public static void MessageBoxCustom(string text, string caption)
        {
            MessageBox.Show(text, caption);
        }
        #endregion

        #region Notifications
        /// <summary>
        /// One bit per NotificationIndex (bit 0 Dpi ... bit 6 UpdateNotice); a set bit shows the notice.
        /// </summary>
        public static ushort NotificationFlag = 0x7F;

        public static bool CheckNotificationFlag(NotificationIndex index)
        {
            return index >= 0 && (NotificationFlag & (1 << (int)index)) != 0;
        }

        public static void SetNotificationFlag(NotificationIndex index, bool enable)
        {
            if (enable)
                NotificationFlag |= (ushort)(1 << (int)index);
            else
                NotificationFlag &= (ushort)~(1 << (int)index);
            Ini.SetValue("System", "NotificationFlag", NotificationFlag.ToString());
        }
        #endregion

        #region Software update
        /// <summary>
        /// Starts TgService.exe beside the program, with the program's name, unless it runs already;
        /// the service reports to the main window with the UM_SERVER_* and UM_LAST_SW_VER messages.
        /// </summary>
        public static void StartService(string name)
        {
            string exe = Path.Combine(AppDirectory, "TgService.exe");
            if (File.Exists(exe) && System.Diagnostics.Process.GetProcessesByName("TgService").Length == 0)
                System.Diagnostics.Process.Start(exe, name);
        }

        /// <summary>
        /// The service's answer (UM_LAST_SW_VER): the latest software version, and in data the
        /// products (vid &lt;&lt; 16 | pid, 4 bytes each, low byte first) whose firmware it can
        /// download. True when the software is older than the latest.
        /// </summary>
        public static bool CheckOnlineUpdate(int swVersion, int swVersionEx, byte[] data)
        {
            updateInfo.ListOnlineFWProduct.Clear();
            for (int i = 0; i + 4 <= data.Length; i += 4)
            {
                int usbId = BitConverter.ToInt32(data, i);
                if (usbId != 0)
                    updateInfo.ListOnlineFWProduct.Add(usbId);
            }
            updateInfo.HasSwUpdate = (uint)swVersion > (uint)SwVersion;
            return updateInfo.HasSwUpdate;
        }

        // The requests to TgService (version query, software update, firmware download) go
        // through its own protocol, which this program does not hold; they are logged.
        public static void QuerySwVersion(int usbId)
        {
            DebugString($"QuerySwVersion 0x{usbId:X8}");
        }

        public static void StartSwUpdate()
        {
            DebugString("StartSwUpdate");
        }

        public static void StartFwDownload(int index, int usbId)
        {
            DebugString($"StartFwDownload {index} 0x{usbId:X8}");
        }

        /// <summary>
        /// After the software was updated, says once which version now runs.
        /// </summary>
        public static void UpdateNote(Window owner)
        {
            string version = $"{(SwVersion >> 24) & 0xFF}.{(SwVersion >> 16) & 0xFF}.{(SwVersion >> 8) & 0xFF}.{SwVersion & 0xFF}";
            string stored = Ini.GetValue("System", "SwVersion", "");
            Ini.SetValue("System", "SwVersion", version);
            if (stored != "" && stored != version)
                MessageBox.Show(owner, $"{Language.GetText(LangKey.VERSION)} {version}", Language.GetText(LangKey.UPDATE));
        }
        #endregion

        #region Utilities
        public const string ASSEMBLY_PACK = "pack://application:,,,/CaldeLor";
        /// <summary>
        /// Cursor step, in device units, of the cursor-move key functions.
        /// </summary>
        public const int CURSOR_UNIT = 10;

        public static string ASSEMBLY_RESOURCE(string path)
        {
            return ASSEMBLY_PACK + ";component" + path;
        }

        public enum RecordStateIndex
        {
            Ready,
            Start,
            Stop,
        }
        public static RecordStateIndex RecordState = RecordStateIndex.Ready;

        public class MutiParam
        {
            public int ID;
            public object Tag;
            public object Obj;

            public MutiParam(int id, object tag, object obj)
            {
                ID = id;
                Tag = tag;
                Obj = obj;
            }

            /// <summary> The object the menu was opened on (Obj) </summary>
            public object ParamObject { get { return Obj; } }
        }

        /// <summary>
        /// The smallest id from 0 up that is not in use.
        /// </summary>
        public static int AutoAssignId(List<int> idsInUse)
        {
            int id = 0;
            while (idsInUse.Contains(id))
                id++;
            return id;
        }

        /// <summary>
        /// Two shorts into data[0..3], low byte first: x then y.
        /// </summary>
        public static void ByteFromShort(short x, short y, ref byte[] data)
        {
            data[0] = (byte)(x & 0xFF);
            data[1] = (byte)((x >> 8) & 0xFF);
            data[2] = (byte)(y & 0xFF);
            data[3] = (byte)((y >> 8) & 0xFF);
        }

        public static short ByteToShort(byte low, byte high)
        {
            return (short)(low | (high << 8));
        }

        public static string ColorToString(Color color)
        {
            return color.ToString();
        }

        public static Color StringToColor(string text)
        {
            return (Color)ColorConverter.ConvertFromString(text);
        }

        private static int VersionToInt(Version version)
        {
            return (version.Major & 0xFF) << 24 | (version.Minor & 0xFF) << 16 | (version.Build & 0xFF) << 8 | (version.Revision & 0xFF);
        }

        /// <summary>
        /// Update state shown by the settings button and the update page.
        /// </summary>
        public class UpdateInfo : NotificationBase
        {
            private bool _hasSwUpdate;
            private double _textWidth;
            private string _linkText;

            public bool HasSwUpdate { get { return _hasSwUpdate; } set { SetValue(ref _hasSwUpdate, value); } }
            public double TextWidth { get { return _textWidth; } set { SetValue(ref _textWidth, value); } }
            public string LinkText { get { return _linkText; } set { SetValue(ref _linkText, value); } }
            /// <summary>
            /// Products (vid &lt;&lt; 16 | pid) whose firmware can be downloaded.
            /// </summary>
            public List<int> ListOnlineFWProduct { get; } = new List<int>();
            public List<FwUpdateParam> ListHasFwUpdate { get; } = new List<FwUpdateParam>();
        }

        public class FwUpdateParam
        {
            public string SN;
            public bool HasUpdate;
        }
        #endregion
    }
}
