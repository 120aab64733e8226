/*
 * Lets the user pick a recorded macro for a key. The constructor starts the edited binding from
 * the key's current parameters and labels the checkbox. SetMacroId later writes the chosen macro's
 * id, address and name into that binding and into the label. It enables saving only when the
 * choice differs from the macro the key held when the page opened. Both lookups search
 * DeviceBase.ObscMacroInfo by TheId, and the label offset follows the interface language while the
 * page is loaded.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using ToolLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMacroSetting.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacroSetting : PageKeySetting
    {
        private PageKeyBinding _pageKeyBinding;
        /// <summary>
        /// Macro index the key held when the page opened, or 0 when it held no macro; SetMacroId
        /// compares against it to decide whether saving is enabled.
        /// </summary>
        private int _curMacroId;
        public int MacroId;

        public PageMacroSetting(PageKeyBinding page, KeyTravelLabelParam param)
        {
            InitializeComponent();
            InitPage(page, param);
            Loaded += PageMtSetting_Loaded;
            Unloaded += PageMtSetting_Unloaded;
        }

        private HyDeviceBase _currentDevice
        {
            get
            {
                return Global.CurrDevice as HyDeviceBase;
            }
        }

        private void PageMtSetting_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            SetCheckBoxName(MacroId);

            // Added on load and removed on unload, so the static event stops adjusting this page
            // once it leaves the visual tree.
            Global.LanguageChanged += LanguageChanged;
        }
        private void PageMtSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
        }

        private void InitPage(PageKeyBinding page, KeyTravelLabelParam param)
        {
            _pageKeyBinding = page;
            _hyKeyTravelParam = param;
            _hyBindingParam = ObjectOperator.Clone<HyKeyParam>(param.HyKeyTravelParam);
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.Macro;

            KeyBindingStyleParam styleParam = new KeyBindingStyleParam(0, 0);
            string keyName = param.Content;
            if (param.HyKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.Macro && _currentDevice!=null)
            {
                // The stored macro address is converted to the index used as TheId. The first list
                // entry with that id supplies the label; with no match, the key's own content
                // stays as the label.
                MacroId = _curMacroId = _currentDevice.MacroAdreesToIndex(param.HyKeyTravelParam.MacroAddress);
                foreach (var macro in DeviceBase.ObscMacroInfo)
                {
                    if (macro.TheId == MacroId)
                    {
                        keyName = $"{macro.Name}";
                        break;
                    }
                }
            }
            // Save starts disabled and is only turned on when SetMacroId picks a different macro.
            _pageKeyBinding.EnableSave(false);
            styleParam.SetKey((byte)param.KeyId, param.HyKeyTravelParam.KeyId, keyName);
            chkbMacro.DataContext = styleParam;
        }

        private void LanguageChanged()
        {
            if (LangLibrary.Language.LangId == LangLibrary.LanguageIndex.English)
            {
                // The offset is half the gap between the language's reference width and the
                // checkbox width: English gives -(198 - 198) / 2 = 0, other languages -(356 - 198)
                // / 2 = -79.
                SetOffset(chkbMacro.DataContext, -1 * (198 - chkbMacro.Width) / 2, 0);
            }
            else//cn
            {
                SetOffset(chkbMacro.DataContext, -1 * (356 - chkbMacro.Width) / 2, 0);
            }
        }

        /// <summary>
        /// Ids with no matching macro entry are ignored. Otherwise the binding and the label are
        /// updated, and saving is enabled only for a new choice; for example, opened with 3,
        /// picking 3 again keeps save disabled.
        /// </summary>
        public void SetMacroId(int macroId)
        {
            foreach (var macro in DeviceBase.ObscMacroInfo)
            {
                if(macro.TheId == macroId)
                {
                    MacroId = macroId;
                    _hyBindingParam.MacroAddress = _currentDevice.MacroIndexToAddress((int)macro.TheId);
                    _hyBindingParam.MacroName = _currentDevice.MacroAdreesToName(_hyBindingParam.MacroAddress);
                    _hyBindingParam.MacroId = macro.TheId;

                    KeyBindingStyleParam param = chkbMacro.DataContext as KeyBindingStyleParam;
                    if (param != null)
                    {
                        param.KeyName = macro.Name;
                        _pageKeyBinding.EnableSave(_curMacroId != macroId);
                    }
                    break;
                }
            }
        }

        public void SetCheckBoxName(int macroId)
        {
            foreach (var macro in DeviceBase.ObscMacroInfo)
            {
                if (macro.TheId == macroId)
                {
                    KeyBindingStyleParam param = chkbMacro.DataContext as KeyBindingStyleParam;
                    if (param != null)
                    {
                        param.KeyName = macro.Name;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Nothing is copied here, because SetMacroId writes the choice into the binding as soon as
        /// it is made.
        /// </summary>
        public override void SaveBindingParam()
        {

        }
    }
}
