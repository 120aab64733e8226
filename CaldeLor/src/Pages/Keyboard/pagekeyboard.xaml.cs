/*
 * Draws a keyboard's keys as CheckBoxes on two canvases, cvButtons for the normal layer and
 * cvFnButtons for the Fn layer. Each key is placed, sized and styled from a KeyLabelParam that the
 * device derives from ObscKeyButtons or ObscFnKeyButtons. InitButtonInfo, called from the
 * constructor, builds the controls. RefreshButtonInfo reuses them by position, so child i of each
 * canvas stays paired with entry i of ListLabelParams or ListFnLabelParams. SetKeyButtonState and
 * FunctionChanged choose the layer from the device's sel_fn_layer. Key clicks and hovers are
 * passed on to keyButtonClick, ButtonMouseEnter and ButtonMouseLeave. LanguageChanged rewrites
 * static key-string tables and relabels a fixed set of key ids on both canvases.
 */
using BelteTor;

using LangLibrary;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using static CaldeLor.Pages.PageProduct;
using static BelteTor.KeysOperator;
using static BelteTor.TgKeyboard;

namespace CaldeLor.Pages.Keyboard
{
    /// <summary>
    /// PageKeyboard.xaml 的交互逻辑
    /// </summary>
    public partial class PageKeyboard : PageProduct
    {
        /// <summary>
        /// The order matters here. InitializeComponent creates imgProduct, cvButtons and
        /// cvFnButtons, which InitPage and InitButtonInfo then fill. _currentDevice must be set
        /// before SetKeyButtonState or FunctionChanged run, because both read the field rather than
        /// a parameter.
        /// </summary>
        public PageKeyboard(DeviceBase device)
        {
            this.InitializeComponent();

            this._currentDevice = device;

            InitPage(device);

            this.InitButtonInfo(device);

            // The language subscription is made on Loaded and dropped on Unloaded. A page that
            // leaves the visual tree therefore stops being relabeled, and Global.LanguageChanged
            // no longer holds a reference to it. Repeated load and unload cycles stay at one
            // subscription.
            this.Loaded += PageKeyboard_Loaded;
            this.Unloaded += PageKeyboard_Unloaded;
        }

        private void PageKeyboard_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= this.LanguageChanged;
        }

