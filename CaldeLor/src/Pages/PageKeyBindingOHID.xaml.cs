/*
 * Hosts a key-travel binding editor. It reads the binding type from the given KeyTravelLabelParam,
 * sets a localized title, loads a matching settings page into frameBindingPage and loads a
 * companion page into frameCharacter. The OK and Delete buttons act on whatever frameBindingPage
 * holds. When that page derives from PageKeySettingOHID, its HyBindingParam is handed to the
 * owning PageKeyBindingHyOHID to be saved or deleted. The device has to be assigned before
 * InitPage runs, because the ST branch passes DevBase on to its key list.
 */
using System.Windows;
using System.Windows.Controls;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageKeyBindingOHID.xaml 的交互逻辑
    /// </summary>
    public partial class PageKeyBindingOHID : Page
    {
        /// <summary>
        /// Only the three-argument constructor assigns this, so with the two-argument constructor
        /// it stays null when the ST branch reads it.
        /// </summary>
        public DeviceBase DevBase;
        private KeyTravelLabelParam _hyKeyTravelParam = null;
        private PageKeyBindingHyOHID _pageAdvance = null;
        
        public PageKeyBindingOHID(PageKeyBindingHyOHID page, KeyTravelLabelParam param)
        {
            InitializeComponent();
            InitPage(page, param);
            this.Loaded += new RoutedEventHandler(PageKeyBinding_Loaded);
            this.Unloaded += new RoutedEventHandler(PageKeyBinding_Unloaded);
        }
        
        public PageKeyBindingOHID(PageKeyBindingHyOHID page, KeyTravelLabelParam param, DeviceBase device)
        {
            InitializeComponent();
            // Set before InitPage so the ST branch can pass the device to PageSTKeyList.
            DevBase = device;
            InitPage(page, param);
            this.Loaded += new RoutedEventHandler(PageKeyBinding_Loaded);
            this.Unloaded += new RoutedEventHandler(PageKeyBinding_Unloaded);
        }
        
        void PageKeyBinding_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        
        void PageKeyBinding_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void InitPage(PageKeyBindingHyOHID page, KeyTravelLabelParam param)
        {
            this._hyKeyTravelParam = param;
            this._pageAdvance = page;

            // If the binding type matches none of the five branches, both frames stay empty and
            // the title is untouched, but the Delete button visibility below is still set.
            if (this._hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.DKS)
            {
                this.tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.DKS");
                frameBindingPage.Navigate(new PageDksSettingOHID(page, param));
                frameCharacter.Navigate(new PageCharacterOHID(page, param));
            }
            else if (this._hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.MT)
            {
                this.tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.MT");
                frameBindingPage.Navigate(new PageMtSettingOHID(page, param));
                frameCharacter.Navigate(new PageCharacterOHID(page, param));
            }
            else if (this._hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.TGL)
            {
                this.tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.TGL");
                frameBindingPage.Navigate(new PageTglSettingOHID(page, param));
                frameCharacter.Navigate(new PageCharacterOHID(page, param));
            }
            else if (this._hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.Macro)
            {
                this.tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.MacroInstruction");
                // Unlike the other branches, the macro page gets this binding page rather than the
                // owning page. The macro list gets the macro page, so that a pick in the list can
                // be fed back to it.
                PageMacroSettingOHID macroPage = new PageMacroSettingOHID(this, param);
                frameBindingPage.Navigate(macroPage);
                frameCharacter.Navigate(new PageMacroListOHID(macroPage));
            }
            else if (this._hyKeyTravelParam.BindingType == HyKeyTravelFunctionIndex.ST)
            {
                this.tbTitle.SetResourceReference(TextBlock.TextProperty, "LangKey.SOCD");
                PageSTSettingOHID pageSTSetting = new PageSTSettingOHID(page, param);
                frameBindingPage.Navigate(pageSTSetting);
                // The list receives the mode index as it stands right after PageSTSettingOHID's
                // constructor has run, not any later change to it.
                frameCharacter.Navigate(new PageSTKeyList(param, this.DevBase, pageSTSetting._stModeChcbIndex));
            }
            // The test uses the stored FunctionId, not BindingType. So Delete is shown only when
            // the key already has a function bound, whichever editor is open.
            if (param.HyKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None)
                btnDelete.Visibility = Visibility.Hidden;
            else
                btnDelete.Visibility = Visibility.Visible;
        }
        
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the frame content is a PageKeySettingOHID and an owning page
            // was supplied.
            PageKeySettingOHID pageKeySetting = frameBindingPage.Content as PageKeySettingOHID;
            if (pageKeySetting != null && this._pageAdvance != null)
                this._pageAdvance.DeleteKeyBindingConfig(pageKeySetting.HyBindingParam);
        }
        
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            PageKeySettingOHID pageKeySetting = frameBindingPage.Content as PageKeySettingOHID;
            if (pageKeySetting != null && this._pageAdvance != null)
            {
                // The page writes its pending edits into HyBindingParam first, so the owner
                // receives the current values.
                pageKeySetting.SaveBindingParam();
                this._pageAdvance.SaveKeyBindingConfig(pageKeySetting.HyBindingParam);
            }
        }
        
        /// <summary>
        /// Only the OK button is toggled; Delete keeps its own visibility.
        /// </summary>
        public void EnableSave(bool enable)
        {
            btnOK.IsEnabled = enable;
        }
        
        public void SetDksPresetsParam(HyKeyParam keyParam)
        {
            // A preset is applied only when both frames hold the DKS pages; in any other state the
            // call is silently ignored. The character page is only checked, never used.
            PageDksSettingOHID pageDksSetting = frameBindingPage.Content as PageDksSettingOHID;
            PageCharacterOHID pageCharacter = frameCharacter.Content as PageCharacterOHID;
            if (pageDksSetting != null && pageCharacter != null)
            {
                pageDksSetting.SetDksPresetsParam(keyParam);
            }
        }
    }
}
