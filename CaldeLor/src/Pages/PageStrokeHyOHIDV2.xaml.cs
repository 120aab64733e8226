using System.Collections.Generic;
using BelteTor;
using CaldeLor.Pages.PageHyOHIDV2;

namespace CaldeLor.Pages
{
    /// <summary>
    /// Key-travel page of the high-precision HyOHID keyboards without ITravelAdvance: the key
    /// picture (PageVirtualKeyboardOHIDV2) and, below it, the single-trigger, RT, game-recommend
    /// and mode pages, which work on the keys selected on the picture.
    /// </summary>
    public partial class PageStrokeHyOHIDV2 : PageStroke
    {
        private HyOHIDKeyboard _keyboard;
        private PageVirtualKeyboardOHIDV2 _currentKeyboard;

        /// <summary> Quick-trigger keys (set by PageVirtualKeyboardOHIDV2.GetQuickTriggerKeys) </summary>
        public List<byte> QuickTriggerKeys;

        /// <summary> Single-key trigger travel (mm, set by SetSingleKeyDlgOHIDV2) </summary>
        public double SingTriggerTravel;

        public MainWindow _mainWindow { get { return _mainWnd as MainWindow; } }

        public PageStrokeHyOHIDV2(MainWindow mainWindow, DeviceBase device) : base()
        {
            InitializeComponent();
            InitParam(mainWindow, device);
            _keyboard = device as HyOHIDKeyboard;

            _currentKeyboard = new PageVirtualKeyboardOHIDV2(fm, (int)Open_Type, this);
            frameKeyStroke.Navigate(_currentKeyboard);
            frameSingleTrigger.Navigate(new PageSingleTriggerOHIDV2(this));
            frameRT.Navigate(new PageRTOHIDV2(this));
            frameGameRecommend.Navigate(new PageGameRecommendV2(fm, _keyboard.HyTravelProfileParam.GmType, this));
            frameMode.Navigate(new PageOHIDMode(fm, this));
        }

        public override List<byte> GetSelectKeys()
        {
            return _currentKeyboard.GetSelectKeys();
        }

        public override void ReloadKeyboardInformation()
        {
            _currentKeyboard.ReLoadKeyboardInformation();
        }

        /// <summary> Game-recommended settings: sends the preset and refreshes the keyboard </summary>
        public void SetGameProfileView(ProfileType type)
        {
            _keyboard.SetGameMode(type);
            _keyboard.ReadLayoutInfo(ref _keyboard.HyKeyParams);
            ReloadKeyboardInformation();
        }

        /// <summary> Puts all keys back on the global travel </summary>
        public void ResetAllKeyTravel()
        {
            _keyboard.ResetAllSingKeyTriggerParam();
            _keyboard.SaveProfiles();
            ReloadKeyboardInformation();
        }

        /// <summary> Puts the selected quick-trigger keys back on the global travel </summary>
        public void ResetSelectedKeyGlobal()
        {
            if (QuickTriggerKeys != null && QuickTriggerKeys.Count != 0)
            {
                _keyboard.SaveKeysGlobalTrigger(QuickTriggerKeys);
                ReloadKeyboardInformation();
            }
        }
    }
}
