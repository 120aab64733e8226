/*
 * Builds a WPF page where each key of a BelteTor.HyKeyboard appears as a checkbox over a product
 * image, and keys that carry a DKS, MT, TGL or Macro function are listed in KeyBindingItems. The
 * constructor runs InitPage, which wires controls and loads per-key values from the device through
 * GetKeyTravelParams. Loaded calls LanguageChanged, which rebuilds every checkbox and the binding
 * list through InitButtonInfo. Selecting a key moves its checkbox from cvButtons into cvSelected,
 * and GetSelectedCheckBox reads the selection back from there. A menu or an embedded
 * PageKeyBinding then edits the binding, and that page calls back into SaveKeyBindingConfig or
 * DeleteKeyBindingConfig. Those methods write to the device, keep _hyKeyboard.HyKeyParams and
 * KeyBindingItems in step, and move the checkbox back to cvButtons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using UiLibrary;

namespace CaldeLor.Pages {
    // PageAdvanceHy

    /// <summary>
    /// Interaction logic for PageAdvanceHy.xaml
    /// </summary>
    public partial class PageAdvanceHy : PageAdvance {

        #region --------class--------
        /// <summary>
        /// Adds no members to BelteTor.KeyTravelLabelParam and declares only a parameterless
        /// constructor.
        /// </summary>
        public class AdvanceKeyLabelParam : BelteTor.KeyTravelLabelParam {
            public AdvanceKeyLabelParam() {
            }
        }
        #endregion // class

        //
        //
        //
        #region --------member--------
#pragma warning disable 0169
        public string _bindingNumber;

        // -------- name 按钮最大数量 --------
        private int _totalKeyCount;

        // -------- name 鼠标是否进入界面 --------
        private bool _isMouseEnter;

        // -------- name 单选框菜单参数 --------
        private List<BelteTor.KeyTravelLabelParam> _travelLabelParams;
        /// <summary>
        /// DksMenu, MtMenu, TglMenu and MacroMenu are the DataContexts of the four menu buttons.
        /// InitPage and ThemeChanged set their Icon, ThemeChanged sets HoverColor, and
        /// LanguageChanged sets Tip.
        /// </summary>
        private KeyBindingMenuParam DksMenu = new KeyBindingMenuParam();
        private KeyBindingMenuParam MtMenu = new KeyBindingMenuParam();
        private KeyBindingMenuParam TglMenu = new KeyBindingMenuParam();
        private KeyBindingMenuParam MacroMenu = new KeyBindingMenuParam();

        // -------- name 绑定列表参数 --------
        private ObservableCollection<KeyBindingItemParam> _keyBindingItems = new ObservableCollection<KeyBindingItemParam>();

        // -------- name 产品图片大小 --------
        private readonly double PRODUCT_IMAGE_WIDTH = 830;

        /// <summary>
        /// Together with PRODUCT_IMAGE_WIDTH, this fixes the product image size and the base area
        /// InitButtonInfo centres key checkboxes against when the canvas is larger.
        /// </summary>
        private readonly double PRODUCT_IMAGE_HEIGHT = 400;
        #endregion // member
        //
        //
        //
        #region --------constructor--------
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="device">
        /// Hy键盘实例指针.
        /// </param>
        public PageAdvanceHy(MainWindow mainWindow, BelteTor.DeviceBase device) {
            // InitPage sets properties on named elements such as imgProduct and cvButtons, so
            // InitializeComponent must create them first.
            InitializeComponent();
            InitPage(mainWindow!, device);

            // ---- event ----
            Loaded += PageAdvanceHy_Loaded;
            // Unloaded undoes every subscription made in Loaded, so the static and global events
            // do not keep a detached page alive.
            Unloaded += PageAdvanceHy_Unloaded;
        }

        #endregion // constructor

        #region --------delegate & event--------
        /// <summary>
        /// Signature for callbacks that receive the object of a keyboard-position click.
        /// </summary>
        public delegate void ButtonSelected(object obj);

        /// <summary>
        /// Raised only through ButtonSelected_Event; it stays null until an outside subscriber
        /// assigns it.
        /// </summary>
        public ButtonSelected? CharactorButtonSelected;
        #endregion // delegate event

        //
        //
        //
        #region --------property--------
        private MainWindow? _mainWindow => _mainWnd as MainWindow;

        // -------- name 按键绑定列表 --------
        public ObservableCollection<KeyBindingItemParam> KeyBindingItems {
            get => _keyBindingItems;
            // Replacing the whole collection through this setter does not move the
            // CollectionChanged subscription, which stays on the collection it was attached to.
            set => SetValue(ref _keyBindingItems, value, true);
        }
        /// <summary>
        /// Holds text in the form "bound / total", for example "3 / 87", written by
        /// KeyBindingItems_CollectionChanged.
        /// </summary>
        public string BindingNumber {
            get => _bindingNumber;
            set => SetValue(ref _bindingNumber, value, true);
        }
        /// <summary>
        /// Null when the current device is not a HyKeyboard; InitButtonInfo and GetKeyTravelParams
        /// do nothing in that case.
        /// </summary>
        private BelteTor.HyKeyboard? _hyKeyboard => (_currentDevice as BelteTor.HyKeyboard);

        #endregion // property
        //
        //
        //
        #region --------across class & windows message--------
        public void SetMaskTop(Visibility isVisible) {
            // Lets other classes show or hide the second mask layer over this page.
            gdMask2.Visibility = isVisible;
        }
        // -------- event 键盘位置点击 --------
        public void ButtonSelected_Event(object obj) {
            // Forwards a key-position click to whoever subscribed to CharactorButtonSelected; with
            // no subscriber the call does nothing.
            CharactorButtonSelected?.Invoke(obj);
        }
        #endregion // across class & windows message
        //
        //
        //
        #region --------event--------
        private void PageAdvanceHy_Loaded(object sender, RoutedEventArgs e) {
            // InitPage has already subscribed this handler, so removing before adding leaves
            // exactly one subscription, however often Loaded fires.
            KeyBindingItems.CollectionChanged -= KeyBindingItems_CollectionChanged;
            KeyBindingItems.CollectionChanged += KeyBindingItems_CollectionChanged;
            // LanguageChanged also rebuilds all key checkboxes, so the first real layout happens
            // here, when cvButtons has a measured ActualWidth and ActualHeight for centring.
            LanguageChanged();
            ThemeChanged();

            SizeChanged += PageAdvanceHy_SizeChanged;
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            // ButtonStyleEventSetter exposes static events that list-item buttons raise; the
            // selection and delete handlers receive the clicked Button as sender and read the key
            // id from its Tag.
            ButtonStyleEventSetter.ButtonClick += btnSelected_Click!;
            ButtonStyleEventSetter.BtnDeleteClick += btnDelete_Click!;
            
            // ProfileSelectedChanged is subscribed only when a device exists; Unloaded performs
            // the same null check before unsubscribing.
            if (_currentDevice != null) {
                _currentDevice.ProfileSelectedChanged += ProfileSelectedChanged;
            }
        }
        private void PageAdvanceHy_Unloaded(object sender, RoutedEventArgs e) {
            SizeChanged -= PageAdvanceHy_SizeChanged;
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            ButtonStyleEventSetter.ButtonClick -= btnSelected_Click!;
            ButtonStyleEventSetter.BtnDeleteClick -= btnDelete_Click!;
            KeyBindingItems.CollectionChanged -= KeyBindingItems_CollectionChanged;
            if (_currentDevice != null) {
                _currentDevice.ProfileSelectedChanged -= ProfileSelectedChanged;
            }
        }
        
        // -------- event name 用户改变profile --------
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId) {
            // On a profile switch, reloads the key layout from the device, refreshes the DKS, MT
            // and TGL values, and then rebuilds the checkboxes and binding list for the new
            // profile.
            if (_currentDevice is BelteTor.HyKeyboard dev) {
                dev.ReadLayoutInfo(out dev.HyKeyParams!);
                GetKeyTravelParams();
                // The device event may arrive off the UI thread, and InitButtonInfo creates
                // controls. CheckAccess therefore either calls it directly or marshals it through
                // Dispatcher.Invoke.
                if (Application.Current!.Dispatcher.CheckAccess()) {
                    // Mode 0 falls outside the 4 to 6 range in InitButtonInfo, so the 512-byte
                    // array is never read and every key gets a travel value of 0.
                    InitButtonInfo(_currentDevice!, 0, new byte[512]);
                } else {
                    Application.Current!.Dispatcher.Invoke(() => {
                        InitButtonInfo(_currentDevice!, 0, new byte[512]);
                    });
                }                
            }
        }
        /// <summary>
        /// 界面大小改变.
        /// </summary>
        private void PageAdvanceHy_SizeChanged(object sender, SizeChangedEventArgs e) {
            // The popup menu margin is computed from the key's position when the key is clicked,
            // so a resize closes the menu rather than leaving it misplaced.
            if (IsLoaded) {
                // ---- 隐藏配置菜单 ----
                HideConfigMenu();
            }
        }
        /// <summary>
        /// 绑定列表改变事件.
        /// </summary>
        private void KeyBindingItems_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) {
            // Each Add, Remove, Replace or Clear recomputes the counter; for example, 3 bound keys
            // out of 87 gives "3 / 87".
            if (sender is Collection<KeyBindingItemParam> list) {
                BindingNumber = $"{list.Count} / {_totalKeyCount}";
                btnDeleteAll.Visibility = (list.Count >= 1 ? Visibility.Hidden : Visibility.Hidden);
            }
            else {
                btnDeleteAll.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// 绑定项选择.
        /// </summary>
        private void btnSelected_Click(object sender, RoutedEventArgs e) {
            // Handles a click on an entry in the binding list. The button's Tag holds the key id,
            // which is used to find and select the matching keyboard checkbox and then open its
            // binding editor.
            Button? btn = sender as Button;
            if (btn != null) {
                int keyId = Convert.ToInt32(btn.Tag);
                BelteTor.KeyTravelLabelParam? keyTravel = null;
                foreach (UIElement ctl in cvButtons.Children) {
                    if (ctl is CheckBox chkb) {
                        BelteTor.KeyTravelLabelParam? kp = chkb.DataContext as BelteTor.KeyTravelLabelParam;
                        if (kp != null && kp.KeyId == keyId) {
                            keyTravel = kp;
                            // SetCheckBoxSelected removes the checkbox from cvButtons.Children, so
                            // the loop must break straight away to avoid continuing over a changed
                            // collection.
                            SetCheckBoxSelected(chkb, true);
                            break;
                        }
                    }
                }
                // The mask and selected-key layer are shown together so that only the chosen key
                // stands above the dimmed keyboard.
                gdMask.Visibility =
                gdSelectedKey.Visibility = Visibility.Visible;

                // PageKeyBinding is given this page so that its save or delete can call back into
                // SaveKeyBindingConfig or DeleteKeyBindingConfig.
                frameBinding.Navigate(new PageKeyBinding(this, keyTravel!));
                // Animates row 1 of gdKeyConfig from its current height to gdConfig's height with
                // the value 200 and no easing settings. GridColumnHeightScale_Completed then pins
                // the final height.
                UiLibrary.AnimationEffect.GridColumnHeightScale(
                    gdKeyConfig.RowDefinitions[1],
                    gdConfig.ActualHeight,
                    200D,
                    GridColumnHeightScale_Completed);
            }
        }
        /// <summary>
        /// 绑定项删除.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e) {
            // Deletes a binding straight from the list: after confirmation it clears the key's
            // function on the device and removes the list item.
            Button? btn = sender as Button;
            if (btn != null) {
                bool? ret = new WPFWindows.MsgBoxDlg(
                        Global.CurrentLang!.GetString(LangLibrary.LangIndex.DeleteConfitmation),
                        Global.CurrentLang.GetString(LangLibrary.LangIndex.ConfitmationDeleteMsg),
                        1) {
                    ShowInTaskbar = false,
                    Owner = _mainWindow
                }.ShowDialog();
                // Only an explicit true result proceeds; false or null from the dialog leaves
                // everything unchanged.
                if (ret == true) {
                    int keyid = Convert.ToInt32(btn.Tag);
                    foreach (KeyBindingItemParam item in KeyBindingItems) {
                        if (item.KeyId == keyid) {
                            bool deleted = false;
                            foreach (UIElement ctl in cvButtons.Children) {
                                if (ctl is CheckBox chkb) {
                                    BelteTor.KeyTravelLabelParam? kp = chkb.DataContext as BelteTor.KeyTravelLabelParam;
                                    if (kp != null && kp.KeyId == keyid) {
                                        // The fixed two-byte value is the same one
                                        // DeleteKeyBindingConfig writes. If SetKeyFunction returns
                                        // false, the binding, the list item and the deleted flag
                                        // all stay as they were.
                                        byte[] value = new byte[2] { 8, 0 };
                                        if (_hyKeyboard!.SetKeyFunction(kp.HyKeyTravelParam!.KeyId, value)) {
                                            deleted = true;
                                            // For a Macro binding the profile's button entry at
                                            // kp.ID is copied back from the device default. The
                                            // in-memory backup and the disk backup of the current
                                            // profile are then refreshed from it.
                                            if (kp.BindingType == BelteTor.HyKeyTravelFunctionIndex.Macro) {
                                                _currentProfile.ButtonsParam[kp.ID].Copy(_currentDevice!.ProfileDefalut.ButtonsParam[kp.ID]);
                                                _hyKeyboard.ObscProfileBackup[_currentProfile.ID] = _hyKeyboard.Clone(_currentProfile);
                                                _hyKeyboard.BackupHarddiskProfile(_currentProfile.ID, _currentProfile);
                                            }
                                            kp.BindingType = BelteTor.HyKeyTravelFunctionIndex.None;
                                            // Both the label's BindingType and the shared
                                            // HyKeyParams entry are reset, so a later
                                            // InitButtonInfo no longer lists this key.
                                            _hyKeyboard.HyKeyParams![kp.ID].FunctionId = BelteTor.HyKeyTravelFunctionIndex.None;
                                        }
                                        break;
                                    }
                                }
                            }
                            // The list item is removed only after the device accepted the change.
                            // The break that follows is needed because the outer foreach is over
                            // KeyBindingItems itself.
                            if (deleted) {
                                KeyBindingItems.Remove(item);
                            }
                            break;
                        }
                    }
                }
            }
        }
        #endregion // event

        //
        //
        //
        #region --------method--------
        /// <summary>
        /// 获取结束拖拽元素
        /// </summary>
        /// <returns></returns>
        public ContentControl? GetCurrentDragElement() {
            // Returns the BrushEelement, as a ContentControl, of the first adorner on this page.
            // It returns null if there is no adorner layer or no adorners, or if the element is
            // not a ContentControl.
            ContentControl? ctl = null;
            AdornerLayer? layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null) {
                Adorner[] adorners;
                adorners = layer.GetAdorners(this)!;
                if (adorners != null) {
                    // The foreach casts each adorner to DragAdorner, so the first adorner on this
                    // page is expected to be one; only that first entry is looked at.
                    foreach (DragAdorner adorner in adorners) {
                        ctl = (adorner.BrushEelement as ContentControl);
                        break;
                    }
                }
            }
            return ctl;
        }

        /// <summary>
        /// 获取当前DragAdorner
        /// </summary>
        /// <returns></returns>
        public DragAdorner? GetCurrentDragAdorner() {
            // Same lookup as GetCurrentDragElement, but returns the first DragAdorner itself
            // rather than its element.
            DragAdorner? dragAdorner = null;
            AdornerLayer? layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null) {
                Adorner[] adorners;
                adorners = layer.GetAdorners(this)!;
                if (adorners != null) {
                    foreach (DragAdorner adorner in adorners) {
                        dragAdorner = adorner;
                        break;
                    }
                }
            }
            return dragAdorner;
        }
        /// <summary>
        /// 初始化.
        /// </summary>
        /// <param name="device">
        /// Hy键盘实例指针.
        /// </param>
        private void InitPage(MainWindow mainWindow, BelteTor.DeviceBase device) {
            // _mainWnd and _currentDevice live in the PageAdvance base class and must be set
            // before any other page logic runs, because _hyKeyboard and _mainWindow are derived
            // from them.
            _mainWnd = mainWindow;
            _currentDevice = device;

            // ---- 初始化 ----
            imgProduct.Width = PRODUCT_IMAGE_WIDTH;
            imgProduct.Height = PRODUCT_IMAGE_HEIGHT;
            // The cast requires the device to be a BelteTor.HyDevice; any other device type throws
            // here.
            imgProduct.Source = ((BelteTor.HyDevice)device).ImgTravel!;

            // The list control shows the same ObservableCollection that InitButtonInfo and the
            // save and delete methods change, so those changes appear without rebinding.
            BindingItem.ItemsSource = KeyBindingItems;

            // These icons match the dark theme; ThemeChanged replaces them with the _Purple
            // variants for any other theme mode.
            DksMenu.Icon = "/Images/KeyTravel/DKS.png";
            MtMenu.Icon = "/Images/KeyTravel/MT.png";
            TglMenu.Icon = "/Images/KeyTravel/TGL.png";
            MacroMenu.Icon = "/Images/KeyTravel/MACRO.png";

            btnDks.DataContext = DksMenu;
            btnMt.DataContext = MtMenu;
            btnTgl.DataContext = TglMenu;
            btnMacro.DataContext = MacroMenu;

            // Makes this page the binding source for lbBindingValue.
            lbBindingValue.DataContext = this;

            // ---- PageKeyTest ----
            frameBindingTest.Navigate(new PageKeyTest());

            // First subscription to the counter handler; PageAdvanceHy_Loaded later removes and
            // re-adds it so it never runs twice.
            KeyBindingItems.CollectionChanged += KeyBindingItems_CollectionChanged;

            // Fills the DKS, MT and TGL fields of every HyKeyParam before the first InitButtonInfo
            // copies those params onto the key labels.
            GetKeyTravelParams();
        }
        /// <summary>
        /// 获取当前设备的键程设置
        /// </summary>
        private void GetKeyTravelParams() {
            // For each key whose FunctionId is Dks, Mt or Tgl, reads its stored values from the
            // device and unpacks them into the HyKeyParam. The byte order matches the arrays
            // SaveKeyBindingConfig sends.
            if (_hyKeyboard != null) {
                foreach (BelteTor.HyKeyParam hyKeyParam in _hyKeyboard.HyKeyParams!) {
                    if (hyKeyParam.FunctionId == BelteTor.HyKeyTravelFunctionIndex.Dks) {
                        // DKS uses 9 bytes: four keys at 0 to 3, four trigger conditions at 4 to 7
                        // and the sensitivity at 8. If the read fails, the previous field values
                        // are kept.
                        if (_hyKeyboard.GetTdksFunction(hyKeyParam.KeyId!, out byte[] values)) {
                            hyKeyParam.DKS_Key1 = values[0];
                            hyKeyParam.DKS_Key2 = values[1];
                            hyKeyParam.DKS_Key3 = values[2];
                            hyKeyParam.DKS_Key4 = values[3];
                            hyKeyParam.TriggerCondition1 = values[4];
                            hyKeyParam.TriggerCondition2 = values[5];
                            hyKeyParam.TriggerCondition3 = values[6];
                            hyKeyParam.TriggerCondition4 = values[7];
                            hyKeyParam.Sensitivity_DKS = values[8];
                        }
                    }
                    else if (hyKeyParam.FunctionId == BelteTor.HyKeyTravelFunctionIndex.Mt) {
                        // MT uses 3 bytes: two keys, stored in DKS_Key1 and DKS_Key2, then
                        // Delay_MT.
                        if (_hyKeyboard.GetMtFunction(hyKeyParam.KeyId!, out byte[] values)) {
                            hyKeyParam.DKS_Key1 = values[0];
                            hyKeyParam.DKS_Key2 = values[1];
                            hyKeyParam.Delay_MT = values[2];
                        }
                    }
                    else if (hyKeyParam.FunctionId == BelteTor.HyKeyTravelFunctionIndex.Tgl) {
                        // TGL uses 2 bytes: one key in DKS_Key1, then Delay_TGL.
                        if (_hyKeyboard.GetTglFunction(hyKeyParam.KeyId!, out byte[] values)) {
                            hyKeyParam.DKS_Key1 = values[0];
                            hyKeyParam.Delay_TGL = values[1];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 切换语言.
        /// </summary>
        private void LanguageChanged() {
            // KeyTravelLabelParam captures Global.CurrentLang when it is constructed, so the key
            // checkboxes are rebuilt to carry text in the new language.
            InitButtonInfo(_currentDevice!, 0, new byte[512]);
            lbAdvenceKey.Text = Global.CurrentLang!.GetString(LangLibrary.LangIndex.AverageKeys);
            lbBinding.Text = Global.CurrentLang.GetString(LangLibrary.LangIndex.Bidings);
            lbAdvenceKeyTip.Text = Global.CurrentLang.GetString(LangLibrary.LangIndex.KeyDisplayDes);
            btnDks.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.Dks1);
            btnMt.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.MT1);
            btnTgl.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.TGL1);
            btnMacro.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.Macro1);
            // Menu tips are stored on the bound menu parameter objects rather than on the buttons.
            DksMenu.Tip = Global.CurrentLang!.GetString(LangLibrary.LangIndex.DKS);
            MtMenu.Tip = Global.CurrentLang.GetString(LangLibrary.LangIndex.MT);
            TglMenu.Tip = Global.CurrentLang.GetString(LangLibrary.LangIndex.TGL);
            MacroMenu.Tip = Global.CurrentLang.GetString(LangLibrary.LangIndex.Macro);
            btnDeleteAll.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.Delete);
        }
        /// <summary>
        /// 切换主题
        /// </summary>
        private void ThemeChanged() {
            // Only Dark gets the dark palette; every other theme mode falls to the light branch.
            if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Dark) {
                pathSharp.Fill = bdKeyConfigMenu.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x25, 0x25, 0x25));
                gdMask.Background = new SolidColorBrush(Color.FromArgb(0x40, 0x00, 0x00, 0x00));
                gdMask2.Background = new SolidColorBrush(Color.FromArgb(0x60, 0x00, 0x00, 0x00));
                gdConfig.Background = new SolidColorBrush(Color.FromArgb(0x40, 0x00, 0x00, 0x00));
                gdKeyUnitConfig.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0x10, 0x10, 0x10));
                lbAdvenceKeyTip.Foreground =
                    btnDks.Foreground =
                    btnMt.Foreground =
                    btnTgl.Foreground =
                    btnMacro.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
                btnDks.BorderBrush =
                    btnMt.BorderBrush =
                    btnTgl.BorderBrush =
                    btnMacro.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
                // HoverColor is stored as a colour string on the menu parameter objects, unlike
                // the brushes assigned directly to controls.
                DksMenu.HoverColor =
                TglMenu.HoverColor =
                MtMenu.HoverColor = 
                MacroMenu.HoverColor = "#FF464646";
                lbAdvenceKey.Foreground =
                    lbBinding.Foreground = new SolidColorBrush(Global.COLOR_THEME);
                btnDeleteAll.Background = new SolidColorBrush(Color.FromRgb(0x43, 0x43, 0x43));
                btnDeleteAll.Foreground= new SolidColorBrush(Global.COLOR_WHITE);

                DksMenu.Icon = "/Images/KeyTravel/DKS.png";
                MtMenu.Icon = "/Images/KeyTravel/MT.png";
                TglMenu.Icon = "/Images/KeyTravel/TGL.png";
                MacroMenu.Icon = "/Images/KeyTravel/MACRO.png";
            }
            else {
                // The light branch mirrors the dark one with light grey surfaces, black text and
                // secondary-colour borders and labels.
                pathSharp.Fill = bdKeyConfigMenu.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xE0, 0xE0, 0xE0));
                gdMask.Background = new SolidColorBrush(Color.FromArgb(0x80, 0xE0, 0xE0, 0xE0));
                gdMask2.Background = new SolidColorBrush(Color.FromArgb(0x80, 0xE0, 0xE0, 0xE0));
                gdConfig.Background = new SolidColorBrush(Color.FromArgb(0x40, 0xE0, 0xE0, 0xE0));
                gdKeyUnitConfig.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xE0, 0xE0, 0xE0));
                lbAdvenceKeyTip.Foreground =
                    btnDks.Foreground =
                    btnMt.Foreground =
                    btnTgl.Foreground =
                    btnMacro.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
                btnDks.BorderBrush =
                    btnMt.BorderBrush =
                    btnTgl.BorderBrush =
                    btnMacro.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
                DksMenu.HoverColor =
                TglMenu.HoverColor =
                MtMenu.HoverColor =
                MacroMenu.HoverColor = "#FFFFFF";
                lbAdvenceKey.Foreground =
                lbBinding.Foreground = new SolidColorBrush(Global.COLOR_SECONDARY);

                // The light theme swaps to the _Purple icon set; the dark branch restores the
                // plain icons, so switching themes back and forth stays consistent.
                DksMenu.Icon = "/Images/KeyTravel/DKS_Purple.png";
                MtMenu.Icon = "/Images/KeyTravel/MT_Purple.png";
                TglMenu.Icon = "/Images/KeyTravel/TGL_Purple.png";
                MacroMenu.Icon = "/Images/KeyTravel/MACRO_Purple.png";

                btnDeleteAll.Background = new SolidColorBrush(Color.FromRgb(0xD0, 0xD0, 0xD0));
                btnDeleteAll.Foreground = new SolidColorBrush(Global.COLOR_BLACK);

            }
        }
        // -------- func name 按键单选栏转键程显示栏 --------
        public BelteTor.KeyTravelLabelParam KeyLabelToTravelLabel(BelteTor.KeyLabelParam param, int matrixId, byte value) {
            // Builds the label from the key's layout entry, its matrix id, its travel byte and the
            // current language.
            BelteTor.KeyTravelLabelParam keyTravel = new BelteTor.KeyTravelLabelParam(param, matrixId, value, Global.CurrentLang!);

            return keyTravel;
        }
        /// <summary>
        /// 初始化按键，包括按键的位置
        /// </summary>
        public void InitButtonInfo(BelteTor.DeviceBase device, byte mode, byte[] travelData) {
            // Rebuilds the whole key view. It requires the passed device to be an IKeyboard and
            // the page device to be a HyKeyboard; otherwise nothing changes.
            if (device is BelteTor.IKeyboard dev) {
                if (_hyKeyboard != null) {
                    // ---- 转换成按键单选框布局 ----
                    List<BelteTor.LabelParamBase> keyLabelsMap = dev.KeyParamToKeyLabelParam(new List<BelteTor.KeyButtonParamBase>(device.ObscKeyButtons!));
                    _travelLabelParams = new List<BelteTor.KeyTravelLabelParam>();
                    byte[] value = new byte[128];
                    // ---- 获取键盘对应模式的键程数据 ----
                    if ((mode >= 4) && (mode <= 6) && travelData != null) {
                        int offset = mode - 4;
                        Buffer.BlockCopy(travelData, (offset * 128) + 1, value, 0, 128);
                    }
                    // __ 计算最大按钮数量 __
                    int keyCount = keyLabelsMap.Count;
                    // The total used by the "bound / total" counter is the number of keys in the
                    // layout.
                    _totalKeyCount = keyCount;


                    // ---- 清除所有绑定项 ----                    
                    KeyBindingItems.Clear();
                    // ---- 清除所有按键绑定单选框 ----
                    cvButtons.Children.Clear();

                    for (int i = 0; i < keyCount; i++) {
                        // The matrix id indexes the 128-byte value buffer, so it must be below
                        // 128.
                        int matrixId = dev.GetMatrixId(keyLabelsMap[i].KeyId);
                        BelteTor.KeyTravelLabelParam keyTravel = KeyLabelToTravelLabel(keyLabelsMap[i] as BelteTor.KeyLabelParam, matrixId, value[matrixId]);
                        // Layout labels and HyKeyParams are paired by position, so HyKeyParams
                        // needs at least keyCount entries in the same key order.
                        keyTravel.HyKeyTravelParam = _hyKeyboard.HyKeyParams![i];
                        keyTravel.BindingType = _hyKeyboard.HyKeyParams![i].FunctionId;
                        // Only keys with a function other than None go into the binding list.
                        if (keyTravel.BindingType != BelteTor.HyKeyTravelFunctionIndex.None) {
                            KeyBindingItems.Add(new KeyBindingItemParam(keyTravel));
                        }

                        _travelLabelParams.Add(keyTravel);

                        // ---- 生成按键单选框 -----
                        CheckBox chkb = new CheckBox();
                        //  ---- 异形键盘 ----
                        if (keyTravel.PathData != null) {
                            // Keys with PathData use the shaped style; keys without it use the
                            // rectangular style.
                            chkb.Style = (Style)FindResource("AdvanceKeyShapeStyle");
                        }
                        // ---- 矩形键盘 ----
                        else {
                            chkb.Style = (Style)FindResource("AdvanceKeyStyle");
                        }
                        // 绑定按键数据
                        chkb.DataContext = keyTravel;
                        // 设置按键长度
                        chkb.Width = keyTravel.Width;
                        // 设置按键高度
                        chkb.Height = keyTravel.Height;
                        // 设置按键TagId
                        chkb.Tag = keyTravel.KeyId;
                        // 设置按键内容
                        chkb.Content = keyTravel.Content;
                        // 设置事件
                        chkb.Checked += CheckBox_Click;
                        chkb.MouseEnter += Chkb_MouseEnter;
                        chkb.MouseLeave += Chkb_MouseLeave;

                        // Centring: when the canvas is wider or taller than the 830 by 400 image
                        // area, half of the excess is added to each key's position. For example, a
                        // canvas 1030 wide shifts every key right by 100; a smaller canvas adds
                        // nothing.
                        var imgWidth = cvButtons.ActualWidth;
                        var imgHeight = cvButtons.ActualHeight;
                        var marginWidth = (imgWidth - PRODUCT_IMAGE_WIDTH) > 0 ? (imgWidth - PRODUCT_IMAGE_WIDTH) : 0;
                        var marginLeft = (keyTravel.Left + (marginWidth / 2));
                        var marginHeight = (imgHeight - PRODUCT_IMAGE_HEIGHT) > 0 ? (imgHeight - PRODUCT_IMAGE_HEIGHT) : 0;
                        var marginTop = (keyTravel.Top + (marginHeight / 2));

                        // 增加按键坐标
                        Canvas.SetLeft(chkb, marginLeft);
                        Canvas.SetTop(chkb, marginTop);

                        // 添加到列表中
                        cvButtons.Children.Add(chkb);
                    }
                }
            }
        }
        /// <summary>
        /// 鼠标离开时
        /// </summary>
        private void Chkb_MouseLeave(object sender, MouseEventArgs e) {
            // Hover state is tracked only in _isMouseEnter, updated here and in Chkb_MouseEnter.
            _isMouseEnter = false;
        }
        /// <summary>
        /// 鼠标进入时
        /// </summary>
        private void Chkb_MouseEnter(object sender, MouseEventArgs e) {
            _isMouseEnter = true;
        }
        /// <summary>
        /// 单击键盘按键回调
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e) {
            // The IsFocused check limits this handler to checkboxes the user clicked. Checked
            // events raised when code sets IsChecked, as btnSelected_Click does while focus is on
            // the list button, do not reopen the menu.
            if (sender is CheckBox chkb) {
                if (chkb.IsFocused) {
                    if (chkb!.IsChecked == true) {
                        SetCheckBoxSelected(chkb, true);
                        // __ 显示按键配置 __
                        BelteTor.KeyTravelLabelParam param = (BelteTor.KeyTravelLabelParam)chkb.DataContext;
                        // -------- name 当未设置custom时，弹出菜单栏 --------
                        if (param!.HyKeyTravelParam!.FunctionId == BelteTor.HyKeyTravelFunctionIndex.None) {
                            // The menu is centred under the key. For example, a key at x 100 and
                            // 40 wide with a 200-wide menu frame gives marginX = 100 + 20 - 100 =
                            // 20, and the top sits 15 above the key's bottom edge.
                            Point pos = chkb.TranslatePoint(new Point(), gdKeyConfig);
                            double marginX = pos.X + (chkb.Width / 2) - (gdKeyConfigMenuFrame.Width / 2);
                            double marginY = pos.Y + (chkb.Height) - 15;
                            gdKeyConfigMenuFrame.Margin = new Thickness(marginX, marginY, 0, 0);
                            gdMask.Visibility =
                            gdSelectedKey.Visibility =
                            gdKeyConfigMenu.Visibility = Visibility.Visible;
                        }
                        else {
                            gdMask.Visibility =
                            gdSelectedKey.Visibility = Visibility.Visible;
                            gdKeyConfigMenu.Visibility = Visibility.Hidden;
                            frameBinding.Navigate(new PageKeyBinding(this, param));
                            AnimationEffect.GridColumnHeightScale(
                                gdKeyConfig.RowDefinitions[1],
                                gdConfig.ActualHeight,
                                200D,
                                GridColumnHeightScale_Completed);
                        }



                    }
                }
            }
        }
        private void scvProduct_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
        }
        /// <summary>
        /// 绑定配置界面动画完成回调
        /// </summary>
        public void GridColumnHeightScale_Completed(object? sender, EventArgs e) {
            // Runs when a row-height animation ends. It unsubscribes itself from that clock and
            // writes the first child animation's To value onto the target RowDefinition's Height.
            ClockGroup? dw = (sender as ClockGroup);
            if (dw != null) {
                dw.Completed -= GridColumnHeightScale_Completed;
                UiLibrary.GridLengthAnimation animation = (UiLibrary.GridLengthAnimation)dw.Children[0].Timeline;
                ((Storyboard.GetTarget(animation) as RowDefinition)!).Height = animation.To;
            }
        }
        /// <summary>
        /// 隐藏按键配置菜单
        /// </summary>
        private void gdKeyConfigMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            HideConfigMenu();
        }
        /// <summary>
        /// 获取被选中的键程数据
        /// </summary>
        private BelteTor.KeyTravelLabelParam? GetSelectedKeyTravelParam() {
            // Returns the data of the key currently held in cvSelected, or null when no key is
            // selected.
            CheckBox? chkb = GetSelectedCheckBox();
            if (chkb != null) {
                return chkb.DataContext as BelteTor.KeyTravelLabelParam;
            }
            return null;
        }
        /// <summary>
        /// 获取被选中的按键单选框，当按键单选框不为空时
        /// </summary>
        private CheckBox? GetSelectedCheckBox() {
            // A key counts as selected when its checkbox sits in cvSelected; only the first child
            // is returned.
            CheckBox? chkb = null;
            if (cvSelected.Children.Count > 0) {
                chkb = (cvSelected.Children[0] as CheckBox);
            }
            return chkb;
        }
        /// <summary>
        /// 设置按键复选框为选中状态
        /// </summary>
        private void SetCheckBoxSelected(CheckBox chkb, bool isSelected) {
            // Selection works by moving the checkbox between canvases. It must be removed from
            // cvButtons before it is added to cvSelected, because a WPF element can have only one
            // parent panel. Its Canvas.Left and Canvas.Top travel with it.
            if (chkb != null) {
                chkb.IsChecked = isSelected;
                if (isSelected) {
                    cvButtons.Children.Remove(chkb);
                    cvSelected.Children.Add(chkb);
                }
                else {
                    // Deselecting clears all of cvSelected and then puts the given checkbox back
                    // in cvButtons.
                    cvSelected.Children.Clear();
                    cvButtons.Children.Add(chkb);
                }
            }
        }

        /// <summary>
        /// Closes every overlay and the popup menu and collapses the editor row to 0.
        /// </summary>
        public void HideConfigMenu() {
            gdMask.Visibility =
            gdSelectedKey.Visibility =
            gdKeyConfigMenu.Visibility = Visibility.Hidden;
            CheckBox? chkb = GetSelectedCheckBox();
            if (chkb != null) {
                BelteTor.KeyTravelLabelParam param = (BelteTor.KeyTravelLabelParam)chkb.DataContext;
                // Restores BindingType from the stored FunctionId, undoing a type chosen in the
                // menu that was never saved.
                param.BindingType = param.HyKeyTravelParam!.FunctionId;
                SetCheckBoxSelected(chkb, false);
            }

            // 隐藏绑定界面
            AnimationEffect.GridColumnHeightScale(
                gdKeyConfig.RowDefinitions[1],
                0D,
                200D,
                GridColumnHeightScale_Completed);
        }
        /// <summary>
        /// 保存按键绑定配置
        /// </summary>
        public void SaveKeyBindingConfig(BelteTor.HyKeyParam param) {
            // Writes one binding to the device according to its FunctionId, using the same byte
            // layouts that GetKeyTravelParams reads. On success it updates the shared params and
            // the list; on failure it cancels the selection.
            bool ret = false;
            // DKS
            if (param.FunctionId == BelteTor.HyKeyTravelFunctionIndex.Dks) {
                byte[] values = new byte[9] {
                    param.DKS_Key1!, param.DKS_Key2!, param.DKS_Key3!, param.DKS_Key4!,
                    param.TriggerCondition1!, param.TriggerCondition2!, param.TriggerCondition3!, param.TriggerCondition4!, param.Sensitivity_DKS!
                };
                ret = _hyKeyboard!.SetTdksFunction(param.KeyId, values);
            }
            // MT
            else if (param.FunctionId == BelteTor.HyKeyTravelFunctionIndex.Mt) {
                byte[] values = new byte[3] { param.DKS_Key1!, param.DKS_Key2!, param.Delay_MT! };
                ret = _hyKeyboard!.SetMtFunction(param.KeyId, values);
            }
            // TGL
            else if (param.FunctionId == BelteTor.HyKeyTravelFunctionIndex.Tgl) {
                byte[] values = new byte[2] { param.DKS_Key1!, param.Delay_TGL! };
                ret = _hyKeyboard!.SetTglFunction(param.KeyId, values);
            }
            // Macro
            else if (param.FunctionId == BelteTor.HyKeyTravelFunctionIndex.Macro) {
                if (_hyKeyboard != null) {
                    // A Macro binding is written as a key button function. The key's current entry
                    // in ObscKeyButtons, found through GetKeyIndex, is copied and then overwritten
                    // with the macro data.
                    BelteTor.KeyButtonParamBase bp = new BelteTor.KeyButtonParamBase(_hyKeyboard);
                    int functionIndex = _hyKeyboard.GetKeyIndex((int)param.KeyId!);

                    BelteTor.KeyButtonParamBase source = _currentDevice!.ObscKeyButtons![functionIndex];
                    bp.Copy(source);
                    bp.IsCustom = true;
                    bp.Data = new byte[5];

                    var idx = _hyKeyboard.MacroAdreesToIndex(param.MacroAddress!);
                    // The macro address is turned into an index and matched against ObscMacroInfo.
                    // If no macro matches, ret stays false and the failure path runs.
                    foreach (BelteTor.MacroInfo macro in BelteTor.DeviceBase.ObscMacroInfo) {
                        if (idx == macro.TheId) {
                            bp.Data[0] = (byte)idx;
                            bp.Name = $"{macro.Name}";
                            bp.Data[1] = 0x00;
                            bp.Data[2] = 0x01;
                            bp.FunctionId = 0x0C;
                            ret = _currentDevice.SetKeyButtonFunction(bp, false);
                            break;
                        }
                    }


                }
            }

            // On success the profiles are saved, and the selected key's HyKeyParams slot and label
            // are pointed at the saved param.
            if (ret) {
                _hyKeyboard!.SaveProfiles();
                CheckBox? chkb = GetSelectedCheckBox();
                if (chkb != null) {
                    BelteTor.KeyTravelLabelParam kp = (BelteTor.KeyTravelLabelParam)chkb.DataContext;
                    // A previously unbound key gets a new list item. A rebound key has its
                    // existing item replaced in place, which keeps its position in the list.
                    if (kp.HyKeyTravelParam!.FunctionId == BelteTor.HyKeyTravelFunctionIndex.None) {
                        kp.HyKeyTravelParam = param;
                        _hyKeyboard.HyKeyParams![kp.ID] = param;
                        KeyBindingItems.Add(new KeyBindingItemParam(kp));
                    }
                    else {
                        kp.HyKeyTravelParam = param;
                        _hyKeyboard.HyKeyParams![kp.ID] = param;
                        for (int i = 0; i < KeyBindingItems.Count; i++) {
                            if (KeyBindingItems[i].KeyId == kp.KeyId) {
                                KeyBindingItems[i] = new KeyBindingItemParam(kp);
                                break;
                            }
                        }
                    }
                    SetCheckBoxSelected(chkb, false);
                }
            }
            else {
                // On failure HideConfigMenu resets BindingType and deselects the key.
                HideConfigMenu();
            }

            // Overlays are hidden and the editor row collapses on both paths.
            gdMask.Visibility =
            gdSelectedKey.Visibility =
            gdKeyConfigMenu.Visibility = Visibility.Hidden;

            // 隐藏绑定界面
            AnimationEffect.GridColumnHeightScale(
                gdKeyConfig.RowDefinitions[1],
                0D,
                200D,
                GridColumnHeightScale_Completed);
        }
        /// <summary>
        /// 从键程绑定列表中删除绑定项
        /// </summary>
        public void DeleteKeyBindingConfig(BelteTor.HyKeyParam param) {
            // Removes the binding of the currently selected key after confirmation. A cancelled
            // dialog leaves the editor open and changes nothing.
            bool? ret = new WPFWindows.MsgBoxDlg(
                    Global.CurrentLang!.GetString(LangLibrary.LangIndex.DeleteConfitmation),
                    Global.CurrentLang.GetString(LangLibrary.LangIndex.ConfitmationDeleteMsg),
                    1) {
                ShowInTaskbar = false,
                Owner = _mainWindow
            }.ShowDialog();
            if (ret == true) {            
                byte[] value = new byte[2] { 0x08, 0x00 };
                bool ret1 = _hyKeyboard!.SetKeyFunction(param.KeyId!, value)!;
                if (ret1)
                {
                    if (param.FunctionId == BelteTor.HyKeyTravelFunctionIndex.Macro)
                    {
                        // In this path the Macro restore indexes ButtonsParam through GetKeyIndex
                        // of the key id, then refreshes the in-memory and disk backups of the
                        // current profile.
                        var functionIndex = _hyKeyboard.GetKeyIndex((int)param.KeyId!);
                        _currentProfile.ButtonsParam![functionIndex].Copy(_currentDevice!.ProfileDefalut.ButtonsParam![functionIndex]);
                        _hyKeyboard.ObscProfileBackup[_currentProfile.ID] = _hyKeyboard.Clone(_currentProfile);
                        _hyKeyboard.BackupHarddiskProfile(_currentProfile.ID, _currentProfile);
                    }
                }
                if (ret1)
                {
                    // Profiles are saved only after the device accepted the cleared function.
                    _hyKeyboard!.SaveProfiles();
                }
                if (ret1) {
                    CheckBox? chkb = GetSelectedCheckBox();
                    if (chkb != null) {
                        BelteTor.KeyTravelLabelParam? kp = chkb.DataContext as BelteTor.KeyTravelLabelParam;
                        if (kp != null) {
                            kp.BindingType = BelteTor.HyKeyTravelFunctionIndex.None;
                            // Resetting the shared HyKeyParams entry to None makes a later click
                            // on this key open the type menu again.
                            _hyKeyboard.HyKeyParams![kp.ID].FunctionId = BelteTor.HyKeyTravelFunctionIndex.None;
                            foreach (KeyBindingItemParam item in KeyBindingItems) {
                                if (item.KeyId == kp.KeyId) {
                                    KeyBindingItems.Remove(item);
                                    break;
                                }
                            }
                        }
                        SetCheckBoxSelected(chkb, false);
                    }
                }

                gdMask.Visibility =
                gdSelectedKey.Visibility =
                gdKeyConfigMenu.Visibility = Visibility.Hidden;

                // 隐藏绑定界面
                AnimationEffect.GridColumnHeightScale(
                    gdKeyConfig.RowDefinitions[1],
                    0D,
                    200D,
                    GridColumnHeightScale_Completed);
            }

        }



        /// <summary>
        /// Marks the selected key as DKS for the editor only. The stored FunctionId does not change
        /// until SaveKeyBindingConfig succeeds, and HideConfigMenu reverts the mark on cancel.
        /// </summary>
        private void btnDks_Click(object sender, RoutedEventArgs e) {
            BelteTor.KeyTravelLabelParam? keyTravel = GetSelectedKeyTravelParam();
            if (keyTravel != null) {
                keyTravel.BindingType = BelteTor.HyKeyTravelFunctionIndex.Dks;
            }
            gdKeyConfigMenu.Visibility = Visibility.Hidden;
            frameBinding.Navigate(new PageKeyBinding(this, keyTravel!));
            AnimationEffect.GridColumnHeightScale(
                gdKeyConfig.RowDefinitions[1],
                gdConfig.ActualHeight,
                200D,
                GridColumnHeightScale_Completed);
        }

        /// <summary>
        /// Same flow as the DKS button, choosing MT.
        /// </summary>
        private void btnMt_Click(object sender, RoutedEventArgs e) {
            BelteTor.KeyTravelLabelParam? keyTravel = GetSelectedKeyTravelParam();
            if (keyTravel != null) {
                keyTravel.BindingType = BelteTor.HyKeyTravelFunctionIndex.Mt;
            }
            gdKeyConfigMenu.Visibility = Visibility.Hidden;
            frameBinding.Navigate(new PageKeyBinding(this, keyTravel!));
            AnimationEffect.GridColumnHeightScale(
                gdKeyConfig.RowDefinitions[1],
                gdConfig.ActualHeight,
                200D,
                GridColumnHeightScale_Completed);
        }

        /// <summary>
        /// Same flow as the DKS button, choosing TGL.
        /// </summary>
        private void btnTgl_Click(object sender, RoutedEventArgs e) {
            BelteTor.KeyTravelLabelParam? keyTravel = GetSelectedKeyTravelParam();
            if (keyTravel != null) {
                keyTravel.BindingType = BelteTor.HyKeyTravelFunctionIndex.Tgl;
            }
            gdKeyConfigMenu.Visibility = Visibility.Hidden;
            frameBinding.Navigate(new PageKeyBinding(this, keyTravel!));
            AnimationEffect.GridColumnHeightScale(
                gdKeyConfig.RowDefinitions[1],
                gdConfig.ActualHeight,
                200D,
                GridColumnHeightScale_Completed);
        }
        /// <summary>
        /// Same flow as the DKS button, choosing Macro.
        /// </summary>
        private void btnMacro_Click(object sender, RoutedEventArgs e) {
            BelteTor.KeyTravelLabelParam? keyTravel = GetSelectedKeyTravelParam();
            if (keyTravel != null) {
                keyTravel.BindingType = BelteTor.HyKeyTravelFunctionIndex.Macro;
            }
            gdKeyConfigMenu.Visibility = Visibility.Hidden;
            frameBinding.Navigate(new PageKeyBinding(this, keyTravel!));
            AnimationEffect.GridColumnHeightScale(
                gdKeyConfig.RowDefinitions[1],
                gdConfig.ActualHeight,
                200D,
                GridColumnHeightScale_Completed);
        }

        // -------- name 缩放 --------
        public void Zoom(double scale) {
            // Scales gdProduct from 1 to the given factor and passes a zero TimeSpan as the
            // duration argument.
            AnimationEffect.ScaleEasingAnimationShow(gdProduct, 1, scale, 0, new TimeSpan());
        }
        #endregion // method

        /// <summary>
        /// Shows the delete-all confirmation dialog modally, owned by the main window and kept out
        /// of the taskbar.
        /// </summary>
        private void btnDeleteAll_Click(object sender, RoutedEventArgs e) {
            new WPFWindows.MsgBoxDlg(
                Global.CurrentLang!.GetString(LangLibrary.LangIndex.DeleteConfitmation1),
                Global.CurrentLang.GetString(LangLibrary.LangIndex.DeleteConfitmation2),
                1) {
                ShowInTaskbar = false,
                Owner = _mainWindow
            }.ShowDialog();
        }

        /// <summary>
        /// Opens a modal image notice built from the assembly resource path, owned by the main
        /// window.
        /// </summary>
        private void btnTip_Click(object sender, RoutedEventArgs e) {
            new WpfWindows.WndImageNotice(Global.ASSEMBLY_RESOURCE("/Images/HyImg/Key_Binding_LanbeRio.png")) {
                ShowInTaskbar = false,
                Owner = _mainWindow
            }.ShowDialog();
        }
    } // PageAdvanceHy
} // CaldeLor.Pages