        private void PageKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged += this.LanguageChanged;
        }

        /// <summary>
        /// Only the product picture is set here; the key controls come from InitButtonInfo.
        /// </summary>
        public void InitPage(DeviceBase device)
        {           
            imgProduct.Source = device.ProductImage;           
        }

        /// <summary>
        /// Recomputes labels in place without touching the controls. For each key button it scans
        /// the whole label list for entries with the same KeyId and updates every match, not just
        /// the first. Each match is refilled from the keyboard's key string, and its Unstorable
        /// flag is recomputed against the current profile. The same pass is then repeated for the
        /// Fn layer. Devices that do not implement IKeyboard are left unchanged.
        /// </summary>
        public override void RefreshLabel<T>(T device)
        {
            DeviceBase deviceBase = device as DeviceBase;
            IKeyboard keyboard = device as IKeyboard;
            if (keyboard != null)
            {
                for (int i = 0; i < deviceBase.ObscKeyButtons.Count; i++)
                {
                    for (int j = 0; j < deviceBase.ListLabelParams.Count; j++)
                    {
                        if (deviceBase.ListLabelParams[j].KeyId == deviceBase.ObscKeyButtons[i].KeyId)
                        {
                            string keyString = keyboard.GetKeyString(deviceBase.ObscKeyButtons[i].KeyId);
                            deviceBase.ListLabelParams[j].SetKeyLabelParam(deviceBase.ObscKeyButtons[i].ID, deviceBase.ObscKeyButtons[i], keyString, deviceBase);
                            deviceBase.ListLabelParams[j].Unstorable = deviceBase.IsUnstorability(deviceBase.ObscKeyButtons[i].ToKeyButtonParam(), deviceBase.CurrentProfile);
                        }
                    }
                }

                for (int i = 0; i < deviceBase.ObscFnKeyButtons.Count; i++)
                {
                    for (int j = 0; j < deviceBase.ListFnLabelParams.Count; j++)
                    {
                        if (deviceBase.ListFnLabelParams[j].KeyId == deviceBase.ObscFnKeyButtons[i].KeyId)
                        {
                            string keyString = keyboard.GetKeyString(deviceBase.ObscFnKeyButtons[i].KeyId);
                            deviceBase.ListFnLabelParams[j].SetKeyLabelParam(deviceBase.ObscFnKeyButtons[i].ID, deviceBase.ObscFnKeyButtons[i], keyString, deviceBase);
                            deviceBase.ListFnLabelParams[j].Unstorable = deviceBase.IsUnstorability(deviceBase.ObscFnKeyButtons[i].ToKeyButtonParam(), deviceBase.CurrentProfile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds both canvases from scratch, clearing their children first so a repeated call
        /// does not stack duplicate buttons. It creates one normal-layer and one Fn-layer CheckBox
        /// per entry of ListLabelParams. ListFnLabelParams must therefore have at least as many
        /// entries, since it is indexed with the same labelIndex. LanguageChanged runs at the end
        /// even for devices that are not IKeyboard, so language-specific labels are applied to
        /// whatever the canvases hold.
        /// </summary>
        public override void InitButtonInfo<T>(T device)
        {
            DeviceBase deviceBase = device as DeviceBase;
            IKeyboard keyboard = device as IKeyboard;
            if (keyboard != null)
            {
                // The key button collections are copied into new lists before conversion. The
                // resulting label lists replace the device's previous ones, so earlier
                // KeyLabelParam objects are no longer referenced by the device.
                deviceBase.ListLabelParams = keyboard.KeyParamToKeyLabelParam(new List<KeyButtonParamBase>(deviceBase.ObscKeyButtons));
                deviceBase.ListFnLabelParams = keyboard.KeyParamToKeyLabelParam(new List<KeyButtonParamBase>(deviceBase.ObscFnKeyButtons));

                //普通键值按钮
                this.cvButtons.Children.Clear();
                int labelCount = deviceBase.ListLabelParams.Count;

                this.cvFnButtons.Children.Clear();

                for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
                {
                    KeyLabelParam keyLabelParams = deviceBase.ListLabelParams[labelIndex] as KeyLabelParam;
                    CheckBox rbtnKey = new CheckBox();

                    // Enabled keys get a clickable style and event handlers. Keys whose PathData
                    // is set use the shape style; the others use the rectangular one.
                    if (keyLabelParams.IsEnabled)
                    {
                        if (keyLabelParams.PathData != null)
                            rbtnKey.Style = (Style)this.FindResource("KeyButtonShapeStyle");
                        else
                        {
                            rbtnKey.Style = (Style)this.FindResource("KeyButtonStyle");
                            // Only non-shape keys carry the win-lock state. While
                            // keyboard.IsWinLock is true, WinLockImageSize is 20 for exactly one
                            // key id and 0 for the rest: KeyId 99 in Mac mode, KeyId 98 otherwise.
                            // For example, with IsMacMode false, KeyId 98 gets 20 and KeyId 99
                            // gets 0. When the lock is off, WinLockImageSize keeps whatever the
                            // conversion produced.
                            keyLabelParams.IsLockWin = keyboard.IsWinLock;
                            if (keyboard.IsWinLock)
                            {
                                if (keyboard.IsMacMode)
                                    keyLabelParams.WinLockImageSize = (keyLabelParams.KeyId == 99) ? 20 : 0;
                                else
                                    keyLabelParams.WinLockImageSize = (keyLabelParams.KeyId == 98) ? 20 : 0;
                            }
                        }

                        // Handlers are attached only to enabled keys, so a disabled key raises
                        // none of the forwarded events.
                        rbtnKey.Click += new RoutedEventHandler(Btn_Click);
                        rbtnKey.MouseEnter += new MouseEventHandler(Chkb_MouseEnter);
                        rbtnKey.MouseLeave += new MouseEventHandler(Chkb_MouseLeave);
                    }
                    else
                    {
                        // Disabled keys get the matching disabled style and the same win-lock
                        // handling as enabled ones. They also get a tooltip text taken from the
                        // language library.
                        if (keyLabelParams.PathData != null)
                            rbtnKey.Style = (Style)this.FindResource("KeyButtonShapeDisableStyle");
                        else
                        {
                            rbtnKey.Style = (Style)this.FindResource("KeyButtonDiableStyle");
                            keyLabelParams.IsLockWin = keyboard.IsWinLock;
                            if (keyboard.IsWinLock)
                            {
                                if (keyboard.IsMacMode)
                                    keyLabelParams.WinLockImageSize = (keyLabelParams.KeyId == 99) ? 20 : 0;
                                else
                                    keyLabelParams.WinLockImageSize = (keyLabelParams.KeyId == 98) ? 20 : 0;
                            }
                        }
                        keyLabelParams.DisableTip = LangLibrary.Language.GetText(LangKey.disableTip);
                    }

                    // The label object becomes the DataContext. RefreshButtonInfo compares against
                    // it and LanguageChanged edits it, so every child of cvButtons must keep a
                    // KeyLabelParam here. Tag carries the KeyId for whoever handles the forwarded
                    // events.
                    rbtnKey.DataContext = keyLabelParams;
                    rbtnKey.Width = keyLabelParams.Width;
                    rbtnKey.Height = keyLabelParams.Height;
                    rbtnKey.Tag = keyLabelParams.KeyId;
                    rbtnKey.IsEnabled = keyLabelParams.IsEnabled;
                    rbtnKey.Content = keyLabelParams.Content;
                    // A key whose Content is empty or the literal "NUL" is Hidden rather than
                    // removed. It keeps its index in Children, so the index pairing with the label
                    // lists holds.
                    rbtnKey.Visibility = (string.Empty == keyLabelParams.Content
                        || "NUL" == keyLabelParams.Content) ?
                        Visibility.Hidden : Visibility.Visible;

                    Canvas.SetLeft(rbtnKey, keyLabelParams.Left);
                    Canvas.SetTop(rbtnKey, keyLabelParams.Top);
                    this.cvButtons.Children.Add(rbtnKey);

                    // The Fn-layer button at the same index is the counterpart of the normal key
                    // at labelIndex.
                    KeyLabelParam functionLabelParams = deviceBase.ListFnLabelParams[labelIndex] as KeyLabelParam;
                    CheckBox fn_rbtnKey = new CheckBox();
                    // The Fn key is usable only if its label is enabled and, for HyDeviceBase
                    // devices, the normal key at this index does not have FunctionId 12. Otherwise
                    // it falls to the disabled branch, even when its own label says enabled.
                    if (functionLabelParams.IsEnabled && (!(deviceBase is HyDeviceBase) || deviceBase.ObscKeyButtons[labelIndex].FunctionId != 12))
                    {
                        if (functionLabelParams.PathData != null)
                            fn_rbtnKey.Style = (Style)this.FindResource("FnKeyButtonShapeStyle");
                        else
                            fn_rbtnKey.Style = (Style)this.FindResource("FnKeyButtonStyle");

                        fn_rbtnKey.Click += new RoutedEventHandler(Btn_Click);
                        fn_rbtnKey.MouseEnter += new MouseEventHandler(Chkb_MouseEnter);
                        fn_rbtnKey.MouseLeave += new MouseEventHandler(Chkb_MouseLeave);
                    }
                    else
                    {
                        if (functionLabelParams.PathData != null)
                            fn_rbtnKey.Style = (Style)this.FindResource("KeyButtonShapeDisableStyle");
                        else
                            fn_rbtnKey.Style = (Style)this.FindResource("KeyButtonDiableStyle");

                        functionLabelParams.DisableTip = LangLibrary.Language.GetText(LangKey.disableTip);
                        // Two cases make the Fn label copy the normal key's Content, Description
                        // and Context: the normal key has FunctionId 10 with Data[0] equal to
                        // 0x40, or it has FunctionId 12 on a HyDeviceBase. Both layers then show
                        // the same text for that key. FunctionChanged applies a similar rule when
                        // the normal key's function changes.
                        if (deviceBase.ObscKeyButtons[labelIndex].FunctionId == 10 && deviceBase.ObscKeyButtons[labelIndex].Data[0] == 0x40)
                        {
                            //选择的是 win（通用模式） 则前置kb 上win键无效,按鍵設置成依照F1鍵顯示
                            functionLabelParams.Content = keyLabelParams.Content;
                            functionLabelParams.Description = keyLabelParams.Description;
                            functionLabelParams.Context = keyLabelParams.Context;
                        }
                        else if (deviceBase is HyDeviceBase && deviceBase.ObscKeyButtons[labelIndex].FunctionId == 12)
                        {
                            //选择的是 切換WIN鍵(Fn) 则前置kb 无效,按鍵設置成依照F1鍵顯示
                            functionLabelParams.Content = keyLabelParams.Content;
                            functionLabelParams.Description = keyLabelParams.Description;
                            functionLabelParams.Context = keyLabelParams.Context;
                        }
                    }

                    // The Fn CheckBox's own Content is not set; only the label object is attached
                    // as DataContext. Visibility is still decided from the label's Content.
                    fn_rbtnKey.DataContext = functionLabelParams;
                    fn_rbtnKey.Width = functionLabelParams.Width;
                    fn_rbtnKey.Height = functionLabelParams.Height;
                    fn_rbtnKey.Tag = functionLabelParams.KeyId;
                    fn_rbtnKey.IsEnabled = functionLabelParams.IsEnabled;
                    fn_rbtnKey.Visibility = (string.Empty == functionLabelParams.Content
                        || "NUL" == functionLabelParams.Content) ?
                        Visibility.Hidden : Visibility.Visible;

                    Canvas.SetLeft(fn_rbtnKey, functionLabelParams.Left);
                    Canvas.SetTop(fn_rbtnKey, functionLabelParams.Top);
                    this.cvFnButtons.Children.Add(fn_rbtnKey);
                }
            }
            LanguageChanged();
        }

        /// <summary>
        /// Updates the existing buttons instead of recreating them. The label lists are rebuilt
        /// from the device, then child i of each canvas is matched to label i. This requires
        /// InitButtonInfo to have built canvases with at least as many children as there are
        /// labels; a shorter Children collection makes the index lookup throw. Buttons whose label
        /// is unchanged keep their style and handlers, but every button still receives the new
        /// label object as its DataContext.
        /// </summary>
        public override void RefreshButtonInfo<T>(T device)
        {
            DeviceBase deviceBase = device as DeviceBase;
            IKeyboard keyboard = device as IKeyboard;
            if (keyboard != null)
            {
                deviceBase.ListLabelParams = keyboard.KeyParamToKeyLabelParam(new List<KeyButtonParamBase>(deviceBase.ObscKeyButtons));
                deviceBase.ListFnLabelParams = keyboard.KeyParamToKeyLabelParam(new List<KeyButtonParamBase>(deviceBase.ObscFnKeyButtons));

                //普通键值按钮
                int labelCount = deviceBase.ListLabelParams.Count;

                for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
                {
                    KeyLabelParam keyLabelParams = deviceBase.ListLabelParams[labelIndex] as KeyLabelParam;

                    CheckBox rbtnKey = this.cvButtons.Children[labelIndex] as CheckBox;
                    if (rbtnKey != null)
                    {
                        // Compare checks the new label against the one the button currently holds.
                        // KeyId 98 and 99 are restyled on every refresh even when Compare reports
                        // no change. Their IsLockWin and WinLockImageSize therefore follow the
                        // keyboard's current IsWinLock and IsMacMode.
                        bool isNotCompare = !(rbtnKey.DataContext as KeyLabelParam).Compare(keyLabelParams);
                        bool iscmd_l = (keyLabelParams.KeyId == 98);//win_L
                        bool iscmd_r = (keyLabelParams.KeyId == 99);//win_R

                        if (isNotCompare || iscmd_l || iscmd_r)
                        {
                            if (keyLabelParams.IsEnabled)
                            {
                                if (keyLabelParams.PathData != null)
                                    rbtnKey.Style = (Style)this.FindResource("KeyButtonShapeStyle");
                                else
                                {
                                    rbtnKey.Style = (Style)this.FindResource("KeyButtonStyle");
                                    keyLabelParams.IsLockWin = keyboard.IsWinLock;
                                    if (keyboard.IsWinLock)
                                    {
                                        if (keyboard.IsMacMode)
                                            keyLabelParams.WinLockImageSize = (keyLabelParams.KeyId == 99) ? 20 : 0;
                                        else
                                            keyLabelParams.WinLockImageSize = (keyLabelParams.KeyId == 98) ? 20 : 0;
                                    }
                                }

                                // Removing the handlers before adding them keeps exactly one
                                // subscription per event. Removing a delegate that was never added
                                // does nothing, and a delegate built from the same method and
                                // target matches the one added earlier. Without the removal, each
                                // refresh would add another handler, and one click would be
                                // forwarded several times.
                                rbtnKey.Click -= new RoutedEventHandler(Btn_Click);
                                rbtnKey.MouseEnter -= new MouseEventHandler(Chkb_MouseEnter);
                                rbtnKey.MouseLeave -= new MouseEventHandler(Chkb_MouseLeave);
                                rbtnKey.Click += new RoutedEventHandler(Btn_Click);
                                rbtnKey.MouseEnter += new MouseEventHandler(Chkb_MouseEnter);
                                rbtnKey.MouseLeave += new MouseEventHandler(Chkb_MouseLeave);
                            }
                            else
                            {
                                if (keyLabelParams.PathData != null)
                                    rbtnKey.Style = (Style)this.FindResource("KeyButtonShapeDisableStyle");
                                else
                                {
                                    rbtnKey.Style = (Style)this.FindResource("KeyButtonDiableStyle");
                                    keyLabelParams.IsLockWin = keyboard.IsWinLock;
                                    if (keyboard.IsWinLock)
                                    {
                                        if (keyboard.IsMacMode)
                                            keyLabelParams.WinLockImageSize = (keyLabelParams.KeyId == 99) ? 20 : 0;
                                        else
                                            keyLabelParams.WinLockImageSize = (keyLabelParams.KeyId == 98) ? 20 : 0;
                                    }
                                }
                                keyLabelParams.DisableTip = LangLibrary.Language.GetText(LangKey.disableTip);
                            }

                            // Keeps IsCustom in step with the win lock for KeyId 98. While locked,
                            // the key is marked custom. When unlocked, it goes back to not custom
                            // only if its first data byte is 0x08; any other data leaves IsCustom
                            // as the conversion set it. Other key ids are untouched here.
                            if (keyLabelParams.IsLockWin)
                            {
                                if (iscmd_l)
                                    keyLabelParams.IsCustom = true;
                            }
                            else if (iscmd_l && keyLabelParams.Data[0] == 0x08)
                                keyLabelParams.IsCustom = false;

                            // Size, position, Tag, IsEnabled, Content and visibility are reapplied
                            // only in this changed branch. Unchanged buttons keep the values set
                            // earlier.
                            rbtnKey.Width = keyLabelParams.Width;
                            rbtnKey.Height = keyLabelParams.Height;
                            rbtnKey.Tag = keyLabelParams.KeyId;
                            rbtnKey.IsEnabled = keyLabelParams.IsEnabled;
                            rbtnKey.Content = keyLabelParams.Content;
                            rbtnKey.Visibility = (string.Empty == keyLabelParams.Content
                                || "NUL" == keyLabelParams.Content) ?
                                Visibility.Hidden : Visibility.Visible;
                            Canvas.SetLeft(rbtnKey, keyLabelParams.Left);
                            Canvas.SetTop(rbtnKey, keyLabelParams.Top);
                        }
                        else if (!keyLabelParams.IsEnabled)
                        {
                            keyLabelParams.DisableTip = LangLibrary.Language.GetText(LangKey.disableTip);
                        }
                        rbtnKey.DataContext = keyLabelParams;
                    }
                }

                // The Fn pass reuses labelCount from the normal list, so ListFnLabelParams and
                // cvFnButtons.Children must each have at least that many entries.
                for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
                {
                    KeyLabelParam keyFNlabelParams = deviceBase.ListFnLabelParams[labelIndex] as KeyLabelParam;

                    CheckBox fn_rbtnKey = this.cvFnButtons.Children[labelIndex] as CheckBox;
                    if (fn_rbtnKey != null)
                    {
                        KeyLabelParam fnDataContext = fn_rbtnKey.DataContext as KeyLabelParam;
                        // A Fn button with no KeyLabelParam as DataContext is not restyled, but it
                        // still receives the new label below. The enabled state here comes from
                        // the label alone.
                        if (fnDataContext != null && !keyFNlabelParams.Compare(fnDataContext))
                        {
                            if (keyFNlabelParams.IsEnabled)
                            {
                                if (keyFNlabelParams.PathData != null)
                                    fn_rbtnKey.Style = (Style)this.FindResource("FnKeyButtonShapeStyle");
                                else
                                    fn_rbtnKey.Style = (Style)this.FindResource("FnKeyButtonStyle");

                                fn_rbtnKey.Click -= new RoutedEventHandler(Btn_Click);
                                fn_rbtnKey.MouseEnter -= new MouseEventHandler(Chkb_MouseEnter);
                                fn_rbtnKey.MouseLeave -= new MouseEventHandler(Chkb_MouseLeave);
                                fn_rbtnKey.Click += new RoutedEventHandler(Btn_Click);
                                fn_rbtnKey.MouseEnter += new MouseEventHandler(Chkb_MouseEnter);
                                fn_rbtnKey.MouseLeave += new MouseEventHandler(Chkb_MouseLeave);
                            }
                            else
                            {
                                if (keyFNlabelParams.PathData != null)
                                    fn_rbtnKey.Style = (Style)this.FindResource("KeyButtonShapeDisableStyle");
                                else
                                    fn_rbtnKey.Style = (Style)this.FindResource("KeyButtonDiableStyle");

                                keyFNlabelParams.DisableTip = LangLibrary.Language.GetText(LangKey.disableTip);
                            }
                            fn_rbtnKey.Width = keyFNlabelParams.Width;
                            fn_rbtnKey.Height = keyFNlabelParams.Height;
                            fn_rbtnKey.Tag = keyFNlabelParams.KeyId;
                            fn_rbtnKey.IsEnabled = keyFNlabelParams.IsEnabled;
                            fn_rbtnKey.Visibility = (string.Empty == keyFNlabelParams.Content
                                || "NUL" == keyFNlabelParams.Content) ?
                                Visibility.Hidden : Visibility.Visible;
                            Canvas.SetLeft(fn_rbtnKey, keyFNlabelParams.Left);
                            Canvas.SetTop(fn_rbtnKey, keyFNlabelParams.Top);
                        }
                        else if (!keyFNlabelParams.IsEnabled)
                        {
                            keyFNlabelParams.DisableTip = LangLibrary.Language.GetText(LangKey.disableTip);
                        }
                        fn_rbtnKey.DataContext = keyFNlabelParams;
                    }
                }
            }
            LanguageChanged();
        }

        /// <summary>
        /// Forwards clicks from every enabled key button on both layers. The sender is the
        /// CheckBox: its Tag holds the KeyId and its DataContext holds the KeyLabelParam. With no
        /// handler assigned, the click is ignored.
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (keyButtonClick != null)
                keyButtonClick.Invoke(sender, e);
        }

        /// <summary>
        /// Hover events are forwarded the same way, and nothing happens when no handler is
        /// assigned.
        /// </summary>
        private void Chkb_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ButtonMouseEnter != null)
                ButtonMouseEnter.Invoke(sender, e);
        }

        private void Chkb_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ButtonMouseLeave != null)
                ButtonMouseLeave.Invoke(sender, e);
        }

        /// <summary>
        /// Exactly one canvas is visible for Normal or Fn; any other mode hides both.
        /// SetKeyButtonState picks its layer from the device's sel_fn_layer, not from mode, so that
        /// field should already match the new mode. Passing 0 unchecks every key on that layer
        /// whose KeyId is not 0.
        /// </summary>
        public override void FnModeChanged(PAGE_MODE mode)
        {
            cvButtons.Visibility = (mode == PAGE_MODE.Normal) ? Visibility.Visible : Visibility.Hidden;
            cvFnButtons.Visibility = (mode == PAGE_MODE.Fn) ? Visibility.Visible : Visibility.Hidden;

            SetKeyButtonState(0);
        }

        /// <summary>
        /// Marks the key whose KeyId equals id as selected on the current layer: sel_fn_layer 0
        /// means cvButtons, and anything else means cvFnButtons. Children are walked in order and
        /// paired by position with the button params and labels. The selected key is checked and
        /// disabled, so further clicks on it do nothing. Every other key is unchecked and gets its
        /// enabled state back from its label. For example, with id 17 on the normal layer, the
        /// child whose param has KeyId 17 becomes checked and disabled, while the previously
        /// selected one is re-enabled.
        /// </summary>
        public override void SetKeyButtonState(int id)
        {
            var _controls = (_currentDevice.sel_fn_layer == 0) ? cvButtons : cvFnButtons;
            var labelControl = (_currentDevice.sel_fn_layer == 0) ? _currentDevice.ListLabelParams : _currentDevice.ListFnLabelParams;
            var btnParam = (_currentDevice.sel_fn_layer == 0) ? new List<KeyButtonParamBase>(_currentDevice.ObscKeyButtons) : new List<KeyButtonParamBase>(_currentDevice.ObscFnKeyButtons);

            int iBtnParamIndex = 0;
            // With no button params there is nothing to select, so every key is unchecked and
            // re-enabled from its label. This relies on the label list having an entry for each
            // child.
            if (btnParam.Count == 0)
            {
                foreach (CheckBox ctrl in _controls.Children)
                {
                    ctrl.IsChecked = false;
                    ctrl.IsEnabled = labelControl[iBtnParamIndex].IsEnabled;
                    iBtnParamIndex++;
                }
            }
            else
            {
                foreach (CheckBox ctrl in _controls.Children)
                {
                    // Children beyond the label list keep their current state, but the index still
                    // advances so later pairings stay aligned. Each param in the list must be a
                    // KeyParam for the KeyId read to work.
                    if (labelControl != null && labelControl.Count > iBtnParamIndex)
                    {
                        if ((btnParam[iBtnParamIndex] as KeyParam).KeyId == id)
                        {
                            ctrl.IsChecked = true;
                            ctrl.IsEnabled = false;
                        }
                        else
                        {
                            ctrl.IsChecked = false;
                            ctrl.IsEnabled = labelControl[iBtnParamIndex].IsEnabled;
                        }
                    }
                    iBtnParamIndex++;
                }
            }
        }

        /// <summary>
        /// Applies a new function to the key identified by the KeyParam's ID, which indexes
        /// ObscFnKeyButtons and both label lists. The label on the current layer is refilled from
        /// the key string, and its Unstorable flag is recomputed. When the change is on the normal
        /// layer, the Fn key at the same ID is then enabled or disabled to match. Changes on the Fn
        /// layer touch nothing else.
        /// </summary>
        public override void FunctionChanged<T>(T t)
        {
            KeyParam _btnParam = t as KeyParam;
            string keyString = ((IInputDevice)this._currentDevice).GetKeyString(_btnParam.KeyId);

            // _btnParam.ID must be a valid index into both label lists, since both are read before
            // the layer is chosen.
            KeyLabelParam keyLabelParams = _currentDevice.ListLabelParams[_btnParam.ID] as KeyLabelParam;
            KeyLabelParam keyFnLabelParams = _currentDevice.ListFnLabelParams[_btnParam.ID] as KeyLabelParam;
            var labelParam = (_currentDevice.sel_fn_layer == 0) ? keyLabelParams : keyFnLabelParams;
            labelParam.SetKeyLabelParam(_btnParam.ID, _btnParam, keyString, _currentDevice);
            labelParam.Unstorable = _currentDevice.IsUnstorability(_btnParam.ToKeyButtonParam(), _currentDevice.CurrentProfile);
            // The unstorability tooltip text is assigned whether Unstorable came out true or
            // false.
            labelParam.ToolTipUnstorability = LangLibrary.Language.GetText(LangKey.key_could_storable);

            if (_currentDevice.sel_fn_layer == 0)
            {
                // A normal key set to FunctionId 10 with Data[0] equal to 0x40, or to FunctionId
                // 12 on a HyDevice, disables its Fn-layer counterpart. The button is restyled, and
                // both the label and the ObscFnKeyButtons entry are marked disabled. The Fn label
                // copies the normal label's Content, Description and Context, and the entry's Name
                // is set to that Content. The early return skips the enabled computation below.
                if ((_btnParam.FunctionId == 10 && _btnParam.Data[0] == 0x40) || (_currentDevice is HyDevice && _btnParam.FunctionId == 12))
                {
                    var disabledFnButton = this.cvFnButtons.Children[_btnParam.ID] as CheckBox;
                    if (disabledFnButton != null)
                        disabledFnButton.Style = (Style)this.FindResource("KeyButtonDiableStyle");

                    keyFnLabelParams.IsEnabled = false;
                    keyFnLabelParams.DisableTip = LangLibrary.Language.GetText(LangKey.disableTip);
                    //2020/04/28 因win鍵在通用模式下 前置kb 軟體上無效 類似禁用此KEY焦點按鍵設置成顯示如同F1鍵的顯示
                    keyFnLabelParams.Content = keyLabelParams.Content;
                    keyFnLabelParams.Description = keyLabelParams.Description;
                    keyFnLabelParams.Context = keyLabelParams.Context;

                    _currentDevice.ObscFnKeyButtons[_btnParam.ID].IsEnabled = false;
                    _currentDevice.ObscFnKeyButtons[_btnParam.ID].Name = keyLabelParams.Content;
                    return;
                }

                // The Fn key stays enabled unless its own FunctionId is one of 41 to 48, 56 or 65,
                // or is above 208. For example, FunctionId 44 or 209 gives false, while 40 or 208
                // gives true.
                bool enabled = (_currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId != 41
                   && _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId != 42
                   && _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId != 43
                   && _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId != 48
                   && _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId != 47
                   && _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId != 44
                   && _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId != 45
                   && _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId != 46
                   && _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId != 56
                   && _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId != 65
                   && _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId <= 208);
                var fn_rbtnKey = this.cvFnButtons.Children[_btnParam.ID] as CheckBox;
                // The Style comparison is by reference, so it matches only when the button was
                // given that same resource instance. A key holding the shape disabled style, or
                // any other style, is not restyled here even when enabled is true.
                if (enabled
                    && fn_rbtnKey != null
                    && fn_rbtnKey.Style == (Style)this.FindResource("KeyButtonDiableStyle"))
                {
                    fn_rbtnKey.Style = (Style)this.FindResource("FnKeyButtonStyle");
                }
                // The enabled state is written both to the device's Fn button entry and to its
                // label. The label's Content and context description are then refreshed from that
                // entry, replacing any text copied by an earlier disabling.
                _currentDevice.ObscFnKeyButtons[_btnParam.ID].IsEnabled = enabled;
                _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId = _currentDevice.ObscFnKeyButtons[_btnParam.ID].FunctionId;
                keyFnLabelParams.IsEnabled = enabled;
                keyFnLabelParams.Content = _currentDevice.ObscFnKeyButtons[_btnParam.ID].TrueName;
                keyFnLabelParams.GetContextDescription(_currentDevice.ObscFnKeyButtons[_btnParam.ID], _currentDevice);
            }
        }

        /// <summary>
        /// Switches key text between two sets. For LangId Portuguese or Spanish it selects
        /// usage_id_str_list_shift_SP and writes the alternative characters; for any other language
        /// it selects usage_id_str_list_shift_Most and writes the default ones. Each set updates
        /// the KEY_ID_STRING_ARRAY entry by key id (Value) and the usage_id_str_list entry by
        /// usageId. It then relabels labels with those key ids on both canvases. Because the tables
        /// are static, the change reaches every reader of them, not only this page.
        /// </summary>
        public void LanguageChanged()
        {
            //西語和葡語鍵盤有些特殊的鍵位沒有usageId 和 keystring對應，給用戶綁定， 在windows 會跟著客戶綁定的語言走，暫時此處作此特殊處理
            if (LangLibrary.Language.LangId == LanguageIndex.Portuguese || LangLibrary.Language.LangId == LanguageIndex.Spanish)
            {
                // Each pair below links one key id to one usage id, for example key id 17 with
                // usage id 53, and key id 79 with usage id 100. FirstOrDefault finds the single
                // entry to edit, so both tables must contain these ids.
                usage_id_str_list_shift = usage_id_str_list_shift_SP;
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 17).KeyString = "º";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 53).str = "º";

                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 28).KeyString = "'";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 45).str = "'";

                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 29).KeyString = "¡";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 46).str = "¡";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 50).KeyString = "`";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 47).str = "`";

                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 70).KeyString = "Ñ";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 51).str = "Ñ";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 71).KeyString = "´";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 52).str = "´";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 52).KeyString = "ç";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 49).str = "ç";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 51).KeyString = "+";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 48).str = "+";

                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 87).KeyString = ",";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 54).str = ",";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 88).KeyString = ".";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 55).str = ".";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 89).KeyString = "-";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 56).str = "-";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 79).KeyString = "<>";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 100).str = "<>";

                // Content always takes the language's character, but Context is replaced only when
                // IsCustom is false, so a label marked IsCustom keeps its own Context while its
                // face text changes. Every child must have a KeyLabelParam DataContext, as
                // InitButtonInfo and RefreshButtonInfo set.
                foreach (CheckBox ctl in cvButtons.Children)
                {
                    KeyLabelParam keyLabelParams = ctl.DataContext as KeyLabelParam;
                    if (keyLabelParams.KeyId == 17)
                    {
                        keyLabelParams.Content = "º";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "º";
                    }
                    if (keyLabelParams.KeyId == 28)
                    {
                        keyLabelParams.Content = "'";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "'";
                    }
                    if (keyLabelParams.KeyId == 29)
                    {
                        keyLabelParams.Content = "¡";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "¡";
                    }
                    if (keyLabelParams.KeyId == 50)
                    {
                        keyLabelParams.Content = "`";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "`";
                    }
                    if (keyLabelParams.KeyId == 70)
                    {
                        keyLabelParams.Content = "Ñ";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "Ñ";
                    }
                    if (keyLabelParams.KeyId == 71)
                    {
                        keyLabelParams.Content = "´";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "´";
                    }
                    if (keyLabelParams.KeyId == 52)
                    {
                        keyLabelParams.Content = "ç";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "ç";
                    }
                    if (keyLabelParams.KeyId == 51)
                    {
                        keyLabelParams.Content = "+";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "+";
                    }
                    if (keyLabelParams.KeyId == 87)
                    {
                        keyLabelParams.Content = ",";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = ",";
                    }
                    if (keyLabelParams.KeyId == 88)
                    {
                        keyLabelParams.Content = ".";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = ".";
                    }
                    if (keyLabelParams.KeyId == 89)
                    {
                        keyLabelParams.Content = "-";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "-";
                    }
                    if (keyLabelParams.KeyId == 79)
                    {
                        keyLabelParams.Content = "<>";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "<>";
                    }
                }

                // The Fn layer gets the same relabeling by the same key ids, because its labels
                // are objects separate from the normal layer's.
                foreach (CheckBox ctl in cvFnButtons.Children)
                {
                    KeyLabelParam keyLabelParams = ctl.DataContext as KeyLabelParam;
                    if (keyLabelParams.KeyId == 17)
                    {
                        keyLabelParams.Content = "º";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "º";
                    }
                    if (keyLabelParams.KeyId == 28)
                    {
                        keyLabelParams.Content = "'";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "'";
                    }
                    if (keyLabelParams.KeyId == 29)
                    {
                        keyLabelParams.Content = "¡";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "¡";
                    }
                    if (keyLabelParams.KeyId == 50)
                    {
                        keyLabelParams.Content = "`";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "`";
                    }
                    if (keyLabelParams.KeyId == 70)
                    {
                        keyLabelParams.Content = "Ñ";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "Ñ";
                    }
                    if (keyLabelParams.KeyId == 71)
                    {
                        keyLabelParams.Content = "´";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "´";
                    }
                    if (keyLabelParams.KeyId == 52)
                    {
                        keyLabelParams.Content = "ç";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "ç";
                    }
                    if (keyLabelParams.KeyId == 51)
                    {
                        keyLabelParams.Content = "+";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "+";
                    }
                    if (keyLabelParams.KeyId == 87)
                    {
                        keyLabelParams.Content = ",";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = ",";
                    }
                    if (keyLabelParams.KeyId == 88)
                    {
                        keyLabelParams.Content = ".";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = ".";
                    }
                    if (keyLabelParams.KeyId == 89)
                    {
                        keyLabelParams.Content = "-";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "-";
                    }
                    if (keyLabelParams.KeyId == 79)
                    {
                        keyLabelParams.Content = "<>";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "<>";
                    }
                }
            }
            else
            {
                // Key id 79 is the one case in the default set where the two tables differ.
                // KEY_ID_STRING_ARRAY and the label Content get "EU2", while usage_id_str_list and
                // a non-custom label's Context get "Europeankey2".
                usage_id_str_list_shift = usage_id_str_list_shift_Most;

                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 17).KeyString = "`";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 53).str = "`";

                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 28).KeyString = "-";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 45).str = "-";

                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 29).KeyString = "=";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 46).str = "=";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 50).KeyString = "[";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 47).str = "[";

                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 70).KeyString = ";";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 51).str = ";";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 71).KeyString = "'";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 52).str = "'";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 52).KeyString = "\\";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 49).str = "\\";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 51).KeyString = "]";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 48).str = "]";

                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 87).KeyString = ",";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 54).str = ",";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 88).KeyString = ".";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 55).str = ".";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 89).KeyString = "/";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 56).str = "/";
                KEY_ID_STRING_ARRAY.FirstOrDefault((key) => key.Value == 79).KeyString = "EU2";
                usage_id_str_list.FirstOrDefault((key) => key.usageId == 100).str = "Europeankey2";

                foreach (CheckBox ctl in cvButtons.Children)
                {
                    KeyLabelParam keyLabelParams = ctl.DataContext as KeyLabelParam;
                    if (keyLabelParams.KeyId == 17)
                    {
                        keyLabelParams.Content = "`";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "`";
                    }
                    if (keyLabelParams.KeyId == 28)
                    {
                        keyLabelParams.Content = "-";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "-";
                    }
                    if (keyLabelParams.KeyId == 29)
                    {
                        keyLabelParams.Content = "=";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "=";
                    }
                    if (keyLabelParams.KeyId == 50)
                    {
                        keyLabelParams.Content = "[";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "[";
                    }
                    if (keyLabelParams.KeyId == 70)
                    {
                        keyLabelParams.Content = ";";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = ";";
                    }
                    if (keyLabelParams.KeyId == 71)
                    {
                        keyLabelParams.Content = "'";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "'";
                    }
                    if (keyLabelParams.KeyId == 52)
                    {
                        keyLabelParams.Content = "\\";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "\\";
                    }
                    if (keyLabelParams.KeyId == 51)
                    {
                        keyLabelParams.Content = "]";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "]";
                    }
                    if (keyLabelParams.KeyId == 87)
                    {
                        keyLabelParams.Content = ",";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = ",";
                    }
                    if (keyLabelParams.KeyId == 88)
                    {
                        keyLabelParams.Content = ".";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = ".";
                    }
                    if (keyLabelParams.KeyId == 89)
                    {
                        keyLabelParams.Content = "/";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "/";
                    }
                    if (keyLabelParams.KeyId == 79)
                    {
                        keyLabelParams.Content = "EU2";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "Europeankey2";
                    }
                }

                // The same default text is applied to the Fn-layer labels.
                foreach (CheckBox ctl in cvFnButtons.Children)
                {
                    KeyLabelParam keyLabelParams = ctl.DataContext as KeyLabelParam;
                    if (keyLabelParams.KeyId == 17)
                    {
                        keyLabelParams.Content = "`";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "`";
                    }
                    if (keyLabelParams.KeyId == 28)
                    {
                        keyLabelParams.Content = "-";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "-";
                    }
                    if (keyLabelParams.KeyId == 29)
                    {
                        keyLabelParams.Content = "=";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "=";
                    }
                    if (keyLabelParams.KeyId == 50)
                    {
                        keyLabelParams.Content = "[";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "[";
                    }
                    if (keyLabelParams.KeyId == 70)
                    {
                        keyLabelParams.Content = ";";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = ";";
                    }
                    if (keyLabelParams.KeyId == 71)
                    {
                        keyLabelParams.Content = "'";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "'";
                    }
                    if (keyLabelParams.KeyId == 52)
                    {
                        keyLabelParams.Content = "\\";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "\\";
                    }
                    if (keyLabelParams.KeyId == 51)
                    {
                        keyLabelParams.Content = "]";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "]";
                    }
                    if (keyLabelParams.KeyId == 87)
                    {
                        keyLabelParams.Content = ",";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = ",";
                    }
                    if (keyLabelParams.KeyId == 88)
                    {
                        keyLabelParams.Content = ".";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = ".";
                    }
                    if (keyLabelParams.KeyId == 89)
                    {
                        keyLabelParams.Content = "/";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "/";
                    }
                    if (keyLabelParams.KeyId == 79)
                    {
                        keyLabelParams.Content = "EU2";
                        if (!keyLabelParams.IsCustom)
                            keyLabelParams.Context = "Europeankey2";
                    }
                }
            }
        }
    }
}
