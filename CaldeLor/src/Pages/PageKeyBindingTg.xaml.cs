/*
 * Hosts the key binding editor for one key. From the binding type in the passed parameter it picks
 * a title resource and loads a settings page into frameBindingPage and a companion page into
 * frameCharacter. The OK and Delete buttons act on whatever settings page sits in
 * frameBindingPage, provided it derives from PageKeySettingTg, and hand its TgTravelKeyParam to
 * the owning PageKeyBindingMainTg to save or delete. PageKeySettingTg is the shared base of those
 * settings pages, holding the edited parameter, helpers for CharacterKey data and a keyboard-data
 * hook that subclasses override.
 */
using BelteTor;
using LangLibrary;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageKeyBindingTg.xaml 的交互逻辑
    /// </summary>
    public partial class PageKeyBindingTg : Page
    {
        /// <summary>
        /// Kept for the ST settings page, which is the only child page that receives the main
        /// window.
        /// </summary>
        public MainWindow mWindow;
        private KeyTravelLabelParam _hyKeyTravelParam;
        /// <summary>
        /// Owning page that stores and deletes bindings; both button handlers do nothing while it
        /// is null.
        /// </summary>
        private PageKeyBindingMainTg _pageAdvance;

        public PageKeyBindingTg(PageKeyBindingMainTg page, KeyTravelLabelParam param, MainWindow mainwindow)
        {
            InitializeComponent();
            InitPage(page, param, mainwindow);
            this.Loaded += new RoutedEventHandler(PageKeyBinding_Loaded);
            this.Unloaded += new RoutedEventHandler(PageKeyBinding_Unloaded);
        }

        /// <summary>
        /// Use this overload when the ST editor may be shown: DevBase is assigned before InitPage
        /// because the ST branch reads it.
        /// </summary>
        public PageKeyBindingTg(PageKeyBindingMainTg page, KeyTravelLabelParam param, DeviceBase device, MainWindow mainwindow)
        {
            InitializeComponent();
            DevBase = device;
            InitPage(page, param, mainwindow);
            this.Loaded += new RoutedEventHandler(PageKeyBinding_Loaded);
            this.Unloaded += new RoutedEventHandler(PageKeyBinding_Unloaded);
        }

        /// <summary>
        /// Subscribes on load and unsubscribes on unload so the static Global event holds no
        /// reference to the page while it is off screen; removal works with a new delegate because
        /// delegates with the same target and method compare equal.
        /// </summary>
        private void PageKeyBinding_Loaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
        }

        private void PageKeyBinding_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
        }

        private void LanguageChanged()
        {
            int lang = (int)LangLibrary.Language.LangId;
        }

        /// <summary>
        /// Set only by the four-argument constructor; with the other constructor it stays null.
        /// </summary>
        public DeviceBase DevBase;
        private void InitPage(PageKeyBindingMainTg page, KeyTravelLabelParam param, MainWindow window)
        {
            mWindow = window;
            _hyKeyTravelParam = param;
            _pageAdvance = page;
            // Each branch pairs a settings page with a side page; a binding type outside these
            // five leaves both frames empty and the title unset.
            if (_hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.DKS)
            {
                tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.DKS");
                frameBindingPage.Navigate(new PageDksSettingTg(page, param));
                frameCharacter.Navigate(new PageCharacterTg(page, param));
            }
            else if (_hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.MT)
            {
                tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.MT");
                frameBindingPage.Navigate(new PageMtSettingTg(page, param));
                frameCharacter.Navigate(new PageCharacterTg(page, param));
            }
            else if (_hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.TGL)
            {
                tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.TGL");
                frameBindingPage.Navigate(new PageTglSettingTg(page, param));
                frameCharacter.Navigate(new PageCharacterTg(page, param));
            }
            else if (_hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.Macro)
            {
                tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.MacroInstruction");
                // The macro page gets this host page rather than the owning page, and the macro
                // list receives the macro page itself so selections in the list reach it.
                PageMacroSettingTg pageMacroSetting = new PageMacroSettingTg(this, param);
                frameBindingPage.Navigate(pageMacroSetting);
                frameCharacter.Navigate(new PageMacroListTg(pageMacroSetting));
            }
            else if (_hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.ST)
            {
                // Copies the device into the parameter so the ST pages can reach it; the key list
                // also takes the mode index chosen by the settings page, so that page has to be
                // built first.
                param._deviceBase = DevBase;
                tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.SOCD");
                PageSTSettingTg pageStSetting = new PageSTSettingTg(page, param, mWindow);
                frameBindingPage.Navigate(pageStSetting);
                frameCharacter.Navigate(new PageSTKeyListTg(param, DevBase, pageStSetting._stModeChcbIndex));
            }

            // Delete is hidden, keeping its layout space, when the key has no function bound yet,
            // that is when FunctionId is None.
            btnDelete.Visibility = param.TgKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None ? Visibility.Hidden : Visibility.Visible;
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The cast yields null when the frame holds a page not derived from PageKeySettingTg,
            // in which case nothing happens.
            PageKeySettingTg page = frameBindingPage.Content as PageKeySettingTg;
            if (page != null && _pageAdvance != null)
            {
                // Deleting an ST binding first lowers the SOCD count stored for its STMode slot on
                // the current keyboard.
                if (page.HyBindingParam.FunctionId == HyKeyTravelFunctionIndex.ST)
                {
                    page.UpdateSOCDNumsList(page.HyBindingParam.STMode);
                }
                _pageAdvance.DeleteKeyBindingConfig(page.HyBindingParam);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            PageKeySettingTg page = frameBindingPage.Content as PageKeySettingTg;

            if (page != null && _pageAdvance != null)
            {
                // SaveBindingParam lets the settings page write its inputs into HyBindingParam; a
                // false result leaves the stored configuration untouched.
                if (page.SaveBindingParam() == true)
                {
                    _pageAdvance.SaveKeyBindingConfig(page.HyBindingParam);
                }
            }
        }

        public void EnableSave(bool enable)
        {
            btnOK.IsEnabled = enable;
        }

        public void SetDksPresetsParam(TgTravelKeyParam keyParam)
        {
            // Presets are forwarded only when the DKS settings page and the character page are
            // both loaded, i.e. in DKS mode; otherwise the call is ignored.
            PageDksSettingTg page = frameBindingPage.Content as PageDksSettingTg;
            PageCharacterTg pageCharacter = frameCharacter.Content as PageCharacterTg;
            if (page != null && pageCharacter != null)
            {
                page.SetDksPresetsParam(keyParam);
            }
        }
    }

    /// <summary>
    /// Base for the settings pages hosted in frameBindingPage; subclasses fill _hyBindingParam and
    /// decide in SaveBindingParam whether it may be saved.
    /// </summary>
    public abstract class PageKeySettingTg : Page
    {
        protected PageKeyBindingMainTg _pageAdvance;
        protected KeyTravelLabelParam _hyKeyTravelParam;
        protected TgTravelKeyParam _hyBindingParam;
        public TgTravelKeyParam HyBindingParam { get { return _hyBindingParam; } }

        /// <summary>
        /// Re-read from Global.CurrDevice on every access, so it follows device switches and is
        /// null when the current device is not a TgKeyboard.
        /// </summary>
        protected TgKeyboard _hyKeyboard { get { return Global.CurrDevice as TgKeyboard; } }

        protected CheckBox _dragButton;
        protected CheckBox _selectedButton;
        protected const double DEFAULT_DELAY = 200;
        public abstract bool SaveBindingParam();

        /// <summary>
        /// Copies the source key into the destination only when both objects are CharacterKey
        /// instances; any other pair is ignored.
        /// </summary>
        protected void SetDataContext(object objSrc, object objDst)
        {
            CharacterKey srcKey = objSrc as CharacterKey;
            CharacterKey dstKey = objDst as CharacterKey;

            if (srcKey != null && dstKey != null)
            {
                dstKey.SetKey(srcKey);
            }
        }

        protected void SetOffset(object obj, double hOffset, double vOffset)
        {
            KeyBindingStyleParam keyBinding = obj as KeyBindingStyleParam;
            if (keyBinding != null)
            {
                keyBinding.HOffset = hOffset;
                keyBinding.VOffset = vOffset;
            }
        }

        protected void SetKeyNull(object data)
        {
            CharacterKey key = data as CharacterKey;
            if (key != null)
            {
                key.SetNull();
            }
        }

        /// <summary>
        /// Anything that is not a CharacterKey, including null, counts as a null key.
        /// </summary>
        protected bool KeyIsNull(object data)
        {
            bool isNull = true;
            CharacterKey key = data as CharacterKey;
            if (key != null)
            {
                isNull = key.IsNull;
            }
            return isNull;
        }

        #region 键盘键值处理
        /// <summary>
        /// Entry point for raw keyboard data: forwards to ParseKeyboardData and always returns
        /// IntPtr.Zero; the base parse does nothing, so only subclasses that override it react to
        /// keys.
        /// </summary>
        protected IntPtr KeyboardDataArrived(int vk, int usageId, UInt16 flags)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }

        protected virtual void ParseKeyboardData(int correctedVKey, int usageId, UInt16 flags)
        {
        }
        #endregion

        /// <summary>
        /// Decrements the SettingSOCDNums entry at index on the current keyboard, which must
        /// implement ISOCD; btnDelete_Click passes the binding's STMode as the index.
        /// </summary>
        public void UpdateSOCDNumsList(int index)
        {
            ((ISOCD)_hyKeyboard).SettingSOCDNums[index]--;
        }
    }
}
