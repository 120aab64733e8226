/*
 * Builds the editor for one key binding by filling two frames according to the binding type: a
 * settings page in frameBindingPage, and either a character picker or, for macros, a macro list in
 * frameCharacter. The delete and OK buttons read the settings page back out of frameBindingPage as
 * a PageKeySetting and pass its HyBindingParam to the PageKeyBindingHy that owns this editor.
 * PageKeySetting is the shared base for those settings pages. It holds the binding being edited,
 * helpers for the CharacterKey objects bound to key buttons, and a keyboard callback that
 * subclasses take over by overriding ParseKeyboardData.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using ToolLibrary;
using UiLibrary;
using LangLibrary;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageKeyBinding.xaml 的交互逻辑
    /// </summary>
    public partial class PageKeyBinding : Page
    {
        private KeyTravelLabelParam _hyKeyTravelParam;
        /// <summary>
        /// Page that receives the delete and save requests. Both button handlers do nothing while
        /// it is null.
        /// </summary>
        private PageKeyBindingHy _pageAdvance;
        public PageKeyBinding(PageKeyBindingHy page, KeyTravelLabelParam param)
        {
            InitializeComponent();
            InitPage(page, param);
            this.Loaded += PageKeyBinding_Loaded;
            this.Unloaded += PageKeyBinding_Unloaded;
        }
        private void PageKeyBinding_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void PageKeyBinding_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Stores the arguments first, then picks the title resource and the child pages from
        /// BindingType. If BindingType matches none of the four branches, both frames stay empty
        /// and the title keeps its markup value.
        /// </summary>
        private void InitPage(PageKeyBindingHy page, KeyTravelLabelParam param)
        {
            _hyKeyTravelParam = param;
            _pageAdvance = page;
            if (_hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.DKS)
            {
                tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.DKS");
                // setting
                this.frameBindingPage.Navigate(new PageDksSetting(page, param));
                // character
                this.frameCharacter.Navigate(new PageCharacter(page, param));
            }
            else if (_hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.MT)
            {
                tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.MT");
                // setting
                this.frameBindingPage.Navigate(new PageMtSetting(page, param));
                // character
                this.frameCharacter.Navigate(new PageCharacter(page, param));
            }
            else if (_hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.TGL)
            {
                tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.TGL");
                // setting
                this.frameBindingPage.Navigate(new PageTglSetting(page, param));
                // character
                this.frameCharacter.Navigate(new PageCharacter(page, param));
            }
            else if (_hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.Macro)
            {
                tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.MacroInstruction");
                // setting
                var _bindingPage = new PageMacroSetting(this, param);
                this.frameBindingPage.Navigate(_bindingPage);
                // macro list
                this.frameCharacter.Navigate(new PageMacroList(_bindingPage));
            }
            // Visibility is decided by the FunctionId already stored on the key, not by
            // BindingType. A key with no function yet (None) has nothing to delete, so the button
            // is hidden but still takes up its layout space.
            btnDelete.Visibility = (param.HyKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None) ? Visibility.Hidden : Visibility.Visible;
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast yields null unless frameBindingPage currently shows a PageKeySetting
            // subclass, and in that case the click does nothing.
            var currPage = this.frameBindingPage.Content as PageKeySetting;
            if(currPage != null && _pageAdvance != null)
            {
                _pageAdvance.DeleteKeyBindingConfig(currPage.HyBindingParam);
            }
        }
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var currPage = this.frameBindingPage.Content as PageKeySetting;
            if (currPage != null && _pageAdvance != null)
            {
                // Must run before the save call so the pending edits are written into
                // HyBindingParam before the owner reads it.
                currPage.SaveBindingParam();
                _pageAdvance.SaveKeyBindingConfig(currPage.HyBindingParam);
            }
        }
        /// <summary>
        /// Lets child pages turn the OK button on or off, for example while their input is
        /// incomplete.
        /// </summary>
        public void EnableSave(bool enable)
        {
            btnOK.IsEnabled = enable;
        }
        public void SetDksPresetsParam(HyKeyParam keyParam)
        {
            // Forwards only when the settings frame holds a PageDksSetting and the character frame
            // holds a PageCharacter, which means only after the DKS branch of InitPage. For any
            // other binding type the call is ignored.
            var page = this.frameBindingPage.Content as PageDksSetting;
            var pageCharacter = this.frameCharacter.Content as PageCharacter;
            if (page != null && pageCharacter != null)
            {
                page.SetDksPresetsParam(keyParam);
            }
        }
    }
    /// <summary>
    /// Abstract base for the settings pages shown in frameBindingPage. Subclasses fill
    /// _hyBindingParam and implement SaveBindingParam, which the OK handler calls before reading
    /// HyBindingParam.
    /// </summary>
    public abstract class PageKeySetting : Page
    {
        public HyKeyParam HyBindingParam
        {
            get { return _hyBindingParam; }
        }
        protected HyKeyboard _hyKeyboard
        {
            // Evaluated on every access, so it follows the current device. It is null whenever
            // Global.CurrDevice is not a HyKeyboard.
            get
            {
                return Global.CurrDevice as HyKeyboard;
            }
        }

        /// <summary>
        /// 设置按键数据
        /// </summary>
        /// <param name="objSrc"></param>
        /// <param name="objDst"></param>
        protected void SetDataContext(object objSrc, object objDst)
        {
            // Copies key data from one CharacterKey into another. If either argument is not a
            // CharacterKey, nothing happens.
            var keyboardButtonSrc = objSrc as CharacterKey;
            var keyboardButtonDst = objDst as CharacterKey;
            if (keyboardButtonSrc != null && keyboardButtonDst != null)
            {
                keyboardButtonDst.SetKey(keyboardButtonSrc);
            }
        }
        /// <summary>
        /// 设置按键位置偏移值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="hOffset"></param>
        /// <param name="vOffset"></param>
        protected void SetOffset(object obj, double hOffset, double vOffset)
        {
            var data = obj as KeyBindingStyleParam;
            if (data != null)
            {
                data.HOffset = hOffset;
                data.VOffset = vOffset;
            }
        }
        /// <summary>
        /// 清除按键数据
        /// </summary>
        /// <param name="data"></param>
        protected void SetKeyNull(object data)
        {
            var keyboardButtonDst = data as CharacterKey;
            if (keyboardButtonDst != null)
            {
                keyboardButtonDst.SetNull();
            }
        }
        /// <summary>
        /// Anything that is not a CharacterKey, including null, counts as an empty key.
        /// </summary>
        protected bool KeyIsNull(object data)
        {
            bool isNull = true;
            var dataContext = data as CharacterKey;
            if (dataContext != null)
            {
                isNull = dataContext.IsNull;
            }
            return isNull;
        }
        /// <summary>
        /// Usable as a keyboard-event handler. It always returns IntPtr.Zero and leaves
        /// interpretation to the subclass override of ParseKeyboardData, since the base version
        /// does nothing.
        /// </summary>
        protected IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }
        protected virtual void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
        }

        public abstract void SaveBindingParam();

        protected PageKeyBindingHy _pageAdvance;
        protected KeyTravelLabelParam _hyKeyTravelParam;
        /// <summary>
        /// Backing field for HyBindingParam. Subclasses assign it, and the owner page receives it
        /// on delete and save.
        /// </summary>
        protected HyKeyParam _hyBindingParam;

        protected CheckBox _dragButton;
        protected CheckBox _selectedButton;
        protected const double DEFAULT_DELAY = 200;
    }
}
