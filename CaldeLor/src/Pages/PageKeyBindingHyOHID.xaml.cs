/*
 * Code-behind for a WPF page that draws a keyboard's keys as check boxes laid over a product image
 * and lets the user attach DKS, MT, TGL, macro or ST functions to single keys. GetKeyTravelParams
 * reads each bound key's function data from the device into HyKeyParams. InitButtonInfo then
 * rebuilds both the key canvas and the bound-key list from that data. Clicking a key moves its
 * check box from cvButtons to cvSelected and opens either a function menu or PageKeyBindingOHID in
 * frameBinding. SaveKeyBindingConfig and DeleteKeyBindingConfig write to the device, save profiles
 * and update canvas and list together. An embedded PagePresetDKS marks four preset keys, and its
 * change event writes or clears those presets through the same device calls.
 */
using CaldeLor.Dialogs;
using CaldeLor.WpfWindows;
using BelteTor;
using LangLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ToolLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageKeyBindingHyOHID.xaml 的交互逻辑
    /// </summary>
    public partial class PageKeyBindingHyOHID : NavigationPage
    {
        /// <summary>
        /// Hosted in framePresetDKS. CheckPresetDKS, CheckDeleteInfo and CheckDKSAddInfo set its
        /// marks by preset index 0 to 3, and DksPrsetChanged receives its changes.
        /// </summary>
        private PagePresetDKS _PresetDksPage;

        public override PageIndex PageId => PageIndex.KeyBinding;

        /// <summary>
        /// Backing field for BindingNumber, which holds the "bound / total" text built in
        /// KeyBindingItems_CollectionChanged.
        /// </summary>
        public string _bindingNumber;

        /// <summary>
        /// Each menu param carries the icon, hover colour and tooltip for one function button.
        /// ThemeChanged sets the icon and hover colour, and LanguageChanged sets Tip.
        /// </summary>
        private KeyBindingMenuParam DksMenu = new KeyBindingMenuParam();
        private KeyBindingMenuParam MtMenu = new KeyBindingMenuParam();
        private KeyBindingMenuParam TglMenu = new KeyBindingMenuParam();
        private KeyBindingMenuParam MacroMenu = new KeyBindingMenuParam();
        private KeyBindingMenuParam STMenu = new KeyBindingMenuParam();

        /// <summary>
        /// Holds one entry per key whose function is not None. InitButtonInfo rebuilds it, and the
        /// save and delete methods keep it in step with the canvas. InitPage binds it to
        /// BindingItem.
        /// </summary>
        private ObservableCollection<KeyBindingItemParam> _keyBindingItems = new ObservableCollection<KeyBindingItemParam>();

        /// <summary>
        /// Number of key labels found by the last InitButtonInfo; it is the denominator shown in
        /// BindingNumber.
        /// </summary>
        private int _totalKeyCount;
        private bool _isMouseEnter;
        /// <summary>
        /// Design size of the product image. InitButtonInfo centres the key check boxes using
        /// whatever canvas space is left beyond this size.
        /// </summary>
        private readonly double PRODUCT_IMAGE_WIDTH = 830;
        private readonly double PRODUCT_IMAGE_HEIGHT = 400;

        /// <summary>
        /// Rebuilt by every InitButtonInfo, with one entry per key in layout order.
        /// </summary>
        private List<KeyTravelLabelParam> _travelLabelParams;
        public delegate void ButtonSelected(object obj);
        /// <summary>
        /// Raised by ButtonSelected_Event, and only when a handler is attached.
        /// </summary>
        public ButtonSelected CharactorButtonSelected;

        public PageKeyBindingHyOHID(MainWindow mainWindow, DeviceBase device)
        {
            // InitPage touches named elements, so it must run after InitializeComponent has
            // created them.
            InitializeComponent();
            InitPage(mainWindow, device);

            // Subscriptions to global and static events are made in Loaded and removed in
            // Unloaded, so the page only reacts to them while it is shown.
            this.Loaded += PageAdvanceHy_Loaded;
            this.Unloaded += PageAdvanceHy_Unloaded;
        }


        /// <summary>
        /// Null when _mainWnd is not a MainWindow. It is used as the owner of the dialogs opened by
        /// this page.
        /// </summary>
        private MainWindow _mainWindow => _mainWnd as MainWindow;
        public ObservableCollection<KeyBindingItemParam> KeyBindingItems
        {
            get => _keyBindingItems;
            set => SetValue(ref _keyBindingItems, value);
        }

        public string BindingNumber
        {
            get => _bindingNumber;
            set => SetValue(ref _bindingNumber, value);
        }

        public class AdvanceKeyLabelParam : KeyTravelLabelParam
        {
            public AdvanceKeyLabelParam()
            {
            }
        }

        /// <summary>
        /// Null whenever fm is not a HyOHIDKeyboard. Most methods below dereference it without a
        /// check, so the page expects this device type.
        /// </summary>
        private HyOHIDKeyboard _hyKeyboard
        {
            get
            {
                return fm as HyOHIDKeyboard;
            }
        }

        /// <summary>
        /// Lets code outside this page show or hide the upper mask layer gdMask2.
        /// </summary>
        public void SetMaskTop(Visibility isVisible)
        {
            gdMask2.Visibility = isVisible;
        }

        public void ButtonSelected_Event(object obj)
        {
            if (CharactorButtonSelected != null)
            {
                CharactorButtonSelected(obj);
            }
        }

        /// <summary>
        /// Reads device data, rebuilds the page and attaches event handlers each time the page is
        /// shown.
        /// </summary>
        private void PageAdvanceHy_Loaded(object sender, RoutedEventArgs e)
        {
            KeyBindingItems.CollectionChanged += KeyBindingItems_CollectionChanged;

            // Must run before LanguageChanged, because LanguageChanged calls InitButtonInfo, which
            // copies the HyKeyParams entries filled here into the key check boxes.
            GetKeyTravelParams();
            LanguageChanged();
            ThemeChanged();

            this.SizeChanged += PageAdvanceHy_SizeChanged;
            Global.LanguageChanged += LanguageChanged;
            Global.ThemeChanged += ThemeChanged;
            // These are static events raised by the buttons of the bound-key list, whose Tag holds
            // a key id. Static events keep the handler reachable until it is removed, which is why
            // Unloaded detaches it.
            ButtonStyleEventSetter.ButtonClick += btnSelected_Click;
            ButtonStyleEventSetter.BtnDeleteClick += btnDelete_Click;
            PagePresetDKS.DKSPrstChanged += DksPrsetChanged;

            if (fm != null)
            {
                fm.ProfileSelectedChanged += ProfileSelectedChanged;
            }

            // Macro parameters are read on a separate thread so the UI is not blocked.
            // IsBackground lets the process exit while the read is still running.
            Thread readDataThread = new Thread(UpdateHyKeyMacroParam);
            readDataThread.IsBackground = true;
            readDataThread.Start();
        }

        /// <summary>
        /// Mirrors PageAdvanceHy_Loaded: each handler attached there is detached here.
        /// </summary>
        private void PageAdvanceHy_Unloaded(object sender, RoutedEventArgs e)
        {
            this.SizeChanged -= PageAdvanceHy_SizeChanged;
            Global.LanguageChanged -= LanguageChanged;
            Global.ThemeChanged -= ThemeChanged;
            ButtonStyleEventSetter.ButtonClick -= btnSelected_Click;
            ButtonStyleEventSetter.BtnDeleteClick -= btnDelete_Click;
            KeyBindingItems.CollectionChanged -= KeyBindingItems_CollectionChanged;
            PagePresetDKS.DKSPrstChanged -= DksPrsetChanged;

            if (fm != null)
            {
                fm.ProfileSelectedChanged -= ProfileSelectedChanged;
            }
        }

        /// <summary>
        /// Runs on the background thread started in Loaded. The two type checks are independent, so
        /// a device that is both types gets both calls.
        /// </summary>
        public void UpdateHyKeyMacroParam()
        {
            if ((fm != null) && (fm is HyDevice))
            {
                ((HyDevice)fm).UpdateHyKeyMacroParam();
            }
            if (fm != null && fm is HyOHIDDevice)
            {
                ((HyOHIDDevice)fm).UpdateHyKeyMacroParam();
            }
        }

        /// <summary>
        /// Re-reads function data for the newly selected profile, then rebuilds the key canvas and
        /// the preset marks.
        /// </summary>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            if (fm is HyOHIDKeyboard)
            {
                GetKeyTravelParams();
                // The event may be raised off the UI thread. The device reads above run on the
                // calling thread, but the canvas rebuild touches UI elements, so it is marshalled
                // with a synchronous Invoke when needed.
                if (Application.Current.Dispatcher.CheckAccess())
                {
                    InitButtonInfo(fm, 0, new byte[512]);
                    CheckPresetDKS();
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        InitButtonInfo(fm, 0, new byte[512]);
                        CheckPresetDKS();
                    });
                }
            }
        }

        /// <summary>
        /// The menu margin is computed once, from the key's position when it is clicked. Closing
        /// the menu on resize keeps it from staying at a spot that no longer matches the key.
        /// </summary>
        private void PageAdvanceHy_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.IsLoaded)
            {
                HideConfigMenu();
            }
        }

        private void KeyBindingItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The sender is an ObservableCollection, which derives from Collection<T>, so the cast
            // succeeds. For example, 3 bound keys out of 87 gives "3 / 87".
            var collection = sender as Collection<KeyBindingItemParam>;
            if (collection != null)
            {
                BindingNumber = string.Format("{0} / {1}", collection.Count, _totalKeyCount);
            }
            btnDeleteAll.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opens the detail page for a key picked from the bound-key list instead of from the
        /// canvas.
        /// </summary>
        private void btnSelected_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // Tag carries the key id that was set when the list item was built.
                int keyId = Convert.ToInt32(btn.Tag);
                KeyTravelLabelParam param = null;
                // Searches only cvButtons. SetCheckBoxSelected removes the match from cvButtons,
                // and the immediate break stops the enumerator from advancing over the changed
                // collection.
                foreach (var item in cvButtons.Children)
                {
                    CheckBox chkb = item as CheckBox;
                    if (chkb != null)
                    {
                        var keyTravelParam = chkb.DataContext as KeyTravelLabelParam;
                        // A check from code while the list button has focus is ignored by
                        // CheckBox_Click's IsFocused test, so this does not also open the function
                        // menu.
                        if (keyTravelParam != null && keyTravelParam.KeyId == keyId)
                        {
                            param = keyTravelParam;
                            SetCheckBoxSelected(chkb, true);
                            break;
                        }
                    }
                }

                gdMask.Visibility = gdSelectedKey.Visibility = Visibility.Visible;
                // param stays null when no check box has this key id, and the detail page is still
                // opened.
                frameBinding.Navigate(new PageKeyBindingOHID(this, param, fm));
                // Animates row 1 of gdKeyConfig up to gdConfig's current height to show the detail
                // frame. GridColumnHeightScale_Completed then fixes the final height.
                AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
            }
        }

        /// <summary>
        /// Deletes a binding chosen from the bound-key list, after the user confirms it.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                bool? result = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.Confirm), LangLibrary.Language.GetText(LangKey.InfoKeyBindingDelete), (int)MsgButton.YesNo) { ShowInTaskbar = false, Owner = _mainWindow }.ShowDialog();
                // Only a Yes answer, true, goes on. Both false and null cancel.
                if (result == true)
                {
                    int keyId = Convert.ToInt32(btn.Tag);
                    // The code makes two nested searches: first the list entry with this key id,
                    // then the canvas check box with the same key id to reach its travel
                    // parameters.
                    foreach (var item in KeyBindingItems)
                    {
                        if (item.KeyId == keyId)
                        {
                            // Starts as true, so the list entry is removed even when no canvas
                            // check box matches.
                            bool cleared = true;
                            foreach (var child in cvButtons.Children)
                            {
                                CheckBox chkb = child as CheckBox;
                                if (chkb != null)
                                {
                                    var keyTravelParam = chkb.DataContext as KeyTravelLabelParam;
                                    if (keyTravelParam != null && keyTravelParam.KeyId == keyId)
                                    {
                                        // Every delete path in this page sends this same
                                        // three-byte payload.
                                        byte[] data = new byte[3] { 0x04, 0x00, 0x00 };
                                        cleared = _hyKeyboard.SetKeyFunction(keyTravelParam.HyKeyTravelParam.KeyId, data);
                                        if (cleared)
                                        {
                                            // For macro keys, the current profile's button entry
                                            // is restored from the default profile, and both the
                                            // profile backup clone and the disk backup are
                                            // refreshed from it.
                                            if (keyTravelParam.BindingType == HyKeyTravelFunctionIndex.Macro)
                                            {
                                                _currentProfile.ButtonsParam[keyTravelParam.ID].Copy(fm.ProfileDefalut.ButtonsParam[keyTravelParam.ID]);
                                                _hyKeyboard.ObscProfileBackup[_currentProfile.ID] = _hyKeyboard.Clone(_currentProfile);
                                                _hyKeyboard.BackupHarddiskProfile(_currentProfile.ID, _currentProfile);
                                            }

                                            // Resets the in-memory copy to match the device: the
                                            // label's BindingType, and the FunctionId and WorkMode
                                            // of the HyKeyParams entry.
                                            keyTravelParam.BindingType = HyKeyTravelFunctionIndex.None;
                                            _hyKeyboard.HyKeyParams[keyTravelParam.ID].FunctionId = HyKeyTravelFunctionIndex.None;
                                            _hyKeyboard.HyKeyParams[keyTravelParam.ID].WorkMode = 0;

                                            _hyKeyboard.SaveProfiles();
                                        }

                                        // This runs only when the device write succeeded. The
                                        // preset mark is cleared whenever the key is one of the
                                        // four preset keys.
                                        if (cleared)
                                        {
                                            CheckDeleteInfo(keyTravelParam.HyKeyTravelParam.KeyId, false);
                                        }

                                        break;
                                    }
                                }
                            }

                            // Removing inside the foreach over KeyBindingItems is safe only
                            // because the break that follows stops the enumeration at once.
                            if (cleared)
                            {
                                KeyBindingItems.Remove(item);
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the BrushEelement of the first adorner on this page. It returns null when there
        /// is no adorner layer or no adorner. The cast expects every adorner here to be a
        /// DragAdorner.
        /// </summary>
        public ContentControl GetCurrentDragElement()
        {
            ContentControl content = null;
            AdornerLayer adornerlayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerlayer != null)
            {
                Adorner[] adorners = adornerlayer.GetAdorners(this);
                if (adorners != null)
                {
                    foreach (var item in adorners)
                    {
                        content = ((DragAdorner)item).BrushEelement as ContentControl;
                        break;
                    }
                }
            }

            return content;
        }

        /// <summary>
        /// Same lookup as GetCurrentDragElement, but it returns the first adorner itself.
        /// </summary>
        public DragAdorner GetCurrentDragAdorner()
        {
            DragAdorner dragAdorner = null;
            AdornerLayer adornerlayer = AdornerLayer.GetAdornerLayer(this);
            if (adornerlayer != null)
            {
                Adorner[] adorners = adornerlayer.GetAdorners(this);
                if (adorners != null)
                {
                    foreach (var item in adorners)
                    {
                        dragAdorner = (DragAdorner)item;
                        break;
                    }
                }
            }

            return dragAdorner;
        }

        /// <summary>
        /// One-time setup from the constructor. It stores the window and device, binds the menus
        /// and list, reads function data and sets the preset marks. The key canvas itself is built
        /// later, through LanguageChanged in Loaded.
        /// </summary>
        private void InitPage(MainWindow mainWindow, DeviceBase device)
        {
            _mainWnd = mainWindow;
            fm = device;

            imgProduct.Width = PRODUCT_IMAGE_WIDTH;
            imgProduct.Height = PRODUCT_IMAGE_HEIGHT;

            // The direct cast throws unless the device is a HyOHIDDevice, so the constructor
            // accepts no other device type.
            imgProduct.Source = ((HyOHIDDevice)device).ImgTravel;

            BindingItem.ItemsSource = KeyBindingItems;

            DksMenu.Icon = "/Images/KeyTravel/DKS.png";
            MtMenu.Icon = "/Images/KeyTravel/MT.png";
            TglMenu.Icon = "/Images/KeyTravel/TGL.png";
            MacroMenu.Icon = "/Images/KeyTravel/MACRO.png";
            STMenu.Icon = "/Images/KeyTravel/SOCD.png";


            // The ST button gets its DataContext only in the multi-profile branch below.
            btnDks.DataContext = DksMenu;
            btnMt.DataContext = MtMenu;
            btnTgl.DataContext = TglMenu;
            btnMacro.DataContext = MacroMenu;

            HyOHIDKeyboard _device = device as HyOHIDKeyboard;
            // Dereferenced here without the null check used further down, so a device that is not
            // a HyOHIDKeyboard fails at this point.
            if (_device.IsSupportMultiProfiles)
            {
                // The taller menu frame makes room for the ST button. Without multi-profile
                // support the frame is 320 high.
                gdKeyConfigMenuFrame.Height = 390;
                btnST.DataContext = STMenu;
            }
            else
            {
                gdKeyConfigMenuFrame.Height = 320;
            }

            lbBindingValue.DataContext = this;
            frameBindingTest.Navigate(new PageKeyTest());
            KeyBindingItems.CollectionChanged += KeyBindingItems_CollectionChanged;

            GetKeyTravelParams();

            // Must exist before CheckPresetDKS, which writes marks into this page.
            _PresetDksPage = new PagePresetDKS();

            if (_device != null && _device.IsBigKeyBoard)
            {
                // On big keyboards the preset frame is pulled up by 150.
                framePresetDKS.Margin = new Thickness(0, -150, 0, 0);
            }
            framePresetDKS.Navigate(_PresetDksPage);

            CheckPresetDKS();
        }
        /// <summary>
        /// For each key bound to DKS, MT, TGL or ST, reads the current function data back from the
        /// device into its HyKeyParams entry. If a read fails, the entry keeps its earlier values.
        /// Macro keys are not read here.
        /// </summary>
        private void GetKeyTravelParams()
        {
            if (_hyKeyboard != null)
            {
                byte[] dksData;
                byte[] mtData;
                byte[] tglData;
                foreach (var item in _hyKeyboard.HyKeyParams)
                {
                    if (item.FunctionId == HyKeyTravelFunctionIndex.DKS)
                    {
                        // DKS buffer layout: key codes sit at even offsets 0, 2, 4 and 6, trigger
                        // conditions at 8 to 11, and the raw sensitivity at 12. Odd offsets 1, 3,
                        // 5 and 7 are not read back.
                        if (_hyKeyboard.GetTdksFunction(item.KeyId, out dksData))
                        {
                            item.DKS_Key1 = dksData[0];
                            item.DKS_Key2 = dksData[2];
                            item.DKS_Key3 = dksData[4];
                            item.DKS_Key4 = dksData[6];
                            item.TriggerCondition1 = dksData[8];
                            item.TriggerCondition2 = dksData[9];
                            item.TriggerCondition3 = dksData[10];
                            item.TriggerCondition4 = dksData[11];
                            // The raw value is scaled by 0.2 and the byte cast truncates it. Raw
                            // 15 gives 3, and raw 7 gives 1.4, stored as 1. SaveKeyBindingConfig
                            // divides by 0.2 to go back.
                            item.Sensitivity_DKS = (byte)(dksData[12] * 0.2);
                        }
                    }
                    else if (item.FunctionId == HyKeyTravelFunctionIndex.MT)
                    {
                        if (_hyKeyboard.GetMtFunction(item.KeyId, out mtData))
                        {
                            item.DKS_Key1 = mtData[0];
                            item.DKS_Key2 = mtData[2];
                            // The delay is little-endian in bytes 4 and 5. For example, 0xF4 and
                            // 0x01 give 0x01F4, which is 500.
                            item.Delay_MT = (short)(mtData[4] | (mtData[5] << 8));
                        }
                    }
                    else if (item.FunctionId == HyKeyTravelFunctionIndex.TGL)
                    {
                        if (_hyKeyboard.GetTglFunction(item.KeyId, out tglData))
                        {
                            item.DKS_Key1 = tglData[0];
                            // Same little-endian decoding as MT, taken from bytes 2 and 3.
                            item.Delay_TGL = (short)(tglData[2] | (tglData[3] << 8));
                        }
                    }
                    else if (item.FunctionId == HyKeyTravelFunctionIndex.Macro)
                    {
                    }
                    else if (item.FunctionId == HyKeyTravelFunctionIndex.ST)
                    {
                        byte stModle = 0;
                        // ST data is a single mode byte, and it is copied only when the read
                        // succeeds.
                        if (_hyKeyboard.GetSTFunction(item.KeyId, out stModle))
                        {
                            item.STMode = stModle;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the key canvas and the preset marks, then sets the localised menu tooltips. It
        /// runs on Loaded and on every Global.LanguageChanged.
        /// </summary>
        private void LanguageChanged()
        {
            InitButtonInfo(fm, 0, new byte[512]);
            CheckPresetDKS();
            DksMenu.Tip = LangLibrary.Language.GetText(LangKey.Dksmode);
            MtMenu.Tip = LangLibrary.Language.GetText(LangKey.MTmode);
            TglMenu.Tip = LangLibrary.Language.GetText(LangKey.TGLmode);
            MacroMenu.Tip = LangLibrary.Language.GetText(LangKey.Macro);
            STMenu.Tip = LangLibrary.Language.GetText(LangKey.Socdsetup);
        }

        /// <summary>
        /// The Raven theme gets the dark palette and the plain icons. Every other theme gets the
        /// light palette and the _Purple icons. New brushes are created on each call.
        /// </summary>
        private void ThemeChanged()
        {
            if (Global.theme.Mode == ThemeColorIndex.Raven)
            {
                pathSharp.Fill = bdKeyConfigMenu.Background = new SolidColorBrush(Color.FromArgb(255, 37, 37, 37));
                gdMask.Background = new SolidColorBrush(Color.FromArgb(64, 0, 0, 0));
                gdMask2.Background = new SolidColorBrush(Color.FromArgb(96, 0, 0, 0));
                gdConfig.Background = new SolidColorBrush(Color.FromArgb(64, 0, 0, 0));
                gdKeyUnitConfig.Background = new SolidColorBrush(Color.FromArgb(255, 16, 16, 16));

                DksMenu.HoverColor = MtMenu.HoverColor = TglMenu.HoverColor = MacroMenu.HoverColor = STMenu.HoverColor = "#FF464646";

                DksMenu.Icon = "/Images/KeyTravel/DKS.png";
                MtMenu.Icon = "/Images/KeyTravel/MT.png";
                TglMenu.Icon = "/Images/KeyTravel/TGL.png";
                MacroMenu.Icon = "/Images/KeyTravel/MACRO.png";
                STMenu.Icon = "/Images/KeyTravel/SOCD.png";

            }
            else
            {
                pathSharp.Fill = bdKeyConfigMenu.Background = new SolidColorBrush(Color.FromArgb(255, 224, 224, 224));
                gdMask.Background = new SolidColorBrush(Color.FromArgb(128, 224, 224, 224));
                gdMask2.Background = new SolidColorBrush(Color.FromArgb(128, 224, 224, 224));
                gdConfig.Background = new SolidColorBrush(Color.FromArgb(64, 224, 224, 224));
                gdKeyUnitConfig.Background = new SolidColorBrush(Color.FromArgb(255, 224, 224, 224));

                DksMenu.HoverColor = MtMenu.HoverColor = TglMenu.HoverColor = MacroMenu.HoverColor = STMenu.HoverColor = "#FFFFFF";

                DksMenu.Icon = "/Images/KeyTravel/DKS_Purple.png";
                MtMenu.Icon = "/Images/KeyTravel/MT_Purple.png";
                TglMenu.Icon = "/Images/KeyTravel/TGL_Purple.png";
                MacroMenu.Icon = "/Images/KeyTravel/MACRO_Purple.png";
                STMenu.Icon = "/Images/KeyTravel/SOCD_Purple.png";
            }
        }

        /// <summary>
        /// Wraps a layout label with its matrix id and trigger distance to make the travel label
        /// the canvas binds to.
        /// </summary>
        public KeyTravelLabelParam KeyLabelToTravelLabel(KeyLabelParam param, int matrixId, byte value)
        {
            return new KeyTravelLabelParam(param, matrixId, value);
        }

        /// <summary>
        /// Rebuilds _travelLabelParams, KeyBindingItems and every check box on cvButtons from the
        /// device's key layout and HyKeyParams.
        /// </summary>
        public void InitButtonInfo(DeviceBase device, byte mode, byte[] travelData)
        {
            IKeyboard _device = device as IKeyboard;
            if (_device != null && _hyKeyboard != null)
            {
                List<LabelParamBase> labelParams = _device.KeyParamToKeyLabelParam(new List<KeyButtonParamBase>(device.ObscKeyButtons));
                _travelLabelParams = new List<KeyTravelLabelParam>();
                byte[] _triggerDistance = new byte[128];

                // Only modes 4 to 6 pick a 128-byte slice of travelData. Mode 5 gives index 1,
                // which copies bytes 128 to 255. Any other mode, such as the 0 passed within this
                // page, leaves the buffer zero-filled.
                if ((mode >= 4) && (mode <= 6) && (travelData != null))
                {
                    int _index = mode - 4;
                    Buffer.BlockCopy(travelData, 128 * _index, _triggerDistance, 0, 128);
                }

                int keyCount = labelParams.Count;
                _totalKeyCount = keyCount;
                // Clear raises CollectionChanged, so BindingNumber briefly shows "0 / total"
                // before the entries are added back.
                KeyBindingItems.Clear();
                cvButtons.Children.Clear();
                // HyKeyParams is indexed by the same j as labelParams, so it needs at least
                // keyCount entries. ReadLayoutInfo refills it by ref when it has fewer.
                if (_hyKeyboard.HyKeyParams.Count < keyCount)
                {
                    _hyKeyboard.ReadLayoutInfo(ref _hyKeyboard.HyKeyParams);
                }

                for (int j = 0; j < keyCount; j++)
                {
                    // matrixId indexes the 128-byte trigger buffer, so it has to be below 128.
                    int matrixId = _device.GetMatrixId(labelParams[j].KeyId);
                    var param = KeyLabelToTravelLabel(labelParams[j] as KeyLabelParam, matrixId, _triggerDistance[matrixId]);
                    // The label and its HyKeyParams entry are paired by position j, so both lists
                    // must list the keys in the same order.
                    param.HyKeyTravelParam = _hyKeyboard.HyKeyParams[j];
                    param.BindingType = _hyKeyboard.HyKeyParams[j].FunctionId;

                    if (param.BindingType != HyKeyTravelFunctionIndex.None)
                    {
                        KeyBindingItems.Add(new KeyBindingItemParam(param));
                    }

                    _travelLabelParams.Add(param);
                    CheckBox chkb = new CheckBox();
                    // Keys that have a PathData outline use the shaped style, and all others use
                    // the plain one.
                    if (param.PathData != null)
                    {
                        chkb.Style = (Style)this.FindResource("AdvanceKeyShapeStyle");
                    }
                    else
                    {
                        chkb.Style = (Style)this.FindResource("AdvanceKeyStyle");
                    }
                    chkb.DataContext = param;
                    chkb.Width = param.Width;
                    chkb.Height = param.Height;
                    chkb.Tag = param.KeyId;
                    chkb.Content = param.Content;

                    // The handler is wired to Checked, which also fires when SetCheckBoxSelected
                    // sets IsChecked from code. CheckBox_Click filters those calls out with its
                    // IsFocused test.
                    chkb.Checked += CheckBox_Click;
                    chkb.MouseEnter += Chkb_MouseEnter;
                    chkb.MouseLeave += Chkb_MouseLeave;

                    // Keys are centred within the canvas. A canvas 1030 wide with an image 830
                    // wide leaves 200 spare, so each key moves 100 to the right. A canvas narrower
                    // than the image, or one not yet laid out with ActualWidth 0, gives no shift.
                    double width = cvButtons.ActualWidth;
                    double height = cvButtons.ActualHeight;
                    double centerX = width - PRODUCT_IMAGE_WIDTH > 0 ? width - PRODUCT_IMAGE_WIDTH : 0;
                    double left = param.Left + centerX / 2;
                    double centerY = height - PRODUCT_IMAGE_HEIGHT > 0 ? height - PRODUCT_IMAGE_HEIGHT : 0;
                    double top = param.Top + centerY / 2;
                    Canvas.SetLeft(chkb, left);
                    Canvas.SetTop(chkb, top);
                    cvButtons.Children.Add(chkb);
                }
            }
        }

        private void Chkb_MouseLeave(object sender, MouseEventArgs e)
        {
            _isMouseEnter = false;
        }

        private void Chkb_MouseEnter(object sender, MouseEventArgs e)
        {
            _isMouseEnter = true;
        }

        /// <summary>
        /// Reacts to a key being checked on the canvas. An unbound key opens the function menu
        /// under it, and a bound key opens its detail page directly.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox doSender = sender as CheckBox;
            // Only a check made by clicking the key itself passes the IsFocused test. Checks made
            // from code while focus is elsewhere are ignored.
            if (doSender != null && doSender.IsFocused && doSender.IsChecked == true)
            {
                SetCheckBoxSelected(doSender, true);
                KeyTravelLabelParam param = doSender.DataContext as KeyTravelLabelParam;
                if (param.HyKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None)
                {
                    Point point = doSender.TranslatePoint(new Point(), gdKeyConfig);
                    // The menu is centred under the key and overlaps its bottom edge by 15. For
                    // example, a key at X 300 and 40 wide, with a menu 200 wide, gives left = 300
                    // + 20 - 100 = 220.
                    double left = point.X + doSender.Width / 2 - (gdKeyConfigMenuFrame.Width / 2);
                    double top = point.Y + doSender.Height - 15;
                    gdKeyConfigMenuFrame.Margin = new Thickness(left, top, 0, 0);
                    gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Visible;
                }
                else
                {
                    gdMask.Visibility = gdSelectedKey.Visibility = Visibility.Visible;
                    gdKeyConfigMenu.Visibility = Visibility.Hidden;
                    // Unlike btnDks_Click, this passes fm to the detail page.
                    frameBinding.Navigate(new PageKeyBindingOHID(this, param, fm));
                    AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
                }

            }
        }

        private void scvProduct_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Detaches itself from the clock group so that repeated animations do not pile up
        /// handlers. It then sets the row height to the animation's To value so the row keeps its
        /// final height. It expects the first child timeline to be a GridLengthAnimation that
        /// targets a RowDefinition.
        /// </summary>
        public void GridColumnHeightScale_Completed(object sender, EventArgs e)
        {
            ClockGroup clockGroup = sender as ClockGroup;
            if (clockGroup != null)
            {
                clockGroup.Completed -= GridColumnHeightScale_Completed;
                GridLengthAnimation gla = (GridLengthAnimation)(clockGroup.Children[0].Timeline);
                (Storyboard.GetTarget(gla) as RowDefinition).Height = gla.To;
            }
        }

        private void gdKeyConfigMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            HideConfigMenu();
        }

        private KeyTravelLabelParam GetSelectedKeyTravelParam()
        {
            var chkb = GetSelectedCheckBox();
            if (chkb != null)
            {
                return chkb.DataContext as KeyTravelLabelParam;
            }

            return null;
        }

        /// <summary>
        /// SetCheckBoxSelected keeps at most one check box on cvSelected, so the first child is the
        /// selected key. This returns null when nothing is selected.
        /// </summary>
        private CheckBox GetSelectedCheckBox()
        {
            CheckBox doSender = null;
            if (cvSelected.Children.Count > 0)
            {
                doSender = cvSelected.Children[0] as CheckBox;
            }

            return doSender;
        }

        /// <summary>
        /// Selecting moves the check box from cvButtons onto cvSelected. Deselecting clears every
        /// child of cvSelected and returns this one to cvButtons.
        /// </summary>
        private void SetCheckBoxSelected(CheckBox chkb, bool isSelected)
        {
            if (chkb != null)
            {
                chkb.IsChecked = isSelected;
                if (isSelected)
                {
                    cvButtons.Children.Remove(chkb);
                    cvSelected.Children.Add(chkb);
                }
                else
                {
                    cvSelected.Children.Clear();
                    cvButtons.Children.Add(chkb);
                }
            }
        }

        /// <summary>
        /// Closes the menu and the detail row. The selected key's BindingType is reset to the
        /// FunctionId the device last confirmed, which undoes the tentative type set by the menu
        /// buttons.
        /// </summary>
        public void HideConfigMenu()
        {
            gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Hidden;
            CheckBox chkb = GetSelectedCheckBox();
            if (chkb != null)
            {
                KeyTravelLabelParam param = chkb.DataContext as KeyTravelLabelParam;
                param.BindingType = param.HyKeyTravelParam.FunctionId;
                SetCheckBoxSelected(chkb, false);
            }

            AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0, 200, GridColumnHeightScale_Completed);
        }

        /// <summary>
        /// Builds the device payload for the chosen function and writes it. On success it saves
        /// profiles and updates the selected key and the list. On failure HideConfigMenu undoes the
        /// tentative type.
        /// </summary>
        public void SaveKeyBindingConfig(HyKeyParam param)
        {
            bool ret = false;
            if (param.FunctionId == HyKeyTravelFunctionIndex.DKS)
            {
                byte[] data = new byte[13];
                int mediaUsageId1 = CharacterKey.GetMediaUsageId(param.DKS_Key1);
                int mediaUsageId2 = CharacterKey.GetMediaUsageId(param.DKS_Key2);
                int mediaUsageId3 = CharacterKey.GetMediaUsageId(param.DKS_Key3);
                int mediaUsageId4 = CharacterKey.GetMediaUsageId(param.DKS_Key4);
                // A key with a nonzero media usage id is stored as its low byte, then its high
                // byte with bits 0xc0 set. For example, 0x00E2 becomes E2, C0. Otherwise the plain
                // key code goes in the even byte and the odd byte stays 0. The same rule applies
                // to every key slot below.
                if (mediaUsageId1 != 0)
                {
                    data[0] = (byte)(mediaUsageId1 & 0xff);
                    data[1] = (byte)(((mediaUsageId1 >> 8) & 0xff) | 0xc0);
                }
                else
                {
                    data[0] = param.DKS_Key1;
                }
                if (mediaUsageId2 != 0)
                {
                    data[2] = (byte)(mediaUsageId2 & 0xff);
                    data[3] = (byte)(((mediaUsageId2 >> 8) & 0xff) | 0xc0);
                }
                else
                {
                    data[2] = param.DKS_Key2;
                }
                if (mediaUsageId3 != 0)
                {
                    data[4] = (byte)(mediaUsageId3 & 0xff);
                    data[5] = (byte)(((mediaUsageId3 >> 8) & 0xff) | 0xc0);
                }
                else
                {
                    data[4] = param.DKS_Key3;
                }
                if (mediaUsageId4 != 0)
                {
                    data[6] = (byte)(mediaUsageId4 & 0xff);
                    data[7] = (byte)(((mediaUsageId4 >> 8) & 0xff) | 0xc0);
                }
                else
                {
                    data[6] = param.DKS_Key4;
                }
                data[8] = param.TriggerCondition1;
                data[9] = param.TriggerCondition2;
                data[10] = param.TriggerCondition3;
                data[11] = param.TriggerCondition4;
                // Inverse of the 0.2 scaling applied in GetKeyTravelParams.
                data[12] = (byte)(param.Sensitivity_DKS / 0.2);
                ret = _hyKeyboard.SetTdksFunction(param.KeyId, data);
                // The preset mark is updated from the new parameters once the device write succeeds.
                if (ret)
                {
                    CheckDKSAddInfo(param.KeyId, param);
                }
            }
            else if (param.FunctionId == HyKeyTravelFunctionIndex.MT)
            {
                byte[] data = new byte[6];
                int mediaUsageId1 = CharacterKey.GetMediaUsageId(param.DKS_Key1);
                int mediaUsageId2 = CharacterKey.GetMediaUsageId(param.DKS_Key2);
                if (mediaUsageId1 != 0)
                {
                    data[0] = (byte)(mediaUsageId1 & 0xff);
                    data[1] = (byte)(((mediaUsageId1 >> 8) & 0xff) | 0xc0);
                }
                else
                {
                    data[0] = param.DKS_Key1;
                }
                if (mediaUsageId2 != 0)
                {
                    data[2] = (byte)(mediaUsageId2 & 0xff);
                    data[3] = (byte)(((mediaUsageId2 >> 8) & 0xff) | 0xc0);
                }
                else
                {
                    data[2] = param.DKS_Key2;
                }
                // The delay is written little-endian. For example, Delay_MT of 500 becomes F4, 01.
                data[4] = (byte)(param.Delay_MT & 0xff);
                data[5] = (byte)((param.Delay_MT >> 8) & 0xff);
                ret = _hyKeyboard.SetMtFunction(param.KeyId, data);
            }
            else if (param.FunctionId == HyKeyTravelFunctionIndex.TGL)
            {
                byte[] data = new byte[4];
                int mediaUsageId1 = CharacterKey.GetMediaUsageId(param.DKS_Key1);
                if (mediaUsageId1 != 0)
                {
                    data[0] = (byte)(mediaUsageId1 & 0xff);
                    data[1] = (byte)(((mediaUsageId1 >> 8) & 0xff) | 0xc0);
                }
                else
                {
                    data[0] = param.DKS_Key1;
                }
                // Same little-endian encoding as MT, placed in bytes 2 and 3.
                data[2] = (byte)(param.Delay_TGL & 0xff);
                data[3] = (byte)((param.Delay_TGL >> 8) & 0xff);
                ret = _hyKeyboard.SetTglFunction(param.KeyId, data);
            }
            else if (param.FunctionId == HyKeyTravelFunctionIndex.Macro)
            {
                if (_hyKeyboard != null)
                {
                    var buttonParam = new KeyButtonParamBase(_hyKeyboard);
                    // Converts the key id to its position in ObscKeyButtons, which is used to copy
                    // that button's current parameters.
                    int buttonIndex = _hyKeyboard.GetKeyIndex(param.KeyId);

                    var refButtonParam = fm.ObscKeyButtons[buttonIndex];
                    buttonParam.Copy(refButtonParam);
                    buttonParam.IsCustom = true;
                    buttonParam.Data = new byte[5];
                    // The macro is found by the index converted from its address. If no
                    // ObscMacroInfo entry has that id, ret stays false and the failure path runs.
                    int buttonMacroId = _hyKeyboard.MacroAdreesToIndex(param.MacroAddress);
                    foreach (var item in DeviceBase.ObscMacroInfo)
                    {
                        if (buttonMacroId == item.TheId)
                        {
                            buttonParam.Data[0] = (byte)buttonMacroId;
                            buttonParam.Name = string.Format("{0}", item.Name);
                            buttonParam.Data[1] = 0;
                            buttonParam.Data[2] = 1;
                            buttonParam.FunctionId = (byte)HyKeyFunctionIndex.CUSTOMROUTE;
                            // Makes up to three attempts, and the 100 delay follows every attempt,
                            // including the one that succeeds. Fail, fail, succeed ends with num
                            // at 3 and ret true. Three failures leave ret false.
                            int num = 0;
                            do
                            {
                                ret = fm.SetKeyButtonFunction(buttonParam, false);
                                num++;
                                TimerEx.Delay(100);
                                if (ret)
                                {
                                    break;
                                }
                            } while (num < 3);

                            break;
                        }
                    }
                }
            }
            else if (param.FunctionId == HyKeyTravelFunctionIndex.ST)
            {
                // ST is written by param.STKey, not by KeyId.
                ret = _hyKeyboard.SetSTFunction(param.STKey, param.STMode);
            }

            if (ret)
            {
                _hyKeyboard.SaveProfiles();
                var chkb = GetSelectedCheckBox();
                if (chkb != null)
                {
                    KeyTravelLabelParam travelParam = chkb.DataContext as KeyTravelLabelParam;
                    // A key that was unbound gets a new list entry. A key that was already bound
                    // has its entry replaced by index, so the list count does not change.
                    if (travelParam.HyKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None)
                    {
                        travelParam.HyKeyTravelParam = param;
                        _hyKeyboard.HyKeyParams[travelParam.ID] = param;
                        KeyBindingItems.Add(new KeyBindingItemParam(travelParam));
                    }
                    else
                    {
                        travelParam.HyKeyTravelParam = param;
                        _hyKeyboard.HyKeyParams[travelParam.ID] = param;
                        for (int j = 0; j < KeyBindingItems.Count; j++)
                        {
                            if (KeyBindingItems[j].KeyId == travelParam.KeyId)
                            {
                                KeyBindingItems[j] = new KeyBindingItemParam(travelParam);
                                break;
                            }
                        }
                    }

                    // Returns the key to cvButtons once it reflects the new binding.
                    SetCheckBoxSelected(chkb, false);
                }
            }
            else
            {
                // A failed write undoes the tentative BindingType and returns the key to the
                // canvas.
                HideConfigMenu();
            }

            // Both paths end with the masks hidden and the detail row collapsed to 0.
            gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Hidden;
            AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0, 200, GridColumnHeightScale_Completed);
        }

        /// <summary>
        /// Clears the selected key's binding after the user confirms. For macro keys it also
        /// restores the profile button entry, located through GetKeyIndex.
        /// </summary>
        public void DeleteKeyBindingConfig(HyKeyParam param)
        {
            bool? result = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.Confirm), LangLibrary.Language.GetText(LangKey.InfoKeyBindingDelete), (int)MsgButton.YesNo) { ShowInTaskbar = false, Owner = _mainWindow }.ShowDialog();
            if (result == true)
            {
                byte[] data = new byte[3] { 0x04, 0x00, 0x00 };
                var ret = _hyKeyboard.SetKeyFunction(param.KeyId, data);

                if (ret && param.FunctionId == HyKeyTravelFunctionIndex.Macro)
                {
                    var buttonIndex = _hyKeyboard.GetKeyIndex(param.KeyId);
                    _currentProfile.ButtonsParam[buttonIndex].Copy(fm.ProfileDefalut.ButtonsParam[buttonIndex]);
                    _hyKeyboard.ObscProfileBackup[_currentProfile.ID] = _hyKeyboard.Clone(_currentProfile);
                    _hyKeyboard.BackupHarddiskProfile(_currentProfile.ID, _currentProfile);
                }
                if (ret)
                {
                    _hyKeyboard.SaveProfiles();
                }

                if (ret)
                {
                    // The in-memory reset applies to the key selected on cvSelected, not to the
                    // entry found by param.
                    CheckBox chkb = GetSelectedCheckBox();
                    if (chkb != null)
                    {
                        KeyTravelLabelParam travelParam = chkb.DataContext as KeyTravelLabelParam;
                        if (travelParam != null)
                        {
                            travelParam.BindingType = HyKeyTravelFunctionIndex.None;
                            _hyKeyboard.HyKeyParams[travelParam.ID].FunctionId = HyKeyTravelFunctionIndex.None;
                            _hyKeyboard.HyKeyParams[travelParam.ID].WorkMode = 0;
                            // The break right after Remove keeps the foreach from advancing over
                            // the changed list.
                            foreach (var item in KeyBindingItems)
                            {
                                if (item.KeyId == travelParam.KeyId)
                                {
                                    KeyBindingItems.Remove(item);
                                    // The preset mark is cleared only when a list entry for the
                                    // key was found.
                                    CheckDeleteInfo(travelParam.HyKeyTravelParam.KeyId, false);
                                    break;
                                }
                            }
                        }

                        SetCheckBoxSelected(chkb, false);
                    }
                }

                gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Hidden;
                AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0, 200, GridColumnHeightScale_Completed);
            }
        }

        /// <summary>
        /// Every menu button sets the selected key's tentative BindingType, hides the menu and
        /// opens the detail page. HideConfigMenu undoes the type if the user leaves without saving.
        /// </summary>
        private void btnDks_Click(object sender, RoutedEventArgs e)
        {
            KeyTravelLabelParam param = GetSelectedKeyTravelParam();
            if (param != null)
            {
                param.BindingType = HyKeyTravelFunctionIndex.DKS;
            }

            gdKeyConfigMenu.Visibility = Visibility.Hidden;
            frameBinding.Navigate(new PageKeyBindingOHID(this, param));
            AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
        }

        private void btnMt_Click(object sender, RoutedEventArgs e)
        {
            KeyTravelLabelParam param = GetSelectedKeyTravelParam();
            if (param != null)
            {
                param.BindingType = HyKeyTravelFunctionIndex.MT;
            }

            gdKeyConfigMenu.Visibility = Visibility.Hidden;
            frameBinding.Navigate(new PageKeyBindingOHID(this, param));
            AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
        }

        private void btnTgl_Click(object sender, RoutedEventArgs e)
        {
            KeyTravelLabelParam param = GetSelectedKeyTravelParam();
            if (param != null)
            {
                param.BindingType = HyKeyTravelFunctionIndex.TGL;
            }

            gdKeyConfigMenu.Visibility = Visibility.Hidden;
            frameBinding.Navigate(new PageKeyBindingOHID(this, param));
            AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
        }

        private void btnMacro_Click(object sender, RoutedEventArgs e)
        {
            KeyTravelLabelParam param = GetSelectedKeyTravelParam();
            if (param != null)
            {
                param.BindingType = HyKeyTravelFunctionIndex.Macro;
            }

            gdKeyConfigMenu.Visibility = Visibility.Hidden;
            frameBinding.Navigate(new PageKeyBindingOHID(this, param));
            AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
        }

        /// <summary>
        /// Same flow as the other menu buttons, but it also passes fm to the detail page, as the ST
        /// flow needs.
        /// </summary>
        private void btnST_Click(object sender, RoutedEventArgs e)
        {
            KeyTravelLabelParam param = GetSelectedKeyTravelParam();
            if (param != null)
            {
                param.BindingType = HyKeyTravelFunctionIndex.ST;
            }

            gdKeyConfigMenu.Visibility = Visibility.Hidden;
            frameBinding.Navigate(new PageKeyBindingOHID(this, param, fm));
            AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
        }

        /// <summary>
        /// Sets gdProduct's scale from 1 to the given value with a zero duration, so the change
        /// shows at once.
        /// </summary>
        public void Zoom(double scale)
        {
            AnimationEffect.ScaleEasingAnimationShow(gdProduct, 1, scale, 0, new TimeSpan(0), null);
        }

        private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
        {
            new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.ConfirmEmptyBinding), LangLibrary.Language.GetText(LangKey.InfoEmptyKeyBinding), (int)MsgButton.YesNo) { ShowInTaskbar = false, Owner = _mainWindow }.ShowDialog();
        }

        /// <summary>
        /// Picks the Chinese or English intro image by the current language and shows it as a modal
        /// window owned by the main window.
        /// </summary>
        private void btnTip_Click(object sender, RoutedEventArgs e)
        {
            WndImageNotice wndImg;
            if (LangLibrary.Language.LangId == LanguageIndex.Chinese)
            {
                wndImg = new WndImageNotice(Global.ASSEMBLY_RESOURCE("/Images/HyImg/Key_Binding_Intro_LanbeRio_CN.png"));
            }
            else
            {
                wndImg = new WndImageNotice(Global.ASSEMBLY_RESOURCE("/Images/HyImg/Key_Binding_Intro_LanbeRio_EN.png"));
            }
            wndImg.ShowInTaskbar = false;
            wndImg.Owner = _mainWindow;
            wndImg.ShowDialog();
        }
        /// <summary>
        /// 设置按键DKS模式下默认预设模式
        /// </summary>
        /// <param name="keyParam"></param>
        public void SetDksPresetsParam(HyKeyParam keyParam)
        {
            // Does nothing unless frameBinding is currently showing a PageKeyBindingOHID.
            var travelPage = frameBinding.Content as PageKeyBindingOHID;
            if (travelPage != null)
            {
                travelPage.SetDksPresetsParam(keyParam);
            }
        }
        /// <summary>
        /// Maps a preset index to a key id and a DksKeysList entry: 0 to 26 and [2], 1 to 4 and
        /// [0], 2 to 22 and [3], 3 to 7 and [1]. CheckPresetDKS and CheckDKSAddInfo use the same
        /// mapping, so the three must change together. An index outside 0 to 3 leaves keyParam as
        /// constructed.
        /// </summary>
        public void DksPrsetChanged(int index, int flag)
        {
            DKSPresetsParam _PresetParam = new DKSPresetsParam();
            HyKeyParam keyParam = new HyKeyParam();

            if (index == 0)
            {
                keyParam.KeyId = 26;
                keyParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
                keyParam.DKS_Key1 = _PresetParam.DksKeysList[2].Key1;
                keyParam.DKS_Key2 = _PresetParam.DksKeysList[2].Key2;
                keyParam.Sensitivity_DKS = _PresetParam.DksKeysList[2].TriggerTravel;
                // These fixed conditions are the ones CompareDksParam requires, so a saved preset
                // reads back as matching.
                keyParam.TriggerCondition1 = 31;
                keyParam.TriggerCondition2 = 32;
            }
            else if (index == 1)
            {
                keyParam.KeyId = 4;
                keyParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
                keyParam.DKS_Key1 = _PresetParam.DksKeysList[0].Key1;
                keyParam.DKS_Key2 = _PresetParam.DksKeysList[0].Key2;
                keyParam.Sensitivity_DKS = _PresetParam.DksKeysList[0].TriggerTravel;
                keyParam.TriggerCondition1 = 31;
                keyParam.TriggerCondition2 = 32;
            }
            else if (index == 2)
            {
                keyParam.KeyId = 22;
                keyParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
                keyParam.DKS_Key1 = _PresetParam.DksKeysList[3].Key1;
                keyParam.DKS_Key2 = _PresetParam.DksKeysList[3].Key2;
                keyParam.Sensitivity_DKS = _PresetParam.DksKeysList[3].TriggerTravel;
                keyParam.TriggerCondition1 = 31;
                keyParam.TriggerCondition2 = 32;
            }
            else if (index == 3)
            {
                keyParam.KeyId = 7;
                keyParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
                keyParam.DKS_Key1 = _PresetParam.DksKeysList[1].Key1;
                keyParam.DKS_Key2 = _PresetParam.DksKeysList[1].Key2;
                keyParam.Sensitivity_DKS = _PresetParam.DksKeysList[1].TriggerTravel;
                keyParam.TriggerCondition1 = 31;
                keyParam.TriggerCondition2 = 32;
            }
            // Only flag 1 saves the preset. Any other value deletes it.
            if (flag == 1)
            {
                SavePresetDksConfig(keyParam);
            }
            else
            {
                DeletePresetDksConfig(keyParam);
            }
        }

        /// <summary>
        /// Writes plain key codes with zero high bytes, without the media-usage encoding that
        /// SaveKeyBindingConfig applies. Keys 3 and 4 and conditions 3 and 4 keep the values from
        /// the HyKeyParam built in DksPrsetChanged.
        /// </summary>
        public void SavePresetDksConfig(HyKeyParam param)
        {
            if (param.FunctionId == HyKeyTravelFunctionIndex.DKS)
            {
                byte[] data = new byte[13];
                data[0] = param.DKS_Key1;
                data[1] = 0;
                data[2] = param.DKS_Key2;
                data[3] = 0;
                data[4] = param.DKS_Key3;
                data[5] = 0;
                data[6] = param.DKS_Key4;
                data[7] = 0;
                data[8] = param.TriggerCondition1;
                data[9] = param.TriggerCondition2;
                data[10] = param.TriggerCondition3;
                data[11] = param.TriggerCondition4;
                data[12] = (byte)(param.Sensitivity_DKS / 0.2);

                if (_hyKeyboard.SetTdksFunction(param.KeyId, data))
                {
                    _hyKeyboard.SaveProfiles();

                    // The cast to CheckBox holds because InitButtonInfo puts only check boxes on
                    // cvButtons. There is no break, so every matching key is updated. Enumerating
                    // Children is fine here because only KeyBindingItems is modified.
                    foreach (var item in cvButtons.Children)
                    {
                        var keyItem = ((CheckBox)item).DataContext as KeyTravelLabelParam;

                        if (keyItem.HyKeyTravelParam.KeyId == param.KeyId)
                        {
                            keyItem.BindingType = HyKeyTravelFunctionIndex.DKS;

                            if (keyItem.HyKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None)
                            {
                                keyItem.HyKeyTravelParam = param;
                                _hyKeyboard.HyKeyParams[keyItem.ID] = param;
                                KeyBindingItems.Add(new KeyBindingItemParam(keyItem));
                            }
                            else
                            {
                                keyItem.HyKeyTravelParam = param;
                                _hyKeyboard.HyKeyParams[keyItem.ID] = param;
                                for (int j = 0; j < KeyBindingItems.Count; j++)
                                {
                                    if (KeyBindingItems[j].KeyId == keyItem.KeyId)
                                    {
                                        KeyBindingItems[j] = new KeyBindingItemParam(keyItem);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // This runs whether or not the device write succeeded, but only for DKS
                // parameters.
                gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Hidden;
                AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0, 200, GridColumnHeightScale_Completed);
            }
        }

        /// <summary>
        /// Clears a preset key without asking for confirmation. Unlike the other delete paths it
        /// resets FunctionId but leaves WorkMode unchanged.
        /// </summary>
        public void DeletePresetDksConfig(HyKeyParam param)
        {
            byte[] data = new byte[3] { 0x04, 0x00, 0x00 };
            var ret = _hyKeyboard.SetKeyFunction(param.KeyId, data);

            if (ret)
            {
                _hyKeyboard.SaveProfiles();
            }

            if (ret)
            {
                foreach (var item in cvButtons.Children)
                {
                    var keyItem = ((CheckBox)item).DataContext as KeyTravelLabelParam;
                    if (keyItem.HyKeyTravelParam.KeyId == param.KeyId)
                    {
                        keyItem.BindingType = HyKeyTravelFunctionIndex.None;
                        _hyKeyboard.HyKeyParams[keyItem.ID].FunctionId = HyKeyTravelFunctionIndex.None;
                        foreach (var item_ in KeyBindingItems)
                        {
                            if (item_.KeyId == keyItem.KeyId)
                            {
                                // The break right after Remove stops the inner enumeration before
                                // it advances over the changed list.
                                KeyBindingItems.Remove(item_);
                                break;
                            }
                        }
                    }
                }
            }

            // The masks are hidden and the row collapsed even when the device write failed.
            gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Hidden;
            AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0, 200, GridColumnHeightScale_Completed);
        }

        /// <summary>
        /// Clears every preset mark, then sets a mark for each of the four preset keys that is
        /// bound to DKS. A mark is true only when the key's parameters equal its preset. Preset
        /// keys not bound to DKS keep the cleared state.
        /// </summary>
        public void CheckPresetDKS()
        {
            _PresetDksPage.ClearButtonStatus(true);
            DKSPresetsParam paramDks = new DKSPresetsParam();
            paramDks.SetTheme(ThemeColorIndex.Raven);
            foreach (var item in _hyKeyboard.HyKeyParams)
            {
                if (item.FunctionId == HyKeyTravelFunctionIndex.DKS)
                {
                    var preIndex = -1;
                    var dksCurIndex = -1;

                    if (item.KeyId == 26)
                    {
                        preIndex = 0;
                        dksCurIndex = 2;
                    }
                    else if (item.KeyId == 4)
                    {
                        preIndex = 1;
                        dksCurIndex = 0;
                    }
                    else if (item.KeyId == 22)
                    {
                        preIndex = 2;
                        dksCurIndex = 3;
                    }
                    else if (item.KeyId == 7)
                    {
                        preIndex = 3;
                        dksCurIndex = 1;
                    }

                    if (preIndex != -1)
                    {
                        var ret = CompareDksParam(paramDks.DksKeysList[dksCurIndex], item);
                        _PresetDksPage.SetCheckBoxFlag(preIndex, ret);
                    }
                }
            }

        }


        /// <summary>
        /// Compares keys 1 and 2, the trigger travel, and the fixed conditions 31 and 32. Keys 3
        /// and 4 and conditions 3 and 4 are not compared. A key that matches except for
        /// TriggerCondition1 being 30 returns false.
        /// </summary>
        private bool CompareDksParam(DKSPresetsParam paramDks, HyKeyParam paramKey)
        {
            return (paramDks.Key1 == paramKey.DKS_Key1) && (paramDks.Key2 == paramKey.DKS_Key2) && (paramDks.TriggerTravel == paramKey.Sensitivity_DKS) &&
                (31 == paramKey.TriggerCondition1) && (32 == paramKey.TriggerCondition2);
        }




        /// <summary>
        /// Maps one of the four preset key ids to its preset index and sets that mark to flag. Any
        /// other key id is ignored. The callers in this page pass false to clear the mark.
        /// </summary>
        public void CheckDeleteInfo(int KeyId, bool flag)
        {
            var preIndex = -1;

            if (KeyId == 26)
            {
                preIndex = 0;
            }
            else if (KeyId == 4)
            {
                preIndex = 1;
            }
            else if (KeyId == 22)
            {
                preIndex = 2;
            }
            else if (KeyId == 7)
            {
                preIndex = 3;
            }

            if (preIndex != -1)
            {
                _PresetDksPage.SetCheckBoxFlag(preIndex, flag);
            }
        }

        /// <summary>
        /// Uses the same key-to-preset mapping as CheckPresetDKS, but for one key with freshly
        /// saved parameters. Editing a preset key away from its preset values sets its mark to
        /// false.
        /// </summary>
        public void CheckDKSAddInfo(int KeyId, HyKeyParam param)
        {
            var preIndex = -1;
            var dksCurIndex = -1;

            if (KeyId == 26)
            {
                preIndex = 0;
                dksCurIndex = 2;
            }
            else if (KeyId == 4)
            {
                preIndex = 1;
                dksCurIndex = 0;
            }
            else if (KeyId == 22)
            {
                preIndex = 2;
                dksCurIndex = 3;
            }
            else if (KeyId == 7)
            {
                preIndex = 3;
                dksCurIndex = 1;
            }


            if (preIndex != -1)
            {
                DKSPresetsParam paramDks = new DKSPresetsParam();
                var ret = CompareDksParam(paramDks.DksKeysList[dksCurIndex], param);
                _PresetDksPage.SetCheckBoxFlag(preIndex, ret);
            }
        }
    }
}
