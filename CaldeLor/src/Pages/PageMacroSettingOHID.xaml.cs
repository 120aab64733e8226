/*
 * Lets the user pick a macro for one key and shows the macro's name on a checkbox whose
 * DataContext is a KeyBindingStyleParam. InitPage stores the key's parameters and builds a binding
 * copy with its function set to Macro. If the key already runs a macro, InitPage turns its stored
 * address into an index and finds the name in DeviceBase.ObscMacroInfo. SetMacroId writes a new
 * choice into that copy and tells the binding page whether saving is allowed. Loading subscribes
 * to language changes, and unloading unsubscribes.
 */
using BelteTor;
using LangLibrary;
using ToolLibrary;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageMacroSettingOHID.xaml 的交互逻辑
    /// </summary>
    public partial class PageMacroSettingOHID : PageKeySettingOHID
    {
        PageKeyBindingOHID _pageKeyBinding;

        /// <summary>
        /// Macro index the key had when the page was built, left at 0 otherwise; SetMacroId
        /// compares against it to decide whether saving is allowed.
        /// </summary>
        int _curMacroId;
        public int MacroId;

        public PageMacroSettingOHID(PageKeyBindingOHID page, KeyTravelLabelParam param)
        {
            InitializeComponent();
            InitPage(page, param);
            Loaded += PageMtSetting_Loaded;
            Unloaded += PageMtSetting_Unloaded;
        }

        HyOHIDDeviceBase _currentDevice => Global.CurrDevice as HyOHIDDeviceBase;

        private void PageMtSetting_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            SetCheckBoxName(MacroId);
            Global.LanguageChanged += LanguageChanged;
        }

        private void PageMtSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
        }

        void InitPage(PageKeyBindingOHID page, KeyTravelLabelParam param)
        {
            _pageKeyBinding = page;

            _hyKeyTravelParam = param;
            // Later edits go to this Clone result, while the incoming param stays in
            // _hyKeyTravelParam.
            _hyBindingParam = param.HyKeyTravelParam.Clone<HyKeyParam>();
            _hyBindingParam.FunctionId = HyKeyTravelFunctionIndex.Macro;

            var chkModel = new KeyBindingStyleParam(0, 0);
            var key = param.Content;
            if (HyKeyTravelFunctionIndex.Macro == param.HyKeyTravelParam.FunctionId && _currentDevice != null)
            {
                _curMacroId = MacroId = _currentDevice.MacroAdreesToIndex(param.HyKeyTravelParam.MacroAddress);
                foreach (MacroInfo info in DeviceBase.ObscMacroInfo)
                {
                    if (info.TheId == MacroId)
                    {
                        key = $"{info.Name}";
                        break;
                    }
                }
            }

            // Saving stays off until SetMacroId picks a macro that differs from _curMacroId.
            _pageKeyBinding.EnableSave(false);
            chkModel.SetKey(param.KeyId, (int)param.HyKeyTravelParam.KeyId, key);
            chkbMacro.DataContext = chkModel;
        }

        void LanguageChanged()
        {
            // 根据标签宽度适配偏移
            var model = chkbMacro.DataContext;
            if (LangLibrary.Language.LangId == LanguageIndex.English)
            {
                // Shifts left by half the gap between a fixed width and the checkbox width; with a
                // width of 100 this gives -49 here and -128 in the other branch.
                SetOffset(model, -1 * (198d - chkbMacro.Width) / 2, 0);
            }
            else
            {
                SetOffset(model, -1 * (356d - chkbMacro.Width) / 2, 0);
            }
        }

        /// <summary>
        /// 设置宏ID
        /// </summary>
        /// <param name="macroId"></param>
        public void SetMacroId(int macroId)
        {
            // An id not found in the list leaves the binding, the name and the save state
            // unchanged.
            foreach (MacroInfo info in DeviceBase.ObscMacroInfo)
            {
                if (info.TheId == macroId)
                {
                    //记录设置信息
                    MacroId = macroId;
                    _hyBindingParam.MacroAddress = _currentDevice.MacroIndexToAddress((int)info.TheId);
                    _hyBindingParam.MacroName = _currentDevice.MacroAdreesToName(_hyBindingParam.MacroAddress);
                    _hyBindingParam.MacroId = info.TheId;

                    //显示宏名称
                    if (chkbMacro.DataContext is KeyBindingStyleParam chkModel == false) break;
                    chkModel.KeyName = info.Name;

                    //检查是否修改当前宏ID
                    _pageKeyBinding.EnableSave(_curMacroId != macroId);
                    break;
                }
            }
        }

        /// <summary>
        /// Updates only the displayed name; the binding copy and the save state are left untouched.
        /// </summary>
        public void SetCheckBoxName(int macroId)
        {
            foreach (MacroInfo info in DeviceBase.ObscMacroInfo)
            {
                if (info.TheId == macroId)
                {
                    //显示宏名称
                    if (chkbMacro.DataContext is KeyBindingStyleParam chkModel == false) break;
                    chkModel.KeyName = info.Name;
                    break;
                }
            }
        }

        /// <summary>
        /// Intentionally does nothing here.
        /// </summary>
        public override void SaveBindingParam()
        {
            //这里不需要进行设置
        }
    }
}
