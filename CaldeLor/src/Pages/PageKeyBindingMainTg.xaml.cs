/*
 * Builds and drives the key-binding page for a travel-capable keyboard. It draws one checkbox per
 * key over the product image, lists the keys that already carry a travel function (DKS, MT, TGL,
 * macro or ST), and lets the user add, edit or delete those bindings. InitButtonInfo rebuilds the
 * canvas, the bound-item list and the four per-mode ST counters from the device's TgTravelParam.
 * The save and delete paths write to the device first and only update that shared list, the
 * on-screen list and the preset DKS ticks when the write succeeds. The page subscribes to global
 * events on Loaded and removes those subscriptions on Unloaded.
 */
using BelteTor;
using CaldeLor.Dialogs;
using CaldeLor.WpfWindows;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using UiLibrary;
using LangLibrary;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace CaldeLor.Pages;

/// <summary>
/// PageKeyBindingMainTg.xaml 的交互逻辑
/// </summary>
public partial class PageKeyBindingMainTg : NavigationPage
{
    public override PageIndex PageId => PageIndex.KeyBinding;
    /// <summary>
    /// View-model for the DKS menu button. Its Icon is set in InitPage and again in ThemeChanged,
    /// its Tip in LanguageChanged, and its HoverColor in ThemeChanged. The four fields below play
    /// the same role for the MT, TGL, macro and ST buttons.
    /// </summary>
    KeyBindingMenuParam DksMenu = new KeyBindingMenuParam();
    KeyBindingMenuParam MtMenu = new KeyBindingMenuParam();
    KeyBindingMenuParam TglMenu = new KeyBindingMenuParam();
    KeyBindingMenuParam MacroMenu = new KeyBindingMenuParam();
    KeyBindingMenuParam STMenu = new KeyBindingMenuParam();

    /// <summary>
    /// Preset DKS page created and navigated to in InitPage. CheckPresetDKS, CheckDeleteInfo and
    /// CheckDKSAddInfo read and set its four preset ticks, so none of them can run before InitPage.
    /// </summary>
    private PagePresetDKS _PresetDksPage;


    public string _bindingNumber;
    /// <summary>
    /// Keys that currently carry a travel function. The BindingItem list shows it, and the delete
    /// paths use it to find a key by KeyId.
    /// </summary>
    private ObservableCollection<KeyBindingItemParamTg> _keyBindingItems = new ObservableCollection<KeyBindingItemParamTg>();

    /// <summary>
    /// Count of every key returned for the device, including the three key ids that InitButtonInfo
    /// skips. It is the divisor in the "bound / total" text.
    /// </summary>
    private int _totalKeyCount;
    /// <summary>
    /// Set to true or false by the checkbox MouseEnter and MouseLeave handlers.
    /// </summary>
    private bool _isMouseEnter = false;
    /// <summary>
    /// Label parameters for the keys placed on the canvas. InitButtonInfo rebuilds this list and
    /// then scans it to recount the ST modes.
    /// </summary>
    private List<KeyTravelLabelParam> _travelLabelParams;

    /// <summary>
    /// Design size of the product image. InitButtonInfo subtracts it from the canvas size to centre
    /// the key checkboxes on a larger canvas.
    /// </summary>
    private readonly double PRODUCT_IMAGE_WIDTH = 830.0;
    private readonly double PRODUCT_IMAGE_HEIGHT = 400.0;
    /// <summary>
    /// Callback type for CharactorButtonSelected. ButtonSelected_Event forwards its object argument
    /// to that callback.
    /// </summary>
    public delegate void ButtonSelected(object obj);
    public ButtonSelected CharactorButtonSelected;
    /// <summary>
    /// InitPage must run right after InitializeComponent, because it fills the named controls and
    /// sets fm, which the Loaded handler relies on.
    /// </summary>
    public PageKeyBindingMainTg(MainWindow mainWindow, DeviceBase device)
    {
        InitializeComponent();
        InitPage(mainWindow, device);
        Loaded += new RoutedEventHandler(PageAdvanceHy_Loaded);
        Unloaded += new RoutedEventHandler(PageAdvanceHy_Unloaded);
    }

    /// <summary>
    /// The owning window as MainWindow. It owns the dialogs and is passed to each PageKeyBindingTg.
    /// </summary>
    private MainWindow _mainWindow => _mainWnd as MainWindow;
    /// <summary>
    /// SetValue stores the value and presumably notifies the binding. Replacing the collection does
    /// not move the CollectionChanged subscription, which InitPage and InitButtonInfo attach to the
    /// current instance.
    /// </summary>
    public ObservableCollection<KeyBindingItemParamTg> KeyBindingItems
    {
        get { return _keyBindingItems; }
        set { SetValue(ref _keyBindingItems, value); }
    }

    /// <summary>
    /// Text bound to lbBindingValue in the form "bound / total". KeyBindingItems_CollectionChanged
    /// sets it.
    /// </summary>
    public string BindingNumber
    {
        get { return _bindingNumber; }
        set { SetValue(ref _bindingNumber, value); }
    }

    /// <summary>
    /// The device as TgKeyboard, or null for any other device type. InitButtonInfo checks for null,
    /// but most other methods use it directly and so need a TgKeyboard device.
    /// </summary>
    private TgKeyboard _hyKeyboard => fm as TgKeyboard;
    public bool isDelete;//是否删除按钮设置

    /// <summary>
    /// Shows or hides the second overlay mask.
    /// </summary>
    public void SetMaskTop(System.Windows.Visibility isVisible)
    {
        gdMask2.Visibility = isVisible;
    }
    /// <summary>
    /// Calls CharactorButtonSelected only when a handler is attached, so a page with no listener
    /// ignores the call.
    /// </summary>
    public void ButtonSelected_Event(object obj)
    {
        if (CharactorButtonSelected != null)
        {
            CharactorButtonSelected(obj);
        }
    }

    #region Page Loaded / Unloaded events

