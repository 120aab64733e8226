/*
 * Lets the user bind a key to a macro. The constructor keeps the parent binding page and the key's
 * parameters, copies the key's travel parameters into a binding parameter marked as Macro, and
 * gives the checkbox a display parameter holding the label. SetMacroId looks the chosen id up in
 * the device macro list, updates the ids and label, and enables saving only when the choice
 * differs from the macro the key had on open. While loaded, the page follows language changes to
 * move the checkbox content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelteTor;
using ToolLibrary;
using UiLibrary;
using LangLibrary;

namespace CaldeLor.Pages
{
    public partial class PageMacroSettingTg : PageKeySettingTg
    {
        private PageKeyBindingTg _pageKeyBinding = null;
        private Int32 _curMacroId = 0;
        public Int32 MacroId = 0;
        #region 初始化
        public PageMacroSettingTg(PageKeyBindingTg page, BelteTor.KeyTravelLabelParam param)
        {
            InitializeComponent();
            this.InitPage(page, param);
            // Loaded and Unloaded pair the language subscription, so a page that has left the tree
            // stops getting callbacks.
            this.Loaded += new RoutedEventHandler(PageMtSetting_Loaded);
            this.Unloaded += new RoutedEventHandler(PageMtSetting_Unloaded);
        }
        private BelteTor.TgDeviceBase _currentDevice
        {
            get
            {
                return Global.CurrDevice as BelteTor.TgDeviceBase;
            }
        }
        void PageMtSetting_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            SetCheckBoxName(MacroId);
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
        }
        void PageMtSetting_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate removes the handler because delegates compare equal by target and
            // method.
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
        }
        void InitPage(PageKeyBindingTg page, BelteTor.KeyTravelLabelParam param)
        {
            this._pageKeyBinding = page;
            this._hyKeyTravelParam = param;
            this._hyBindingParam = ObjectOperator.Clone<BelteTor.TgTravelKeyParam>(param.TgKeyTravelParam);
            this._hyBindingParam.FunctionId = BelteTor.HyKeyTravelFunctionIndex.Macro;
            KeyBindingStyleParam bindingParam = new KeyBindingStyleParam(0, 0);
            String keyContent = param.Content;
            // Holds the key's macro id on open, or -1 if it had no macro, so any macro picked
            // later counts as a change.
            this._curMacroId = param.TgKeyTravelParam.FunctionId == BelteTor.HyKeyTravelFunctionIndex.Macro ? (Int32)param.TgKeyTravelParam.MacroId : -1;
            if (param.TgKeyTravelParam.FunctionId == BelteTor.HyKeyTravelFunctionIndex.Macro && _currentDevice != null)
            {
                foreach (MacroInfo info in BelteTor.DeviceBase.ObscMacroInfo)
                {
                    if (info.TheId == this.MacroId)
                    {
                        keyContent = string.Format("{0}", info.Name);
                        break;
                    }
                }
            }
            // Save stays off until SetMacroId picks a macro different from _curMacroId.
            this._pageKeyBinding.EnableSave(false);
            bindingParam.SetKey(param.KeyId, (int)param.TgKeyTravelParam.KeyId, keyContent);
            chkbMacro.DataContext = bindingParam;
        }

        #endregion


        void LanguageChanged()
        {
            if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                // With a checkbox width of 100, Chinese gives an offset of -(198-100)/2 = -49 and
                // other languages -(356-100)/2 = -128.
                this.SetOffset(chkbMacro.DataContext, -1 * (198 - chkbMacro.Width) / 2, 0);
            }
            else
            {
                this.SetOffset(chkbMacro.DataContext, -1 * (356 - chkbMacro.Width) / 2, 0);
            }
        }
        public void SetMacroId(int macroId)
        {
            foreach (MacroInfo info in BelteTor.DeviceBase.ObscMacroInfo)
            {
                if (info.TheId == macroId)
                {
                    MacroId = macroId;
                    this._hyBindingParam.MacroId = info.TheId;
                    KeyBindingStyleParam param = chkbMacro.DataContext as KeyBindingStyleParam;
                    if (param == null)
                        break;
                    param.KeyName = info.Name;
                    // If the key held macro 3, picking 3 again turns save off and picking 5 turns
                    // it on.
                    this._pageKeyBinding.EnableSave(_curMacroId != macroId);
                    break;
                }
            }
        }

        /// <summary>
        /// Changes only the label, not the ids or save state; an unknown id or missing data context
        /// leaves it as is.
        /// </summary>
        public void SetCheckBoxName(int macroId)
        {
            foreach (MacroInfo info in BelteTor.DeviceBase.ObscMacroInfo)
            {
                if (info.TheId == macroId)
                {
                    KeyBindingStyleParam param = chkbMacro.DataContext as KeyBindingStyleParam;
                    if (param == null)
                        break;
                    param.KeyName = info.Name;
                    break;
                }
            }
        }
        /// <summary>
        /// Returns true and writes nothing itself.
        /// </summary>
        public override bool SaveBindingParam()
        {
            return true;
        }
    }
}