    /// <summary>
    /// LanguageChanged and ThemeChanged run first so the menu tips, icons and colours are set
    /// before the handlers are attached. The travel data is then read again and the key canvas
    /// rebuilt.
    /// </summary>
    private void PageAdvanceHy_Loaded(object sender, RoutedEventArgs e)
    {
        LanguageChanged();
        ThemeChanged();

        SizeChanged += new SizeChangedEventHandler(PageAdvanceHy_SizeChanged);
        Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
        Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
        ButtonStyleEventSetter.ButtonClick += new ButtonStyleEventSetter.ButtonStyleClickEvent(btnSelected_Click);
        ButtonStyleEventSetter.BtnDeleteClick += new ButtonStyleEventSetter.ButtonStyleClickEvent(btnDelete_Click);

        // PagePresetDKS.DKSPrstChanged is a static event, so PageAdvanceHy_Unloaded must remove
        // this handler, or the page would stay referenced and keep reacting to preset clicks.
        PagePresetDKS.DKSPrstChanged += DksPrsetChanged;

        if (fm != null)
        {
            fm.ProfileSelectedChanged += ProfileSelectedChanged;
        }

        GetKeyTravelParams();
        // InitButtonInfo and CheckPresetDKS touch WPF controls. They run directly on the UI
        // thread, and otherwise are marshalled to it with a blocking Invoke.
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

    /// <summary>
    /// Removes each subscription made on Loaded, plus the collection handler added in InitPage and
    /// InitButtonInfo.
    /// </summary>
    private void PageAdvanceHy_Unloaded(object sender, RoutedEventArgs e)
    {
        this.SizeChanged -= new SizeChangedEventHandler(PageAdvanceHy_SizeChanged);
        Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
        Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
        ButtonStyleEventSetter.ButtonClick -= new ButtonStyleEventSetter.ButtonStyleClickEvent(btnSelected_Click);
        ButtonStyleEventSetter.BtnDeleteClick -= new ButtonStyleEventSetter.ButtonStyleClickEvent(btnDelete_Click);
        KeyBindingItems.CollectionChanged -= KeyBindingItems_CollectionChanged;
        PagePresetDKS.DKSPrstChanged -= DksPrsetChanged;
        if (fm != null)
        {
            fm.ProfileSelectedChanged -= ProfileSelectedChanged;
        }
    }

    /// <summary>
    /// When the active profile changes on a TgKeyboard, the travel data is read again and the
    /// canvas, bound list, ST counters and preset ticks are rebuilt. The same thread check as on
    /// Loaded applies.
    /// </summary>
    private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
    {
        if (fm is TgKeyboard)
        {
            GetKeyTravelParams();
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

    public void ShrinkPage()
    {
    }

    /// <summary>
    /// The config menu's margin was computed from the key's position when it was clicked, so a
    /// resize closes the menu instead of leaving it at old coordinates. The IsLoaded check skips
    /// resizes that happen during first layout.
    /// </summary>
    private void PageAdvanceHy_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (IsLoaded == true)
        {
            HideConfigMenu();
        }
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Runs on each add, remove or replace in KeyBindingItems. For example, 3 bound keys out of 87
    /// gives "3 / 87". The delete-all button stays hidden in both branches.
    /// </summary>
    private void KeyBindingItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        var keyBindingItems = sender as Collection<KeyBindingItemParamTg>;
        if (keyBindingItems != null)
        {
            BindingNumber = string.Format("{0} / {1}", keyBindingItems.Count, _totalKeyCount);
            this.btnDeleteAll.Visibility = Visibility.Hidden;
        }
        else
            btnDeleteAll.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Handles the edit button of an entry in the bound-key list. The button's Tag carries the
    /// KeyId, which is matched to the canvas checkbox for that key. That checkbox is moved to the
    /// selected canvas and the binding editor is opened for it.
    /// </summary>
    private void btnSelected_Click(object sender, RoutedEventArgs e)
    {
        Button btn = sender as Button;
        if (btn != null)
        {
            // The Tag holds the KeyId of the list entry.
            int keyId = Convert.ToInt32(btn.Tag);

            // find travel param and set check state
            KeyTravelLabelParam selectedTravelParam = null;
            foreach (object obj in cvButtons.Children)
            {
                CheckBox chkb = obj as CheckBox;
                if (chkb != null)
                {
                    KeyTravelLabelParam travelParam = chkb.DataContext as KeyTravelLabelParam;
                    if (travelParam != null && travelParam.KeyId == keyId)
                    {
                        selectedTravelParam = travelParam;
                        SetCheckBoxSelected(chkb, true);
                        break;
                    }
                }
            }

            // If no checkbox matches, selectedTravelParam is still null and the editor page
            // receives null.
            gdMask.Visibility = gdSelectedKey.Visibility = System.Windows.Visibility.Visible;
            frameBinding.Navigate(new PageKeyBindingTg(this, selectedTravelParam, fm, _mainWindow));

            // Expands the second row of gdKeyConfig to gdConfig's current height over 200,
            // revealing the editor. GridColumnHeightScale_Completed then fixes the final height.
            AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
        }
    }

    /// <summary>
    /// Handles the delete button of an entry in the bound-key list, after a yes/no confirmation.
    /// Only a Yes result continues.
    /// </summary>
    private void btnDelete_Click(object sender, RoutedEventArgs e)
    {
        Button btn = sender as Button;
        if (btn != null)
        {
            MsgBoxDlg msgBoxDlg = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.Tip), LangLibrary.Language.GetText(LangKey.Tip_DeleteKeyInfo), (int)MsgButton.YesNo);
            msgBoxDlg.ShowInTaskbar = false;
            msgBoxDlg.Owner = _mainWindow;
            bool? result = msgBoxDlg.ShowDialog();

            if (result == true)
            {
                int keyId = Convert.ToInt32(btn.Tag);

                foreach (KeyBindingItemParamTg item in KeyBindingItems)
                {
                    if (item.KeyId == keyId)
                    {
                        foreach (object obj in cvButtons.Children)
                        {
                            CheckBox chkb = obj as CheckBox;
                            if (chkb != null)
                            {
                                KeyTravelLabelParam advanceKeyParam = chkb.DataContext as KeyTravelLabelParam;
                                if (advanceKeyParam != null && advanceKeyParam.KeyId == keyId)
                                {
                                    var tgKeyTravelParam = advanceKeyParam.TgKeyTravelParam;
                                    // An ST binding counts toward one of four SettingSOCDNums
                                    // slots, chosen by its STMode. Removing it lowers that slot so
                                    // the counts still match what InitButtonInfo would compute.
                                    if (tgKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.ST)
                                    {
                                        TGSTModeIndex stMode = (TGSTModeIndex)tgKeyTravelParam.STMode;

                                        switch (stMode)
                                        {
                                            case TGSTModeIndex.SOCD:
                                                _hyKeyboard.SettingSOCDNums[0]--;
                                                break;
                                            case TGSTModeIndex.OPPOSITECLEARLEFT:
                                                _hyKeyboard.SettingSOCDNums[1]--;
                                                break;
                                            case TGSTModeIndex.OPPOSITECLEARRIGHT:
                                                _hyKeyboard.SettingSOCDNums[2]--;
                                                break;
                                            case TGSTModeIndex.SOCDKEYLAST:
                                                _hyKeyboard.SettingSOCDNums[3]--;
                                                break;
                                        }
                                    }
                                    // A FunctionId of None is the value written to clear the key's
                                    // travel function on the device.
                                    tgKeyTravelParam.FunctionId = HyKeyTravelFunctionIndex.None;
                                    bool isSuccess = _hyKeyboard.SetKeyMAFunction(tgKeyTravelParam);
                                    // If the device write fails, the method leaves without
                                    // touching the list, so the entry stays visible.
                                    if (isSuccess == false)
                                    {
                                        return;
                                    }
                                    advanceKeyParam.TgKeyTravelParam.FunctionId = HyKeyTravelFunctionIndex.None;
                                    advanceKeyParam.BindingType = HyKeyTravelFunctionIndex.None;
                                    // Removes the preset DKS tick if this key is one of the four
                                    // preset keys.
                                    CheckDeleteInfo(advanceKeyParam.TgKeyTravelParam.KeyId, false);
                                    break;
                                }
                            }
                        }
                        // Removing from KeyBindingItems inside its own foreach would break the
                        // enumeration on the next step, so the method returns right after the
                        // remove.
                        KeyBindingItems.Remove(item);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the element carried by the first adorner on this page's adorner layer. It returns
    /// null when there is no layer or no adorner. The cast assumes the first adorner is a
    /// DragAdorner.
    /// </summary>
    public ContentControl GetCurrentDragElement()
    {
        ContentControl result = null;
        Adorner[] adorners = null;
        AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
        if (layer != null)
        {
            adorners = layer.GetAdorners(this);
            if (adorners != null)
            {
                foreach (Adorner adorner in adorners)
                {
                    // Only the first adorner is read; the loop breaks after one pass.
                    result = ((DragAdorner)adorner).BrushEelement as ContentControl;
                    break;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Same lookup as GetCurrentDragElement, but returns the DragAdorner itself.
    /// </summary>
    public DragAdorner GetCurrentDragAdorner()
    {
        DragAdorner result = null;
        Adorner[] adorners = null;
        AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
        if (layer != null)
        {
            adorners = layer.GetAdorners(this);
            if (adorners != null)
            {
                foreach (Adorner adorner in adorners)
                {
                    result = (DragAdorner)adorner;
                    break;
                }
            }
        }

        return result;
    }

    #endregion


    /// <summary>
    /// Sets the window and device fields that the rest of the page reads through _mainWindow, fm
    /// and _hyKeyboard. It then sets up the product image, the menu buttons, the test and preset
    /// frames, and the first read of travel data.
    /// </summary>
    private void InitPage(MainWindow mainWindow, DeviceBase device)
    {
        this._mainWnd = mainWindow;
        this.fm = device;
        this.imgProduct.Width = PRODUCT_IMAGE_WIDTH;
        this.imgProduct.Height = PRODUCT_IMAGE_HEIGHT;
        // The direct TgDevice cast means this page can only be built for a TgDevice.
        this.imgProduct.Source = ((TgDevice)device).ImgTravel;

        this.BindingItem.ItemsSource = this.KeyBindingItems;
        DksMenu.Icon = "/Images/KeyTravel/DKS.png";
        MtMenu.Icon = "/Images/KeyTravel/MT.png";
        TglMenu.Icon = "/Images/KeyTravel/TGL.png";
        MacroMenu.Icon = "/Images/KeyTravel/MACRO.png";
        STMenu.Icon = "/Images/KeyTravel/SOCD.png";
        this.btnDks.DataContext = DksMenu;
        this.btnMt.DataContext = MtMenu;
        this.btnTgl.DataContext = TglMenu;
        this.btnMacro.DataContext = MacroMenu;
        // Base menu height for the four buttons. Devices that support ST get a taller menu to make
        // room for the ST button.
        this.gdKeyConfigMenuFrame.Height = 250;
        this.btnST.DataContext = STMenu;
        // Language id 0 uses a 70-high ST row. Any other language gets a 90-high row and a taller
        // frame and grid. LanguageChanged repeats this layout so that a language switch applies it
        // again.
        if (((TgDevice)device).IsSupportSTFunction)
        {
            this.gdKeyConfigMenuFrame.Height = 320;
            this.gd.Height = 300;
            if (LangLibrary.Language.LangId == 0)
            {
                this.rdRt.Height = new GridLength(70);
            }
            else
            {
                this.rdRt.Height = new GridLength(90);
                this.gdKeyConfigMenuFrame.Height = 340;
                this.gd.Height = 320;
                this.btnST.Height = 90;
            }
        }

        // Only a TgDeviceBase supplies its own margin for the preset DKS frame. Other devices keep
        // the XAML margin.
        TgDeviceBase tgDevice = fm as TgDeviceBase;
        if (tgDevice != null)
        {
            this.framePresetDKS.Margin = tgDevice.PresetDksMargin;
        }


        // lbBindingValue binds to BindingNumber on this page.
        this.lbBindingValue.DataContext = this;
        this.frameBindingTest.Navigate(new PageKeyTest());
        // This handler keeps the "bound / total" text current.
        this.KeyBindingItems.CollectionChanged += KeyBindingItems_CollectionChanged;

        this.GetKeyTravelParams();
        // _PresetDksPage must exist before CheckPresetDKS, which clears and sets its ticks.
        _PresetDksPage = new PagePresetDKS();
        this.framePresetDKS.Navigate(_PresetDksPage);
        CheckPresetDKS();
    }


    /// <summary>
    /// Asks the keyboard to read its travel information again, which refreshes
    /// _hyKeyboard.TgTravelParam. It does nothing for devices that are not a TgKeyboard.
    /// </summary>
    private void GetKeyTravelParams()
    {
        if (_hyKeyboard != null)
        {
            _hyKeyboard.ReadTravelInformation();
        }
    }
    #region 加载语言控件，样式

    /// <summary>
    /// Also called directly on Loaded. It rebuilds the key canvas so the key captions follow the
    /// current language, then resets the menu tips and the ST-dependent layout.
    /// </summary>
    private void LanguageChanged()
    {
        InitButtonInfo(fm, 0, new byte[512]);
        DksMenu.Tip = LangLibrary.Language.GetText(LangKey.KeyTravelGroup22);
        MtMenu.Tip = LangLibrary.Language.GetText(LangKey.KeyTravelGroup24);
        TglMenu.Tip = LangLibrary.Language.GetText(LangKey.KeyTravelGroup26);
        MacroMenu.Tip = LangLibrary.Language.GetText(LangKey.KeyTravelGroup32);
        STMenu.Tip = LangLibrary.Language.GetText(LangKey.KeyTravelGroup43);
        if (((TgDevice)fm).IsSupportSTFunction)
        {

            this.gdKeyConfigMenuFrame.Height = 320;
            this.gd.Height = 300;
            if (LangLibrary.Language.LangId == 0)
            {
                this.rdRt.Height = new GridLength(70);
            }
            else
            {
                this.rdRt.Height = new GridLength(90);
                this.gdKeyConfigMenuFrame.Height = 340;
                this.gd.Height = 320;
                this.btnST.Height = 90;
            }
        }
    }

    /// <summary>
    /// Any theme other than Dark gets the light palette and the _Purple icon variants. Both
    /// branches set the menu background, the shape fill, the masks, the config panels and the hover
    /// colour of all five menu buttons.
    /// </summary>
    private void ThemeChanged()
    {
        SolidColorBrush brush1;
        if (Global.theme.Mode == ThemeColorIndex.Dark)
        {
            this.pathSharp.Fill = this.bdKeyConfigMenu.Background = brush1 = new SolidColorBrush(Color.FromArgb(255, 37, 37, 37));
            this.gdMask.Background = new SolidColorBrush(Color.FromArgb(64, 0, 0, 0));
            this.gdMask2.Background = new SolidColorBrush(Color.FromArgb(96, 0, 0, 0));
            this.gdConfig.Background = new SolidColorBrush(Color.FromArgb(64, 0, 0, 0));
            this.gdKeyUnitConfig.Background = new SolidColorBrush(Color.FromArgb(255, 16, 16, 16));
            String color = this.DksMenu.HoverColor = this.MtMenu.HoverColor = this.TglMenu.HoverColor = this.MacroMenu.HoverColor = this.STMenu.HoverColor = "#FF464646";
            DksMenu.Icon = "/Images/KeyTravel/DKS.png";
            MtMenu.Icon = "/Images/KeyTravel/MT.png";
            TglMenu.Icon = "/Images/KeyTravel/TGL.png";
            MacroMenu.Icon = "/Images/KeyTravel/MACRO.png";
            STMenu.Icon = "/Images/KeyTravel/SOCD.png";

        }
        else
        {
            this.pathSharp.Fill = this.bdKeyConfigMenu.Background = brush1 = new SolidColorBrush(Color.FromArgb(255, 224, 224, 224));
            this.gdMask.Background = new SolidColorBrush(Color.FromArgb(128, 224, 224, 224));
            this.gdMask2.Background = new SolidColorBrush(Color.FromArgb(128, 224, 224, 224));
            this.gdConfig.Background = new SolidColorBrush(Color.FromArgb(64, 224, 224, 224));
            this.gdKeyUnitConfig.Background = new SolidColorBrush(Color.FromArgb(255, 224, 224, 224));
            String color = this.DksMenu.HoverColor = this.MtMenu.HoverColor = this.TglMenu.HoverColor = this.MacroMenu.HoverColor = this.STMenu.HoverColor = "#FFFFFF";
            DksMenu.Icon = "/Images/KeyTravel/DKS_Purple.png";
            MtMenu.Icon = "/Images/KeyTravel/MT_Purple.png";
            TglMenu.Icon = "/Images/KeyTravel/TGL_Purple.png";
            MacroMenu.Icon = "/Images/KeyTravel/MACRO_Purple.png";
            STMenu.Icon = "/Images/KeyTravel/SOCD_Purple.png";
        }
    }



    #endregion


    /// <summary>
    /// Wraps a key label with its matrix id and travel byte so the canvas checkbox can bind to it.
    /// </summary>
    public KeyTravelLabelParam KeyLabelToTravelLabel(KeyLabelParam param, int matrixId, byte value)
    {
        return new KeyTravelLabelParam(param, matrixId, value);
    }

    /// <summary>
    /// Rebuilds everything derived from the device's travel data: the canvas checkboxes,
    /// _travelLabelParams, KeyBindingItems, _totalKeyCount and the ST counters. Every call in this
    /// page passes mode 0, and a mode outside 4–6 leaves the per-key travel byte buffer
    /// zero-filled.
    /// </summary>
    public void InitButtonInfo(DeviceBase device, byte mode, byte[] travelData)
    {
        IKeyboard kDevice = device as IKeyboard;
        if (kDevice != null && _hyKeyboard != null)
        {
            // Converts the device's key buttons into label parameters that carry each key's
            // position, size, shape and caption.
            List<LabelParamBase> keyList = kDevice.KeyParamToKeyLabelParam(new List<KeyButtonParamBase>(device.ObscKeyButtons));
            _travelLabelParams = new List<KeyTravelLabelParam>();
            byte[] byte2 = new byte[128];
            // Modes 4 to 6 select one of three 128-byte pages of travelData, after one leading
            // byte. For example, mode 5 gives page_id 1 and copies bytes 129 to 256.
            if ((mode >= 4 && mode <= 6) && travelData != null)
            {
                int page_id = mode - 4;
                System.Buffer.BlockCopy(travelData, page_id * 128 + 1, byte2, 0, 128);
            }

            int keyCount = keyList.Count;
            this._totalKeyCount = keyCount;
            // Clearing the list raises a reset, so BindingNumber shows "0 / total" until keys are
            // added back below.
            KeyBindingItems.Clear();
            this.KeyBindingItems.CollectionChanged += KeyBindingItems_CollectionChanged;
            // Clearing the canvas drops all old checkboxes, including any that were moved to
            // cvSelected earlier and have since returned.
            cvButtons.Children.Clear();
            // If the device holds no travel entries yet, they are read once here so the indexing
            // by i below finds data.
            if (_hyKeyboard.TgTravelParam.TgTravelKeyParams.Count == 0)
            {
                _hyKeyboard.ReadTravelInformation();
            }

            for (int i = 0; i < keyCount; i++)
            {
                // The matrix id indexes into the 128-byte travel page.
                int matrixId = kDevice.GetMatrixId(keyList[i].KeyId);
                KeyTravelLabelParam param = KeyLabelToTravelLabel(keyList[i] as KeyLabelParam, matrixId, byte2[matrixId]);
                // Key ids 170, 171 and 172 get no checkbox and no binding entry, but they still
                // count in _totalKeyCount.
                if (param.KeyId == 170 || param.KeyId == 171 || param.KeyId == 172)
                {
                    continue;
                }

                // The travel entry is taken by the key's position i in keyList.
                param.TgKeyTravelParam = _hyKeyboard.TgTravelParam.TgTravelKeyParams[i];
                param._deviceBase = device;
                param.BindingType = _hyKeyboard.TgTravelParam.TgTravelKeyParams[i].FunctionId;
                // Only keys with a function other than None appear in the bound-key list.
                if (param.BindingType != HyKeyTravelFunctionIndex.None)
                {
                    this.KeyBindingItems.Add(new KeyBindingItemParamTg(param));
                }
                _travelLabelParams.Add(param);

                CheckBox chkb = new CheckBox();
                // Keys with a PathData outline use the shaped style; all others use the
                // rectangular style.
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
                // The Checked event drives selection. CheckBox_Click then either opens the
                // function menu or opens the editor.
                chkb.Checked += CheckBox_Click;
                chkb.MouseEnter += Chkb_MouseEnter;
                chkb.MouseLeave += Chkb_MouseLeave;

                // The canvas's ActualWidth and ActualHeight are read here. They are zero before
                // the first layout, which leaves the keys at their design positions.
                double height = this.cvButtons.ActualHeight;
                double width = this.cvButtons.ActualWidth;

                // When the canvas is larger than the 830 x 400 image, each key is shifted by half
                // the surplus. For example, a canvas 1030 wide gives diff = 200, so left =
                // param.Left + 100. A smaller canvas gives diff = 0.
                double diff = width - this.PRODUCT_IMAGE_WIDTH > 0 ? width - this.PRODUCT_IMAGE_WIDTH : 0;
                double left = param.Left + diff / 2;
                diff = height - PRODUCT_IMAGE_HEIGHT > 0 ? height - PRODUCT_IMAGE_HEIGHT : 0;

                double top = param.Top + diff / 2;

                Canvas.SetLeft(chkb, left);
                Canvas.SetTop(chkb, top);
                cvButtons.Children.Add(chkb);
            }

            // The four ST counters are reset to zero and then recounted from every key whose
            // binding is ST. STMode 0 to 3 goes to slot 0 to 3, and any other mode is not counted.
            this.ClearSettingSettingSOCDNums(((ISOCD)device).SettingSOCDNums);
            foreach (var item in _travelLabelParams)
            {
                if (item.BindingType == HyKeyTravelFunctionIndex.ST)
                {
                    if (item.TgKeyTravelParam.STMode == 0)
                    {
                        ((ISOCD)device).SettingSOCDNums[0]++;
                    }
                    else if (item.TgKeyTravelParam.STMode == 1)
                    {
                        ((ISOCD)device).SettingSOCDNums[1]++;
                    }
                    else if (item.TgKeyTravelParam.STMode == 2)
                    {
                        ((ISOCD)device).SettingSOCDNums[2]++;
                    }
                    else if (item.TgKeyTravelParam.STMode == 3)
                    {
                        ((ISOCD)device).SettingSOCDNums[3]++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Leaves the list with exactly four zero entries, one per ST mode, whatever it held before.
    /// </summary>
    public void ClearSettingSettingSOCDNums(List<int> SettingSOCDNums)
    {
        SettingSOCDNums.Clear();
        for (int i = 0; i < 4; i++)
        {
            SettingSOCDNums.Add(0);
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
    /// Handles a key checkbox becoming checked. The IsFocused check limits this to checks made by
    /// the user on a focused box. SetCheckBoxSelected also sets IsChecked, and that change does not
    /// reopen the menu.
    /// </summary>
    private void CheckBox_Click(object sender, RoutedEventArgs e)
    {
        CheckBox chkb = sender as CheckBox;
        if (chkb != null && chkb.IsFocused)
        {
            if (chkb.IsChecked == true)
            {
                SetCheckBoxSelected(chkb, true);
                KeyTravelLabelParam param = chkb.DataContext as KeyTravelLabelParam;
                // A key with no function gets the four- or five-button function menu. A key that
                // already has a function goes straight to the editor.
                if (param.TgKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None)
                {
                    // Places the menu under the key, centred on it. For example, a key at x = 100
                    // with width 40 and a menu 200 wide gives left = 100 + 20 - 100 = 20. The top
                    // sits 15 above the key's bottom edge.
                    Point pos = chkb.TranslatePoint(new Point(), this.gdKeyConfig);
                    double left = pos.X + chkb.Width / 2 - this.gdKeyConfigMenuFrame.Width / 2;
                    double top = pos.Y + chkb.Height - 15;
                    this.gdKeyConfigMenuFrame.Margin = new Thickness(left, top, 0, 0);
                    this.gdMask.Visibility = this.gdSelectedKey.Visibility = this.gdKeyConfigMenu.Visibility = Visibility.Visible;
                }
                else
                {
                    this.gdMask.Visibility = this.gdSelectedKey.Visibility = Visibility.Visible;
                    this.gdKeyConfigMenu.Visibility = Visibility.Hidden;

                    // Uses the four-argument editor constructor, passing the device as well.
                    frameBinding.Navigate(new PageKeyBindingTg(this, param, fm, _mainWindow));


                    AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);

                }
            }
        }
    }

    private void scvProduct_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
    }

    /// <summary>
    /// Handler for the row-height animation started by AnimationEffect.GridColumnHeightScale. It
    /// detaches itself so each run is handled once.
    /// </summary>
    public void GridColumnHeightScale_Completed(object sender, EventArgs e)
    {
        ClockGroup clockGroup = sender as ClockGroup;
        if (clockGroup != null)
        {
            clockGroup.Completed -= GridColumnHeightScale_Completed;
            // Reads the first child timeline of the clock group and writes its To value straight
            // into the animated RowDefinition. The row then keeps the end height after the clock
            // completes.
            GridLengthAnimation animation = (GridLengthAnimation)clockGroup.Children[0].Timeline;

            (Storyboard.GetTarget(animation) as RowDefinition).Height = animation.To;
        }
    }

    /// <summary>
    /// A click on the menu's backdrop closes the menu and cancels the pending selection.
    /// </summary>
    private void gdKeyConfigMenu_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        HideConfigMenu();
    }

    /// <summary>
    /// Returns the label parameter of the checkbox in cvSelected, or null when no key is selected.
    /// </summary>
    private KeyTravelLabelParam GetSelectedKeyTravelParam()
    {
        CheckBox chkb = GetSelectedCheckBox();
        if (chkb != null)
        {
            return chkb.DataContext as KeyTravelLabelParam;
        }
        return null;
    }

    /// <summary>
    /// Selection is held by moving a checkbox into cvSelected, so the first child there is the
    /// selected key.
    /// </summary>
    private CheckBox GetSelectedCheckBox()
    {
        CheckBox chkb = null;
        if (cvSelected.Children.Count > 0)
        {
            chkb = cvSelected.Children[0] as CheckBox;
        }

        return chkb;
    }

    /// <summary>
    /// Moves a checkbox between the key canvas and the selected-key canvas, and sets its check
    /// state to match.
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
                // Deselecting clears all of cvSelected and returns this box to the end of
                // cvButtons. Canvas positions are stored on the box itself, so it stays in place
                // on screen.
                cvSelected.Children.Clear();
                cvButtons.Children.Add(chkb);
            }
        }
    }

    /// <summary>
    /// Closes the masks and menu and shrinks the editor row to 0.
    /// </summary>
    public void HideConfigMenu()
    {

        gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Hidden;
        CheckBox chkb = GetSelectedCheckBox();
        if (chkb != null)
        {
            KeyTravelLabelParam param = chkb.DataContext as KeyTravelLabelParam;
            // Resets the displayed binding type to what the device holds. This undoes the type
            // chosen as a preview by the btnDks, btnMt, btnTgl, btnMacro or btnST handlers.
            param.BindingType = param.TgKeyTravelParam.FunctionId;
            SetCheckBoxSelected(chkb, false);
        }
        AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0, 200, GridColumnHeightScale_Completed);
    }

    /// <summary>
    /// Called by the editor page to save a travel binding. It first resets the key's normal
    /// function to the profile default, then writes the travel function for DKS, MT, TGL or ST.
    /// </summary>
    public void SaveKeyBindingConfig(TgTravelKeyParam param)
    {
        SetDefaultKeyFunction(param);
        bool isSave = false;
        // Macro reaches no write here, so isSave stays false and the menu is closed through
        // HideConfigMenu.
        if (param.FunctionId == HyKeyTravelFunctionIndex.DKS)
        {
            isSave = _hyKeyboard.SetKeyMAFunction(param);

            // Once the write succeeds, this updates the matching preset tick. The tick is set only
            // when the manual DKS setup equals that preset.
            if (isSave)
            {
                CheckDKSAddInfo(param.KeyId, param);
            }
        }
        else if (param.FunctionId == HyKeyTravelFunctionIndex.MT)
        {
            isSave = _hyKeyboard.SetKeyMAFunction(param);
        }
        else if (param.FunctionId == HyKeyTravelFunctionIndex.TGL)
        {
            isSave = _hyKeyboard.SetKeyMAFunction(param);
        }
        else if (param.FunctionId == HyKeyTravelFunctionIndex.Macro)
        {
        }
        else if (param.FunctionId == HyKeyTravelFunctionIndex.ST)
        {
            isSave = _hyKeyboard.SetKeyMAFunction(param);
        }


        // After a successful write, the selected key's label, the keyboard's shared
        // TgTravelKeyParams entry and the bound list are all updated to the saved parameter.
        if (isSave)
        {
            CheckBox chkb = GetSelectedCheckBox();
            if (chkb != null)
            {
                KeyTravelLabelParam KeyTravelLabelParam = chkb.DataContext as KeyTravelLabelParam;
                // A key that had no function gets a new list entry. A key that already had one has
                // its existing entry replaced by KeyId, so there is no duplicate.
                if (KeyTravelLabelParam.TgKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None)
                {
                    KeyTravelLabelParam.TgKeyTravelParam = param;
                    // The shared entry is indexed by the label's ID, not by its KeyId.
                    _hyKeyboard.TgTravelParam.TgTravelKeyParams[KeyTravelLabelParam.ID] = param;
                    KeyBindingItems.Add(new KeyBindingItemParamTg(KeyTravelLabelParam));
                }
                else
                {
                    KeyTravelLabelParam.TgKeyTravelParam = param;
                    _hyKeyboard.TgTravelParam.TgTravelKeyParams[KeyTravelLabelParam.ID] = param;
                    for (int i = 0; i < KeyBindingItems.Count; i++)
                    {
                        if (KeyBindingItems[i].KeyId == KeyTravelLabelParam.KeyId)
                        {
                            KeyBindingItems[i] = new KeyBindingItemParamTg(KeyTravelLabelParam);
                            break;
                        }
                    }
                }

                SetCheckBoxSelected(chkb, false);
            }
        }
        else
        {
            // A failed or skipped write restores the preview binding type and deselects the key.
            HideConfigMenu();
        }
        // Whichever branch ran, the masks close and the editor row shrinks to 0.
        gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Hidden;

        AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0, 200, GridColumnHeightScale_Completed);
    }

    /// <summary>
    /// Resets a key's normal button function to the profile default before a travel function is
    /// bound to it. It writes to the device only when the current function differs from the
    /// default. If no key button has the param's KeyId, nothing happens.
    /// </summary>
    public void SetDefaultKeyFunction(TgTravelKeyParam param)
    {

        int KeyDataIndex = -1;
        // oldParam gets a copy of the current key button, so it can be compared with the default.
        KeyButtonParamBase oldParam = new KeyButtonParamBase(fm);
        foreach (KeyButtonParamBase item in _hyKeyboard.ObscKeyButtons)
        {
            if (item.KeyId == param.KeyId)
            {
                KeyDataIndex = item.ID;
                oldParam.Copy(item);
                break;
            }
        }

        if (KeyDataIndex != -1)
        {
            KeyButtonParamBase newParam = new KeyButtonParamBase(fm);
            // Looks up the profile default by the button's ID and builds the replacement KeyParam
            // from it.
            ProfileKeyButtonParam profileKeyButtonParam = fm.ProfileDefalut.GetDefaultKeyButtonParam(KeyDataIndex);
            newParam = new KeyParam(KeyDataIndex, profileKeyButtonParam.KeyId, profileKeyButtonParam.FunctionId, profileKeyButtonParam.Data, fm);

            // The device write runs only when the default differs from the current function. Only
            // after that write succeeds is the matching entry in ObscKeyButtons replaced.
            if (oldParam != null && !newParam.Compare(oldParam) && fm.SetKeyButtonFunction(newParam))
            {
                for (int i = 0; i < _hyKeyboard.ObscKeyButtons.Count; i++)
                {
                    if (_hyKeyboard.ObscKeyButtons[i].KeyId == param.KeyId)
                    {
                        _hyKeyboard.ObscKeyButtons[i] = newParam;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called by the editor page to remove the selected key's travel binding, after a yes/no
    /// confirmation.
    /// </summary>
    public void DeleteKeyBindingConfig(TgTravelKeyParam param)
    {
        MsgBoxDlg msgBoxDlg = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.Tip), LangLibrary.Language.GetText(LangKey.Tip_DeleteKeyInfo), (int)MsgButton.YesNo);
        msgBoxDlg.ShowInTaskbar = false;
        msgBoxDlg.Owner = _mainWindow;
        bool? result = msgBoxDlg.ShowDialog();

        if (result == true)
        {
            TgTravelKeyParam tgKeyTravelParam = param;
            // Setting FunctionId to None and writing it clears the binding on the device.
            tgKeyTravelParam.FunctionId = HyKeyTravelFunctionIndex.None;
            bool isSave = _hyKeyboard.SetKeyMAFunction(tgKeyTravelParam);
            // The page state changes only after the device reports success.
            if (isSave)
            {
                CheckBox chkb = GetSelectedCheckBox();
                if (chkb != null)
                {
                    KeyTravelLabelParam KeyTravelLabelParam = chkb.DataContext as KeyTravelLabelParam;
                    if (KeyTravelLabelParam != null)
                    {
                        KeyTravelLabelParam.BindingType = HyKeyTravelFunctionIndex.None;
                        // Clears the function on the shared entry by index.
                        _hyKeyboard.TgTravelParam.TgTravelKeyParams[KeyTravelLabelParam.ID].FunctionId = HyKeyTravelFunctionIndex.None;

                        // Keyboards that implement IRTSOCDCoexist also carry IsRTSOCD and
                        // TgFunctionIndex, which are copied into the shared entry from the
                        // parameter just written.
                        if (_hyKeyboard is IRTSOCDCoexist)
                        {
                            _hyKeyboard.TgTravelParam.TgTravelKeyParams[KeyTravelLabelParam.ID].IsRTSOCD = tgKeyTravelParam.IsRTSOCD;
                            _hyKeyboard.TgTravelParam.TgTravelKeyParams[KeyTravelLabelParam.ID].TgFunctionIndex = tgKeyTravelParam.TgFunctionIndex;
                        }
                        foreach (KeyBindingItemParamTg item in KeyBindingItems)
                        {
                            if (item.KeyId == KeyTravelLabelParam.KeyId)
                            {
                                // The break right after Remove keeps the foreach from stepping
                                // through the changed collection.
                                KeyBindingItems.Remove(item);
                                CheckDeleteInfo(KeyTravelLabelParam.TgKeyTravelParam.KeyId, false);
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
    /// Marks the selected key's binding type as DKS for the editor to show, hides the menu, opens
    /// the editor and expands its row. The MT, TGL and macro handlers below follow the same steps
    /// with their own type.
    /// </summary>
    private void btnDks_Click(object sender, RoutedEventArgs e)
    {
        KeyTravelLabelParam selectedKey = GetSelectedKeyTravelParam();
        if (selectedKey != null)
        {
            selectedKey.BindingType = HyKeyTravelFunctionIndex.DKS;
        }
        this.gdKeyConfigMenu.Visibility = Visibility.Hidden;
        // The three-argument editor constructor does not get the device. btnST_Click uses the
        // four-argument constructor instead.
        frameBinding.Navigate(new PageKeyBindingTg(this, selectedKey, _mainWindow));
        AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);

    }

    private void btnMt_Click(object sender, RoutedEventArgs e)
    {
        KeyTravelLabelParam selectedKey = GetSelectedKeyTravelParam();
        if (selectedKey != null)
        {
            selectedKey.BindingType = HyKeyTravelFunctionIndex.MT;
        }
        this.gdKeyConfigMenu.Visibility = Visibility.Hidden;
        frameBinding.Navigate(new PageKeyBindingTg(this, selectedKey, _mainWindow));
        AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
    }

    private void btnTgl_Click(object sender, RoutedEventArgs e)
    {
        KeyTravelLabelParam selectedKey = GetSelectedKeyTravelParam();
        if (selectedKey != null)
        {
            selectedKey.BindingType = HyKeyTravelFunctionIndex.TGL;
        }
        this.gdKeyConfigMenu.Visibility = Visibility.Hidden;
        frameBinding.Navigate(new PageKeyBindingTg(this, selectedKey, _mainWindow));
        AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
    }

    private void btnMacro_Click(object sender, RoutedEventArgs e)
    {
        KeyTravelLabelParam selectedKey = GetSelectedKeyTravelParam();
        if (selectedKey != null)
        {
            selectedKey.BindingType = HyKeyTravelFunctionIndex.Macro;
        }
        this.gdKeyConfigMenu.Visibility = Visibility.Hidden;
        frameBinding.Navigate(new PageKeyBindingTg(this, selectedKey, _mainWindow));
        AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
    }

    /// <summary>
    /// ST also gives the selected key a reference to the device and passes the device to the
    /// editor.
    /// </summary>
    private void btnST_Click(object sender, RoutedEventArgs e)
    {
        KeyTravelLabelParam selectedKey = GetSelectedKeyTravelParam();
        if (selectedKey != null)
        {
            selectedKey._deviceBase = fm;
            selectedKey.BindingType = HyKeyTravelFunctionIndex.ST;
        }
        this.gdKeyConfigMenu.Visibility = Visibility.Hidden;
        frameBinding.Navigate(new PageKeyBindingTg(this, selectedKey, fm, _mainWindow));
        AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], gdConfig.ActualHeight, 200, GridColumnHeightScale_Completed);
    }

    /// <summary>
    /// Scales the product grid from 1 to the given factor with an easing animation.
    /// </summary>
    public void Zoom(double scale)
    {
        AnimationEffect.ScaleEasingAnimationShow(gdProduct, 1, scale);
    }

    private void btnDeleteAll_Click(object sender, RoutedEventArgs e)
    {

        MsgBoxDlg msgBoxDlg = new MsgBoxDlg(LangLibrary.Language.GetText(LangKey.TravelTip0), LangLibrary.Language.GetText(LangKey.TravelTip1), (int)MsgButton.YesNo);
        msgBoxDlg.ShowInTaskbar = false;
        msgBoxDlg.Owner = _mainWindow;
        bool? result = msgBoxDlg.ShowDialog();
        if (result == true)
        {

        }
    }

    /// <summary>
    /// Shows the binding intro image: the _CN image for language id 0, the _EN image otherwise.
    /// </summary>
    private void btnTip_Click(object sender, RoutedEventArgs e)
    {
        WndImageNotice wnd;
        if (LangLibrary.Language.LangId == 0)
        {
            wnd = new WndImageNotice(Global.ASSEMBLY_RESOURCE("/Images/HyImg/Key_Binding_Intro_LanbeRio_CN.png"));
        }
        else
        {
            wnd = new WndImageNotice(Global.ASSEMBLY_RESOURCE("/Images/HyImg/Key_Binding_Intro_LanbeRio_EN.png"));
        }

        wnd.ShowInTaskbar = false;
        wnd.Owner = _mainWindow;
        wnd.ShowDialog();
    }

    /// <summary>
    /// Forwards a preset parameter to the editor page when that page is the one shown in
    /// frameBinding. Otherwise the call has no effect.
    /// </summary>
    public void SetDksPresetsParam(TgTravelKeyParam keyParam)
    {
        PageKeyBindingTg pageKeyBindTg = frameBinding.Content as PageKeyBindingTg;
        if (pageKeyBindTg != null)
        {
            pageKeyBindTg.SetDksPresetsParam(keyParam);
        }
    }
    /// <summary>
    /// Handler for the preset DKS page. Index 0 to 3 picks a preset key by usage id (26, 4, 22 or
    /// 7) and its entry in DksKeysList (2, 0, 3 or 1). The same two maps appear in CheckPresetDKS,
    /// CheckDeleteInfo and CheckDKSAddInfo. Every preset uses trigger conditions 15 and 16, which
    /// CompareDksParam also checks.
    /// </summary>
    public void DksPrsetChanged(int index, int flag)
    {
        var dksPreset = new DKSPresetsParam();
        TgTravelKeyParam tgKeyTravelParam = new TgTravelKeyParam();
        if (index == 0)
        {
            tgKeyTravelParam.KeyId = (byte)CharacterKey.GetKeyByUsageId(26).KeyId;
            tgKeyTravelParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
            tgKeyTravelParam.DKS_Key1 = (byte)CharacterKey.GetKeyByUsageId(dksPreset.DksKeysList[2].Key1).KeyId;
            tgKeyTravelParam.DKS_Key2 = (byte)CharacterKey.GetKeyByUsageId(dksPreset.DksKeysList[2].Key2).KeyId;
            tgKeyTravelParam.TriggerCondition1 = 15;
            tgKeyTravelParam.TriggerCondition2 = 16;
        }
        else if (index == 1)
        {
            tgKeyTravelParam.KeyId = (byte)CharacterKey.GetKeyByUsageId(4).KeyId;//4 A
            tgKeyTravelParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
            tgKeyTravelParam.DKS_Key1 = (byte)CharacterKey.GetKeyByUsageId(dksPreset.DksKeysList[0].Key1).KeyId;
            tgKeyTravelParam.DKS_Key2 = (byte)CharacterKey.GetKeyByUsageId(dksPreset.DksKeysList[0].Key2).KeyId;
            tgKeyTravelParam.TriggerCondition1 = 15;
            tgKeyTravelParam.TriggerCondition2 = 16;
        }
        else if (index == 2)
        {
            tgKeyTravelParam.KeyId = (byte)CharacterKey.GetKeyByUsageId(22).KeyId;//22 S
            tgKeyTravelParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
            tgKeyTravelParam.DKS_Key1 = (byte)CharacterKey.GetKeyByUsageId(dksPreset.DksKeysList[3].Key1).KeyId;
            tgKeyTravelParam.DKS_Key2 = (byte)CharacterKey.GetKeyByUsageId(dksPreset.DksKeysList[3].Key2).KeyId;
            tgKeyTravelParam.TriggerCondition1 = 15;
            tgKeyTravelParam.TriggerCondition2 = 16;
        }
        else if (index == 3)
        {
            tgKeyTravelParam.KeyId = (byte)CharacterKey.GetKeyByUsageId(7).KeyId;
            tgKeyTravelParam.FunctionId = HyKeyTravelFunctionIndex.DKS;
            tgKeyTravelParam.DKS_Key1 = (byte)CharacterKey.GetKeyByUsageId(dksPreset.DksKeysList[1].Key1).KeyId;
            tgKeyTravelParam.DKS_Key2 = (byte)CharacterKey.GetKeyByUsageId(dksPreset.DksKeysList[1].Key2).KeyId;
            tgKeyTravelParam.TriggerCondition1 = 15;
            tgKeyTravelParam.TriggerCondition2 = 16;
        }


        // Flag 1 applies the preset after resetting the key's normal function. Any other flag
        // removes the key's travel binding.
        if (flag == 1)
        {
            SetDefaultKeyFunction(tgKeyTravelParam);
            SavePresetDksConfig(tgKeyTravelParam);
        }
        else
        {
            DeletePresetDksConfig(tgKeyTravelParam);
        }


    }
    /// <summary>
    /// Writes a preset DKS binding and, on success, updates the matching canvas key. That key may
    /// have been unbound, or bound to another function that the preset replaces. Parameters whose
    /// function is not DKS are ignored.
    /// </summary>
    public void SavePresetDksConfig(TgTravelKeyParam param)
    {
        if (param.FunctionId == HyKeyTravelFunctionIndex.DKS)
        {
            byte[] data = new byte[13];
            bool isSave = _hyKeyboard.SetKeyMAFunction(param);
            if (isSave)
            {
                foreach (var chkBox in cvButtons.Children)
                {
                    KeyTravelLabelParam KeyTravelLabelParam = ((CheckBox)chkBox).DataContext as KeyTravelLabelParam;
                    if (KeyTravelLabelParam.TgKeyTravelParam.KeyId == param.KeyId)
                    {
                        // If the key held an ST binding, the count for its ST mode drops by one,
                        // since the binding becomes DKS.
                        if (KeyTravelLabelParam.BindingType == HyKeyTravelFunctionIndex.ST)
                        {
                            TGSTModeIndex stMode = (TGSTModeIndex)KeyTravelLabelParam.TgKeyTravelParam.STMode;

                            switch (stMode)
                            {
                                case TGSTModeIndex.SOCD:
                                    _hyKeyboard.SettingSOCDNums[0]--;
                                    break;
                                case TGSTModeIndex.OPPOSITECLEARLEFT:
                                    _hyKeyboard.SettingSOCDNums[1]--;
                                    break;
                                case TGSTModeIndex.OPPOSITECLEARRIGHT:
                                    _hyKeyboard.SettingSOCDNums[2]--;
                                    break;
                                case TGSTModeIndex.SOCDKEYLAST:
                                    _hyKeyboard.SettingSOCDNums[3]--;
                                    break;
                            }
                        }
                        KeyTravelLabelParam.BindingType = HyKeyTravelFunctionIndex.DKS;
                        // As in SaveKeyBindingConfig, a key with no earlier function gets a new
                        // list entry and any other key has its entry replaced.
                        if (KeyTravelLabelParam.TgKeyTravelParam.FunctionId == HyKeyTravelFunctionIndex.None)
                        {
                            KeyTravelLabelParam.TgKeyTravelParam = param;
                            _hyKeyboard.TgTravelParam.TgTravelKeyParams[KeyTravelLabelParam.ID] = param;
                            KeyBindingItems.Add(new KeyBindingItemParamTg(KeyTravelLabelParam));
                        }
                        else
                        {
                            KeyTravelLabelParam.TgKeyTravelParam = param;
                            _hyKeyboard.TgTravelParam.TgTravelKeyParams[KeyTravelLabelParam.ID] = param;
                            for (int i = 0; i < KeyBindingItems.Count; i++)
                            {
                                if (KeyBindingItems[i].KeyId == KeyTravelLabelParam.KeyId)
                                {
                                    KeyBindingItems[i] = new KeyBindingItemParamTg(KeyTravelLabelParam);
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Hidden;

            AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0, 200, GridColumnHeightScale_Completed);
        }
    }

    /// <summary>
    /// Clears a preset key's travel binding on the device. On success, the matching key's binding
    /// type and shared entry are set to None and its list entry is removed.
    /// </summary>
    public void DeletePresetDksConfig(TgTravelKeyParam param)
    {
        TgTravelKeyParam tgKeyTravelParam = param;
        tgKeyTravelParam.FunctionId = HyKeyTravelFunctionIndex.None;
        bool isSave = _hyKeyboard.SetKeyMAFunction(tgKeyTravelParam);
        if (isSave)
        {
            foreach (var chkBox in cvButtons.Children)
            {
                KeyTravelLabelParam KeyTravelLabelParam = ((CheckBox)chkBox).DataContext as KeyTravelLabelParam;
                if (KeyTravelLabelParam.TgKeyTravelParam.KeyId == param.KeyId)
                {
                    KeyTravelLabelParam.BindingType = HyKeyTravelFunctionIndex.None;
                    _hyKeyboard.TgTravelParam.TgTravelKeyParams[KeyTravelLabelParam.ID].FunctionId = HyKeyTravelFunctionIndex.None;
                    for (int i = 0; i < KeyBindingItems.Count; i++)
                    {
                        if (KeyBindingItems[i].KeyId == KeyTravelLabelParam.KeyId)
                        {
                            // The for loop stops right after the removal, so later indexes are
                            // never read.
                            KeyBindingItems.Remove(KeyBindingItems[i]);
                            break;
                        }
                    }
                }
            }
        }

        gdMask.Visibility = gdSelectedKey.Visibility = gdKeyConfigMenu.Visibility = Visibility.Hidden;

        AnimationEffect.GridColumnHeightScale(gdKeyConfig.RowDefinitions[1], 0, 200, GridColumnHeightScale_Completed);

    }

    /// <summary>
    /// Recomputes the four preset ticks from the device's travel data. Each tick is first cleared.
    /// A tick is set again only for a DKS-bound preset key whose keys and triggers equal its
    /// preset.
    /// </summary>
    public void CheckPresetDKS()
    {
        var dksPreset = new DKSPresetsParam();
        _PresetDksPage.ClearButtonStatus(false);
        dksPreset.SetTheme(ThemeColorIndex.Dark);
        // Scans every shared travel entry, whether or not it has a canvas checkbox.
        for (int i = 0; i < _hyKeyboard.TgTravelParam.TgTravelKeyParams.Count; i++)
        {
            if (_hyKeyboard.TgTravelParam.TgTravelKeyParams[i].FunctionId == HyKeyTravelFunctionIndex.DKS)
            {
                int temKeyIndex = -1;
                int dksIndex = -1;
                // Maps the key to its preset slot (temKeyIndex) and its DksKeysList entry
                // (dksIndex), using the same pairs as DksPrsetChanged.
                if (_hyKeyboard.TgTravelParam.TgTravelKeyParams[i].KeyId == (byte)CharacterKey.GetKeyByUsageId(26).KeyId)
                {
                    temKeyIndex = 0;
                    dksIndex = 2;
                }
                else if (_hyKeyboard.TgTravelParam.TgTravelKeyParams[i].KeyId == (byte)CharacterKey.GetKeyByUsageId(4).KeyId)
                {
                    temKeyIndex = 1;
                    dksIndex = 0;
                }
                else if (_hyKeyboard.TgTravelParam.TgTravelKeyParams[i].KeyId == (byte)CharacterKey.GetKeyByUsageId(22).KeyId)
                {
                    temKeyIndex = 2;
                    dksIndex = 3;
                }
                else if (_hyKeyboard.TgTravelParam.TgTravelKeyParams[i].KeyId == (byte)CharacterKey.GetKeyByUsageId(7).KeyId)
                {
                    temKeyIndex = 3;
                    dksIndex = 1;
                }

                // DKS bindings on keys other than the four preset keys do not affect any tick.
                if (temKeyIndex != -1)
                {
                    var flag = CompareDksParam(dksPreset.DksKeysList[dksIndex], _hyKeyboard.TgTravelParam.TgTravelKeyParams[i]);
                    _PresetDksPage.SetCheckBoxFlag(temKeyIndex, flag);
                }
            }
        }
    }
    /// <summary>
    /// True only when both DKS keys map to the preset's keys and the triggers are 15 and 16. These
    /// are the values DksPrsetChanged writes.
    /// </summary>
    private Boolean CompareDksParam(DKSPresetsParam paramDks, TgTravelKeyParam paramKey)
    {
        if ((byte)CharacterKey.GetKeyByUsageId(paramDks.Key1).KeyId == paramKey.DKS_Key1
            && (byte)CharacterKey.GetKeyByUsageId(paramDks.Key2).KeyId == paramKey.DKS_Key2
            && 15 == paramKey.TriggerCondition1
            && 16 == paramKey.TriggerCondition2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Clears the preset tick when a deleted key is one of the four preset keys. Any other KeyId
    /// leaves the ticks unchanged.
    /// </summary>
    public void CheckDeleteInfo(int KeyId, bool flag)
    {
        int temKeyIndex = -1;
        if (KeyId == (byte)CharacterKey.GetKeyByUsageId(26).KeyId)
        {
            temKeyIndex = 0;
        }
        else if (KeyId == (byte)CharacterKey.GetKeyByUsageId(4).KeyId)
        {
            temKeyIndex = 1;
        }
        else if (KeyId == (byte)CharacterKey.GetKeyByUsageId(22).KeyId)
        {
            temKeyIndex = 2;
        }
        else if (KeyId == (byte)CharacterKey.GetKeyByUsageId(7).KeyId)
        {
            temKeyIndex = 3;
        }

        if (temKeyIndex != -1)
        {
            _PresetDksPage.SetCheckBoxUnCheck(temKeyIndex);
        }
    }
    /// <summary>
    /// Sets or clears one preset key's tick after a manual DKS save, depending on whether the saved
    /// parameter matches that preset. Keys outside the four presets are ignored.
    /// </summary>
    public void CheckDKSAddInfo(int KeyId, TgTravelKeyParam param)
    {
        int temKeyIndex = -1;
        int dksIndex = -1;
        if (KeyId == (byte)CharacterKey.GetKeyByUsageId(26).KeyId)
        {
            temKeyIndex = 0;
            dksIndex = 2;
        }
        else if (KeyId == (byte)CharacterKey.GetKeyByUsageId(4).KeyId)
        {
            temKeyIndex = 1;
            dksIndex = 0;
        }
        else if (KeyId == (byte)CharacterKey.GetKeyByUsageId(22).KeyId)
        {
            temKeyIndex = 2;
            dksIndex = 3;
        }
        else if (KeyId == (byte)CharacterKey.GetKeyByUsageId(7).KeyId)
        {
            temKeyIndex = 3;
            dksIndex = 1;
        }

        if (temKeyIndex != -1)
        {
            var dksPreset = new DKSPresetsParam();
            var flag = CompareDksParam(dksPreset.DksKeysList[dksIndex], param);
            _PresetDksPage.SetCheckBoxFlag(temKeyIndex, flag);
        }
    }

    /// <summary>
    /// Subclass of KeyTravelLabelParam that adds only a parameterless constructor.
    /// </summary>
    public class AdvanceKeyLabelParam : KeyTravelLabelParam
    {
        public AdvanceKeyLabelParam()
        {
        }
    }
}
