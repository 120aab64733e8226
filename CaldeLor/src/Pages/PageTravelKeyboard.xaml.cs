/*
 * Builds the key-travel keyboard page: for the selected function it fills the canvas cvButtons
 * with one CheckBox per key from the device's ListTravelParams, placed over the product image.
 * Performance and RecommendCfg keys carry a KeyParam and feed the parent page's
 * SelectKeyKeyParams. AxialBody keys feed SelectAxisKeys and read or write switch types in 20-key
 * batches through IMultiAxisAdjust. KeyCalibration keys are disabled and only recolored as
 * calibration reports arrive. Static events are subscribed on Loaded and removed on Unloaded, so
 * their handlers run only while the page is loaded. Changing SelIndex, switching language or
 * calling RefreshKeyBoard rebuilds the whole canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CaldeLor.Dialogs;
using BelteTor;
using LangLibrary;
using ToolLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageTravelKeyboard.xaml 的交互逻辑
    /// </summary>
    public partial class PageTravelKeyboard : PageTravelBase
    {
        /// <summary>
        /// Size the product image is fixed to, and the size the key Left/Top values assume. Any
        /// extra canvas width or height is split evenly to centre the keys. Example: a canvas 1030
        /// wide leaves 200 spare, so every key moves 100 to the right; a canvas narrower than 830
        /// adds nothing.
        /// </summary>
        double PRODUCT_IMAGE_WIDTH = 830;
        double PRODUCT_IMAGE_HEIGHT = 400;
        /// <summary>
        /// Parent travel page that owns the shared selection. This page fills and clears its
        /// SelectKeyKeyParams, toggles its IsMauslSelect flag around bulk selection and calls its
        /// TravelReset callback after the reset dialog.
        /// </summary>
        PageTravelBase _pageTravel;
        /// <summary>
        /// Starts at None, so the constructor's first SelIndex assignment triggers a build for any
        /// other mode; passing None builds nothing until a later change.
        /// </summary>
        PageTravelBase.SelectFunctionIndex _selIndex = PageTravelBase.SelectFunctionIndex.None;
        /// <summary>
        /// Per-key calibration state for HyOHID keyboards, rebuilt by InitCalibration with one
        /// entry per checkbox. AnysisCalibrationData uses each entry's Row and Col as an array
        /// index and bit position.
        /// </summary>
        public List<PageTravelBase.TravelCaliInformation> TravelCaliInfors;
        /// <summary>
        /// Per-key calibration flags for Tg keyboards, rebuilt by InitCalibration;
        /// TgTravelDataAnalysis sets CalibrationFlag to 1 and ClearCalibrationUI sets it back to 0.
        /// </summary>
        public List<PageTravelBase.TgTravelCalibration> TgTravelCaliInfors;//16轴校准信息
        /// <summary>
        /// One entry per key, in the same order as the checkboxes, built by InitAxisBody.
        /// GetAxisInformation fills AxisType from the device, and SetAxisInformation updates it
        /// after a successful write.
        /// </summary>
        public List<PageTravelBase.AxisKeyParam> AxisKeyParams;//按键主体信息
        /// <summary>
        /// Key ids of the checked keys in AxialBody mode, in the order they were checked.
        /// AxisChkb_Checked adds, AxisChkb_Unchecked removes, and a successful type change leaves
        /// it empty.
        /// </summary>
        public List<byte> SelectAxisKeys;//选中按键信息

        /// <summary>
        /// InitPage runs first so the product image and margins are in place; assigning SelIndex
        /// then builds the checkboxes for index through the property setter.
        /// </summary>
        public PageTravelKeyboard(DeviceBase device, PageTravelBase pageTravel, PageTravelBase.SelectFunctionIndex index)
        {
            // InitializeComponent creates imgProduct, cvButtons and the other named elements, so
            // it has to run before InitPage touches them.
            InitializeComponent();
            Device = device;
            _pageTravel = pageTravel;
            InitPage(device);

            // The canvas has not been laid out yet here, so ActualWidth and ActualHeight are 0 and
            // this first build gets no centring offset. The rebuild from LanguageChanged on Loaded
            // places the keys with the real canvas size.
            SelIndex = index;
            this.Loaded += PageTravelKeyboard_Loaded;
            // A page-wide PreviewMouseMove restores hit testing on all keys once the left button
            // is up. This ends a drag selection even when the button was released outside
            // imgProduct.
            this.PreviewMouseMove += PageTravelKeyboard_PreviewMouseMove;
            this.Unloaded += PageTravelKeyboard_Unloaded;
        }
        /// <summary>
        /// 当前选择按钮
        /// </summary>
        public PageTravelBase.SelectFunctionIndex SelIndex
        {
            get
            {
                return _selIndex;
            }
            set
            {
                // Assigning the current value again does nothing; RefreshKeyBoard rebuilds without
                // changing the mode.
                if (_selIndex != value)
                {
                    _selIndex = value;
                    // Rebuilds every checkbox for the new mode. For None the existing checkboxes
                    // are left on the canvas.
                    InitButtonInfo(Device, value);
                }
            }
        }
        /// <summary>
        /// 页面加载函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageTravelKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            // Calling the handler once here builds the keys after load, when cvButtons has a real
            // size, and applies the button widths and margins for the current language.
            LanguageChanged();                                      //初始加载语言切换
            // A new delegate object is created here and again in Unloaded. The removal still
            // matches, because delegates compare equal by target and method.
            Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);//语言切换

            // Each subscription is paired with a removal in PageTravelKeyboard_Unloaded. A page
            // that is loaded again subscribes again, and the pairing keeps handlers from stacking
            // up on the static events.
            PageTravelBase.HyOHIDCalibrationDataChanged += HyOHIDCalibrationDataChange;//海优校准切换
            MainWindow.TgTravelCalibrationInput += TgTravelCalibrationDataInput;//TG校准切换
            MainWindow.ClearTravelCalibrationColor += ClearCalibrationUI;//清空TG校准UI
            PageTravelBase.AxisTypeSelectChanged += AxisTypeSelectChange;//按键类型切换
        }
        /// <summary>
        /// 页面关闭函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PageTravelKeyboard_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);//语言切换

            PageTravelBase.HyOHIDCalibrationDataChanged -= HyOHIDCalibrationDataChange;//海优校准切换
            MainWindow.TgTravelCalibrationInput -= TgTravelCalibrationDataInput;//TG校准切换
            MainWindow.ClearTravelCalibrationColor -= ClearCalibrationUI;//清空TG校准UI
            PageTravelBase.AxisTypeSelectChanged -= AxisTypeSelectChange;
        }
        /// <summary>
        /// 语言切换函数
        /// </summary>
        public void LanguageChanged()
        {
            // Rebuilds the checkboxes of the current mode before the layout is adjusted; with
            // SelIndex None nothing is built.
            InitButtonInfo(Device, SelIndex);//刷新切换
            // Reset-all is shown only for Tg keyboards; btnResetAll_Click resets only devices that
            // implement one of the three Tg travel interfaces.
            if (Device is TgKeyboard)
            {
                btnResetAll.Visibility = Visibility.Visible;
            }
            else
            {
                btnResetAll.Visibility = Visibility.Hidden;
            }
            // German and French get wider selection buttons (80 instead of 60) and different left
            // margins for the tips and the reset button. A device margin equal to a zero Thickness
            // means the device set none, and fixed defaults are used instead.
            if (LangLibrary.Language.LangId == LanguageIndex.German || LangLibrary.Language.LangId == LanguageIndex.French)
            {
                btnUnSelect.Width = btnCancelSelect.Width = btnSelectAll.Width = 80;
                // Example: without a device tips margin the left offset is 85 here against 110 in
                // other languages. With a device margin, 65 is used whatever that margin's own
                // value is.
                if (Device.RtSelectTipsMargin == new Thickness(0))
                {
                    spSelectTips.Margin = new Thickness(85, -3, 0, 0);
                    btnResetAll.Margin = new Thickness(85, 0, 0, 0);
                }
                else
                {
                    spSelectTips.Margin = new Thickness(65, -3, 0, 0);
                    btnResetAll.Margin = new Thickness(65, 0, 0, 0);
                }

                // The selection area sits 50 above the device's product margin, or at top -50 when
                // the device has none. Other languages use -70 in the no-margin case.
                if (Device.RTProductMargin == new Thickness(0))
                    spSelectArea.Margin = new Thickness(0, -50, 0, 0);
                else
                    spSelectArea.Margin = new Thickness(Device.RTProductMargin.Left, Device.RTProductMargin.Top - 50, Device.RTProductMargin.Right, Device.RTProductMargin.Bottom);
            }
            else
            {
                btnUnSelect.Width = btnCancelSelect.Width = btnSelectAll.Width = 60;
                if (Device.RtSelectTipsMargin == new Thickness(0))
                {
                    spSelectTips.Margin = new Thickness(110, -3, 0, 0);
                    btnResetAll.Margin = new Thickness(110, 0, 0, 0);
                }
                else
                {
                    spSelectTips.Margin = Device.RtSelectTipsMargin;
                    btnResetAll.Margin = new Thickness(Device.RtSelectTipsMargin.Left, 0, 0, 0);
                }
                if (Device.RTProductMargin == new Thickness(0))
                    spSelectArea.Margin = new Thickness(0, -70, 0, 0);
                else
                {
                    // Outside German and French a device product margin is likewise moved up by
                    // 50.
                    Thickness th = new Thickness(Device.RTProductMargin.Left, Device.RTProductMargin.Top - 50, Device.RTProductMargin.Right, Device.RTProductMargin.Bottom);
                    spSelectArea.Margin = th;
                }
            }
        }

        /// <summary>
        /// 初始化页面
        /// </summary>
        /// <param name="device"></param>
        public void InitPage(DeviceBase device)
        {
            // Fixes the image to PRODUCT_IMAGE_WIDTH by PRODUCT_IMAGE_HEIGHT, the size the key
            // offsets in the build methods are measured against.
            imgProduct.Width = PRODUCT_IMAGE_WIDTH;
            imgProduct.Height = PRODUCT_IMAGE_HEIGHT;
            // The travel image comes from the device's ImgTravel. InitCalibration and InitAxisBody
            // replace this source with the device's ProductImage.
            if (device is HyOHIDDevice)
            {
                HyOHIDKeyboard de = device as HyOHIDKeyboard;
                imgProduct.Source = de.ImgTravel;
            }
            else if (device is TgDeviceBase)
            {
                TgDeviceBase tgDevice = device as TgDeviceBase;
                imgProduct.Source = tgDevice.ImgTravel;
            }
            // A zero Thickness stands for no device-specific margin, and the XAML margin is kept.
            if (device.RTProductMargin != new Thickness(0))
            {
                spSelectArea.Margin = device.RTProductMargin;
            }
            if (device.RtSelectTipsMargin != new Thickness(0))
            {
                spSelectTips.Margin = device.RtSelectTipsMargin;
                btnResetAll.Margin = new Thickness(device.RtSelectTipsMargin.Left, 0, 0, 0);
                // Widens the tips text by however far the device margin is left of the default
                // 110. Example: a Left of 70 adds 40 to the width; a Left above 110 makes it
                // narrower.
                tbkSelect.Width += 110 - spSelectTips.Margin.Left;
            }
        }
        /// <summary>
        /// 初始化按键
        /// </summary>
        /// <param name="device"></param>
        /// <param name="index"></param>
        public void InitButtonInfo<T>(T device, SelectFunctionIndex index)
        {
            // None builds nothing and keeps the current checkboxes. RecommendCfg uses the same key
            // build as Performance.
            switch (index)
            {
                case PageTravelBase.SelectFunctionIndex.None:
                    break;
                case PageTravelBase.SelectFunctionIndex.Performance:
                    InitPerformance(device as DeviceBase);
                    break;
                case PageTravelBase.SelectFunctionIndex.AxialBody:
                    // The order matters: InitAxisBody creates the checkboxes and AxisKeyParams,
                    // GetAxisInformation asks the device for each key's axis type, and
                    // AnalysisAxisInformation colors the checkboxes from those types.
                    InitAxisBody(device as DeviceBase);
                    GetAxisInformation(AxisKeyParams);
                    AnalysisAxisInformation(AxisKeyParams);
                    break;
                case PageTravelBase.SelectFunctionIndex.KeyCalibration:
                    InitCalibration(device as DeviceBase);
                    break;
                case PageTravelBase.SelectFunctionIndex.RecommendCfg:
                    InitPerformance(device as DeviceBase);
                    break;
            }
        }
        /// <summary>
        /// 初始化详情页面
        /// </summary>
        /// <param name="device"></param>
        public void InitPerformance<T>(T device)
        {
            // Shows the select-all, invert and clear buttons, which InitCalibration hides.
            spSelectArea.Visibility = Visibility.Visible;
            // i is declared outside the loops because the First lambdas below capture it. Each
            // lambda runs inside First before i moves on, so it always sees the current key.
            DeviceBase dev = device as DeviceBase; int i;
            if (dev is HyOHIDDevice)
            {
                HyOHIDKeyboard wrDevice = device as HyOHIDKeyboard;
                if (wrDevice != null)
                {
                    // When the device holds fewer key params than there are keys in
                    // ObscKeyButtons, the layout is read again before the label params are built.
                    if (wrDevice.HyKeyParams.Count < wrDevice.ObscKeyButtons.Count)
                    {
                        wrDevice.ReadLayoutInfo(ref wrDevice.HyKeyParams);
                    }
                    // ListTravelParams is rebuilt from the device on every call, so the checkboxes
                    // show its current travel settings.
                    dev.ListTravelParams = wrDevice.KeyTravelToLabelParam();
                    // Clearing removes the previous checkboxes together with their event handlers
                    // before the new set is added.
                    cvButtons.Children.Clear();
                    int count = dev.ListTravelParams.Count;
                    for (i = 0; i < count; i++)
                    {
                        CheckBox chkb = new CheckBox();
                        if (wrDevice.HyKeyParams == null || wrDevice.HyKeyParams.Count == 0)
                        {
                            wrDevice.ReadLayoutInfo(ref wrDevice.HyKeyParams);
                        }
                        HyKeyParam param = null;
                        // First throws InvalidOperationException when no HyKeyParams entry has
                        // this key id.
                        if (i <= wrDevice.HyKeyParams.Count)
                        {
                            param = wrDevice.HyKeyParams.First(p =>
                            {
                                return p.KeyId == (byte)dev.ListTravelParams[i].KeyId;
                            });
                        }
                        if (param != null)
                        {
                            // Keys bound to a DKS, MT, TGL, Macro or ST function use the bound
                            // style with a function icon path in Tag. They get no Checked handlers
                            // and no DataContext, so they never enter SelectKeyKeyParams.
                            if (param.FunctionId == HyKeyTravelFunctionIndex.DKS || param.FunctionId == HyKeyTravelFunctionIndex.MT
                                || param.FunctionId == HyKeyTravelFunctionIndex.TGL
                                || param.FunctionId == HyKeyTravelFunctionIndex.Macro
                                || param.FunctionId == HyKeyTravelFunctionIndex.ST)
                            {
                                chkb.Style = (Style)FindResource("VirtualKeyStyle_Binded");
                                wrDevice.KeyUsageIdToKeyId((short)dev.ListTravelParams[i].KeyId);
                                if (param.FunctionId == HyKeyTravelFunctionIndex.DKS)
                                {
                                    chkb.Tag = "/Images/KeyTravel/Dks_Purple.png";
                                }
                                else if (param.FunctionId == HyKeyTravelFunctionIndex.MT)
                                {
                                    chkb.Tag = "/Images/KeyTravel/Mt_Purple.png";
                                }
                                else if (param.FunctionId == HyKeyTravelFunctionIndex.TGL)
                                {
                                    chkb.Tag = "/Images/KeyTravel/Tgl_Purple.png";
                                }
                                else if (param.FunctionId == HyKeyTravelFunctionIndex.Macro)
                                {
                                    chkb.Tag = "/Images/KeyTravel/Macro_Purple.png";
                                }
                                else if (param.FunctionId == HyKeyTravelFunctionIndex.ST)
                                {
                                    chkb.Tag = "/Images/KeyTravel/ST_Purple.png";
                                }
                                // Placement is the key's layout Left/Top plus half of any canvas
                                // space beyond the image size. Example: a 1030 by 500 canvas adds
                                // 100 to Left and 50 to Top; a canvas smaller than the image adds
                                // nothing.
                                chkb.Width = dev.ListTravelParams[i].Width;
                                chkb.Height = dev.ListTravelParams[i].Height;
                                double cavW = cvButtons.ActualWidth;
                                double cavH = cvButtons.ActualHeight;
                                double x = (cavW - PRODUCT_IMAGE_WIDTH) > 0 ? (cavW - PRODUCT_IMAGE_WIDTH) : 0;
                                double left = dev.ListTravelParams[i].Left + x / 2;
                                x = (cavH - PRODUCT_IMAGE_HEIGHT) > 0 ? (cavH - PRODUCT_IMAGE_HEIGHT) : 0;
                                double top = dev.ListTravelParams[i].Top + x / 2;
                                Canvas.SetLeft(chkb, left);
                                Canvas.SetTop(chkb, top);
                                cvButtons.Children.Add(chkb);
                                continue;
                            }
                        }
                        // Ordinary keys start unchecked. Tag keeps the numeric key id, which the
                        // restore loop below parses to re-check keys that were selected before.
                        chkb.IsChecked = false;
                        chkb.Style = (Style)FindResource("RTKeyStyle");
                        chkb.FontSize = wrDevice.TravelFontSize;
                        // Checked and Unchecked keep _pageTravel.SelectKeyKeyParams in step with
                        // the checkbox; PreviewMouseMove checks keys the pointer drags over with
                        // the left button down.
                        chkb.Checked += Chkb_Checked;
                        chkb.Unchecked += Chkb_Unchecked;
                        chkb.Tag = dev.ListTravelParams[i].KeyId;
                        chkb.PreviewMouseMove += Chkb_PreviewMouseMove;
                        dev.ListTravelParams[i].CheckMarkVisibility = Visibility.Hidden;
                        // DataContext is a KeyParam converted from the label param; Chkb_Checked
                        // adds this object to the shared selection.
                        KeyParam param1 = KeyTravelParam2KeyParam(dev.ListTravelParams[i]);
                        chkb.DataContext = param1;

                        chkb.Width = dev.ListTravelParams[i].Width;
                        chkb.Height = dev.ListTravelParams[i].Height;
                        double cavW1 = cvButtons.ActualWidth;
                        double cavH1 = cvButtons.ActualHeight;
                        double x1 = (cavW1 - PRODUCT_IMAGE_WIDTH) > 0 ? (cavW1 - PRODUCT_IMAGE_WIDTH) : 0;
                        double left1 = dev.ListTravelParams[i].Left + x1 / 2;
                        x1 = (cavH1 - PRODUCT_IMAGE_HEIGHT) > 0 ? (cavH1 - PRODUCT_IMAGE_HEIGHT) : 0;
                        double top1 = dev.ListTravelParams[i].Top + x1 / 2;
                        Canvas.SetLeft(chkb, left1);
                        Canvas.SetTop(chkb, top1);
                        cvButtons.Children.Add(chkb);
                    }
                }
            }
            else if (dev is TgDevice)
            {
                // Same build as the HyOHID branch, but key params come from
                // TgTravelParam.TgTravelKeyParams and no layout is re-read. A TgDevice that is not
                // a TgKeyboard builds nothing, and the old checkboxes stay. First throws when no
                // entry has the key id.
                TgKeyboard tgDevice = device as TgKeyboard;
                if (tgDevice != null)
                {
                    dev.ListTravelParams = tgDevice.KeyTravelToLabelParam();
                    cvButtons.Children.Clear();
                    int count = dev.ListTravelParams.Count;
                    for (i = 0; i < count; i++)
                    {
                        CheckBox chkb = new CheckBox();
                        TgTravelKeyParam param = tgDevice.TgTravelParam.TgTravelKeyParams.First(p =>
                        {
                            return p.KeyId == (byte)dev.ListTravelParams[i].KeyId;
                        });
                        if (param != null)
                        {
                            if (param.FunctionId == HyKeyTravelFunctionIndex.DKS || param.FunctionId == HyKeyTravelFunctionIndex.MT
                                || param.FunctionId == HyKeyTravelFunctionIndex.TGL
                                || param.FunctionId == HyKeyTravelFunctionIndex.Macro
                                || param.FunctionId == HyKeyTravelFunctionIndex.ST)
                            {
                                chkb.Style = (Style)FindResource("VirtualKeyStyle_Binded");

                                if (param.FunctionId == HyKeyTravelFunctionIndex.DKS)
                                {
                                    chkb.Tag = "/Images/KeyTravel/Dks_Purple.png";
                                }
                                else if (param.FunctionId == HyKeyTravelFunctionIndex.MT)
                                {
                                    chkb.Tag = "/Images/KeyTravel/Mt_Purple.png";
                                }
                                else if (param.FunctionId == HyKeyTravelFunctionIndex.TGL)
                                {
                                    chkb.Tag = "/Images/KeyTravel/Tgl_Purple.png";
                                }
                                else if (param.FunctionId == HyKeyTravelFunctionIndex.Macro)
                                {
                                    chkb.Tag = "/Images/KeyTravel/Macro_Purple.png";
                                }
                                else if (param.FunctionId == HyKeyTravelFunctionIndex.ST)
                                {
                                    // On Tg keyboards an ST binding shows the SOCD icon, where the
                                    // HyOHID branch shows the ST icon.
                                    chkb.Tag = "/Images/KeyTravel/SOCD_Purple.png";
                                }
                                chkb.Width = dev.ListTravelParams[i].Width;
                                chkb.Height = dev.ListTravelParams[i].Height;
                                double cavW = cvButtons.ActualWidth;
                                double cavH = cvButtons.ActualHeight;
                                double x = (cavW - PRODUCT_IMAGE_WIDTH) > 0 ? (cavW - PRODUCT_IMAGE_WIDTH) : 0;
                                double left = dev.ListTravelParams[i].Left + x / 2;
                                x = (cavH - PRODUCT_IMAGE_HEIGHT) > 0 ? (cavH - PRODUCT_IMAGE_HEIGHT) : 0;
                                double top = dev.ListTravelParams[i].Top + x / 2;
                                Canvas.SetLeft(chkb, left);
                                Canvas.SetTop(chkb, top);
                                cvButtons.Children.Add(chkb);
                                continue;
                            }
                        }
                        chkb.IsChecked = false;
                        // Devices implementing IMultiTrigger use their own key style.
                        // KeyTravelParam2KeyParam sets TravelTrigger only for such devices.
                        if (dev is IMultiTrigger)
                        {
                            chkb.Style = (Style)FindResource("RTMultiTriggerKeyStyle");
                        }
                        else
                        {
                            chkb.Style = (Style)FindResource("RTKeyStyle");
                        }
                        chkb.FontSize = tgDevice.TravelFontSize;
                        chkb.Checked += Chkb_Checked;
                        chkb.Unchecked += Chkb_Unchecked;
                        chkb.Tag = dev.ListTravelParams[i].KeyId;
                        chkb.PreviewMouseMove += Chkb_PreviewMouseMove;
                        dev.ListTravelParams[i].CheckMarkVisibility = Visibility.Hidden;
                        KeyParam param1 = KeyTravelParam2KeyParam(dev.ListTravelParams[i]);
                        chkb.DataContext = param1;

                        chkb.Width = dev.ListTravelParams[i].Width;
                        chkb.Height = dev.ListTravelParams[i].Height;
                        double cavW1 = cvButtons.ActualWidth;
                        double cavH1 = cvButtons.ActualHeight;
                        double x1 = (cavW1 - PRODUCT_IMAGE_WIDTH) > 0 ? (cavW1 - PRODUCT_IMAGE_WIDTH) : 0;
                        double left1 = dev.ListTravelParams[i].Left + x1 / 2;
                        x1 = (cavH1 - PRODUCT_IMAGE_HEIGHT) > 0 ? (cavH1 - PRODUCT_IMAGE_HEIGHT) : 0;
                        double top1 = dev.ListTravelParams[i].Top + x1 / 2;
                        Canvas.SetLeft(chkb, left1);
                        Canvas.SetTop(chkb, top1);
                        cvButtons.Children.Add(chkb);
                    }
                }

            }

            //显示已选择的按键
            if (_pageTravel.SelectKeyKeyParams != null)
            {
                // Restores the previous selection after a rebuild. The old KeyParams are copied
                // out and the shared list is emptied. Each new checkbox whose Tag equals a copied
                // KeyCode is then checked again, and Chkb_Checked adds its fresh KeyParam. Keys
                // missing from the new layout drop out of the selection.
                List<KeyParam> selectedKeyParams = new List<KeyParam>();
                foreach (KeyParam kp in _pageTravel.SelectKeyKeyParams)
                {
                    selectedKeyParams.Add(kp);
                }
                // Emptying first matters: Chkb_Checked skips key codes already in the list, so
                // without it the old KeyParam objects would stay in place of the fresh ones built
                // above.
                _pageTravel.SelectKeyKeyParams.Clear();
                foreach (object chb in cvButtons.Children)
                {
                    if (chb is CheckBox)
                    {
                        CheckBox chkb = (CheckBox)chb;
                        foreach (KeyParam kp in selectedKeyParams)
                        {
                            int tag = -1;
                            // Bound keys hold an icon path in Tag, so parsing fails and -1 marks
                            // them as never to be re-checked.
                            try { tag = short.Parse(chkb.Tag.ToString()); }
                            catch { tag = -1; }
                            if (tag != -1 && tag == kp.KeyCode)
                            {
                                chkb.IsChecked = true;
                                break;
                            }
                        }
                    }
                }
            }



        }
        /// <summary>
        /// 初始化校准界面
        /// </summary>
        public void InitCalibration<T>(T device)
        {
            // The selection buttons are hidden, since calibration keys are disabled and can't be
            // selected.
            spSelectArea.Visibility = Visibility.Hidden;
            DeviceBase dev = device as DeviceBase;

            if (dev is HyOHIDDevice)
            {
                HyOHIDKeyboard wrDevice = device as HyOHIDKeyboard;
                if (wrDevice != null)
                {
                    // A fresh list on each build, so its entries match the checkboxes created
                    // below one to one.
                    TravelCaliInfors = new List<PageTravelBase.TravelCaliInformation>();
                    imgProduct.Source = wrDevice.ProductImage;
                    dev.ListTravelParams = wrDevice.KeyTravelToLabelParam();

                    cvButtons.Children.Clear();
                    int count = dev.ListTravelParams.Count;
                    for (int i = 0; i < count; i++)
                    {
                        CheckBox chkb = new CheckBox();
                        PageTravelBase.TravelCaliInformation item = new TravelCaliInformation();
                        chkb.Style = (Style)FindResource("VirtualKeyStyle_Enabled_2");
                        chkb.IsEnabled = true;

                        dev.ListTravelParams[i].CheckMarkVisibility = Visibility.Hidden;
                        // DataContext is the label param itself, not a KeyParam, and no Checked
                        // handlers are attached; these keys play no part in either selection list.
                        chkb.DataContext = dev.ListTravelParams[i];

                        // Keys end up disabled: they only display calibration progress and take no
                        // clicks.
                        chkb.IsEnabled = false;
                        item.KeyId = (short)dev.ListTravelParams[i].KeyId;
                        // The key id is the key's layout place (HyDeviceBase): its row and column
                        // are those GetTravelCalibrationData reports it at.
                        item.Row = item.KeyId / 21;
                        item.Col = item.KeyId % 21;
                        chkb.Tag = item.KeyId;
                        chkb.Width = dev.ListTravelParams[i].Width;
                        chkb.Height = dev.ListTravelParams[i].Height;
                        double cavW = cvButtons.ActualWidth;
                        double cavH = cvButtons.ActualHeight;
                        double x = (cavW - PRODUCT_IMAGE_WIDTH) > 0 ? (cavW - PRODUCT_IMAGE_WIDTH) : 0;
                        double left = dev.ListTravelParams[i].Left + x / 2;
                        x = (cavH - PRODUCT_IMAGE_HEIGHT) > 0 ? (cavH - PRODUCT_IMAGE_HEIGHT) : 0;
                        double top = dev.ListTravelParams[i].Top + x / 2;
                        Canvas.SetLeft(chkb, left);
                        Canvas.SetTop(chkb, top);
                        cvButtons.Children.Add(chkb);
                        TravelCaliInfors.Add(item);
                    }
                    //列出按键位置info
                    foreach (PageTravelBase.TravelCaliInformation tranInfo in TravelCaliInfors)
                    {
                        // i counts layout positions, and the search starts again at 0 for every
                        // key, so the work grows with keys times layout length.
                        int i = 0;
                        foreach (short kl in wrDevice.KeyboardLayout)
                        {
                            // A key matches by exact key id or, for key id 0x01, by any layout
                            // entry whose low byte is 0x01. The layout is read as 21 entries per
                            // row, so index 45 gives Row 2, Col 3. A key not found in the layout
                            // keeps the Row and Col of its key id.
                            if (tranInfo.KeyId == kl || tranInfo.KeyId == 0x01 && (kl & 0xff) == 0x01)
                            {
                                tranInfo.BitmapIndex = i;
                                tranInfo.Row = i / 21;
                                tranInfo.Col = i % 21;
                                break;
                            }
                            i++;
                        }
                    }

                }
            }
            else if (dev is TgDevice)
            {
                // Tg entries need no Row or Col, because TgTravelDataAnalysis matches them by key
                // id against the reported bytes.
                TgKeyboard tgDevice = device as TgKeyboard;
                if (tgDevice != null)
                {
                    // Rebuilt on each call, which also drops the flags set during earlier
                    // calibration reports.
                    TgTravelCaliInfors = new List<TgTravelCalibration>();
                    imgProduct.Source = tgDevice.ProductImage;
                    dev.ListTravelParams = tgDevice.KeyTravelToLabelParam();

                    cvButtons.Children.Clear();
                    int count = dev.ListTravelParams.Count;
                    for (int i = 0; i < count; i++)
                    {
                        CheckBox chkb = new CheckBox();
                        TgTravelCalibration item = new PageTravelBase.TgTravelCalibration();
                        chkb.Style = (Style)FindResource("VirtualKeyStyle_Enabled_2");
                        chkb.IsEnabled = true;

                        dev.ListTravelParams[i].CheckMarkVisibility = Visibility.Hidden;
                        chkb.DataContext = dev.ListTravelParams[i];

                        chkb.IsEnabled = false;
                        item.KeyId = (short)dev.ListTravelParams[i].KeyId;
                        chkb.Tag = item.KeyId;
                        chkb.Width = dev.ListTravelParams[i].Width;
                        chkb.Height = dev.ListTravelParams[i].Height;
                        double cavW = cvButtons.ActualWidth;
                        double cavH = cvButtons.ActualHeight;
                        double x = (cavW - PRODUCT_IMAGE_WIDTH) > 0 ? (cavW - PRODUCT_IMAGE_WIDTH) : 0;
                        double left = dev.ListTravelParams[i].Left + x / 2;
                        x = (cavH - PRODUCT_IMAGE_HEIGHT) > 0 ? (cavH - PRODUCT_IMAGE_HEIGHT) : 0;
                        double top = dev.ListTravelParams[i].Top + x / 2;
                        Canvas.SetLeft(chkb, left);
                        Canvas.SetTop(chkb, top);
                        cvButtons.Children.Add(chkb);
                        TgTravelCaliInfors.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 初始化按键主体配置界面
        /// </summary>
        /// <param name="device"></param>
        public void InitAxisBody<T>(T device)
        {
            // The axis selection is reset on every build, including devices for which nothing is
            // built below.
            SelectAxisKeys = new List<byte>();
            spSelectArea.Visibility = Visibility.Visible;
            DeviceBase dev = device as DeviceBase;
            // Only TgKeyboard devices get axis checkboxes; for other devices AxisKeyParams and the
            // canvas keep whatever they held before.
            if (dev is TgDevice)
            {
                TgKeyboard tgDevice = device as TgKeyboard;
                if (tgDevice != null)
                {
                    AxisKeyParams = new List<AxisKeyParam>();
                    imgProduct.Source = tgDevice.ProductImage;
                    dev.ListTravelParams = tgDevice.KeyTravelToLabelParam();

                    cvButtons.Children.Clear();
                    int count = dev.ListTravelParams.Count;
                    for (int i = 0; i < count; i++)
                    {
                        CheckBox chkb = new CheckBox();
                        AxisKeyParam item = new AxisKeyParam();
                        chkb.Style = (Style)FindResource("AxisBodyKeyStyle");
                        chkb.IsEnabled = true;

                        dev.ListTravelParams[i].CheckMarkVisibility = Visibility.Hidden;
                        chkb.DataContext = dev.ListTravelParams[i];

                        item.KeyId = (short)dev.ListTravelParams[i].KeyId;
                        chkb.Tag = item.KeyId;
                        chkb.Width = dev.ListTravelParams[i].Width;
                        chkb.Height = dev.ListTravelParams[i].Height;
                        // Checking, unchecking and dragging over keys feed SelectAxisKeys here,
                        // not the shared KeyParam selection used by the performance view.
                        chkb.Checked += AxisChkb_Checked;
                        chkb.Unchecked += AxisChkb_Unchecked;
                        chkb.PreviewMouseMove += AxisChkb_PreviewMouseMove;

                        double cavW = cvButtons.ActualWidth;
                        double cavH = cvButtons.ActualHeight;
                        double x = (cavW - PRODUCT_IMAGE_WIDTH) > 0 ? (cavW - PRODUCT_IMAGE_WIDTH) : 0;
                        double left = dev.ListTravelParams[i].Left + x / 2;
                        x = (cavH - PRODUCT_IMAGE_HEIGHT) > 0 ? (cavH - PRODUCT_IMAGE_HEIGHT) : 0;
                        double top = dev.ListTravelParams[i].Top + x / 2;
                        Canvas.SetLeft(chkb, left);
                        Canvas.SetTop(chkb, top);
                        cvButtons.Children.Add(chkb);
                        // AxisKeyParams ends up in the same order as ListTravelParams and the
                        // canvas children.
                        AxisKeyParams.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Converts one key's stored travel settings into the KeyParam used for selection and
        /// display. The mode field picks the trigger type: single-trigger gives Single;
        /// rapid-trigger gives RTNormal when the press and release travels are equal and RTAdvance
        /// otherwise; anything else gives Normal. Step comes from the device family, and the travel
        /// values are copied as stored.
        /// </summary>
        public KeyParam KeyTravelParam2KeyParam(KeyTravelLabelParam labelParam)
        {

            // A device that is neither HyOHID nor Tg gets this KeyParam back with only its
            // constructor values.
            KeyParam keyParam = new KeyParam(Device);
            if (Device is HyOHIDDevice)
            {
                HyOHIDKeyboard keyboard = Device as HyOHIDKeyboard;
                // Work mode 0x10 maps to Single with a fixed step of 0.02, 0x11 to the
                // rapid-trigger types, and any other value to Normal with the global travel.
                if (labelParam.HyKeyTravelParam.WorkMode == 0x10)//WorkMode.SimpleMode)
                {
                    keyParam.TriggerType = TriggerType.Single;
                    keyParam.Step = 0.02;
                    keyParam.InitTravel = labelParam.HyKeyTravelParam.SingleTriggerTravel;
                }
                else if (labelParam.HyKeyTravelParam.WorkMode == 0x11)//WorkMode.AdvanceMode)
                {
                    keyParam.Step = keyboard.TravelStep;
                    // Equal press and release travels give RTNormal, with both set to the one
                    // value. Example: 30 and 30 give RTNormal; 30 and 20 give RTAdvance with press
                    // 30 and release 20. Both branches end with RTTravelStep as the step.
                    if (labelParam.HyKeyTravelParam.QuickTriggerReleaseTravel == labelParam.HyKeyTravelParam.QuickTriggerPressTravel)
                    {
                        keyParam.TriggerType = TriggerType.RTNormal;
                        keyParam.InitTravel = labelParam.HyKeyTravelParam.InitTriggerTravel;
                        keyParam.Step = keyboard.RTTravelStep;
                        keyParam.PressedTravel = keyParam.ReleaseTravel = labelParam.HyKeyTravelParam.QuickTriggerReleaseTravel;
                    }
                    else
                    {
                        keyParam.TriggerType = TriggerType.RTAdvance;
                        keyParam.InitTravel = labelParam.HyKeyTravelParam.InitTriggerTravel;
                        keyParam.Step = keyboard.RTTravelStep;
                        keyParam.PressedTravel = labelParam.HyKeyTravelParam.QuickTriggerPressTravel;
                        keyParam.ReleaseTravel = labelParam.HyKeyTravelParam.QuickTriggerReleaseTravel;
                    }
                }
                else
                {
                    keyParam.Step = keyboard.TravelStep;
                    keyParam.TriggerType = TriggerType.Normal;
                    keyParam.InitTravel = labelParam.HyKeyTravelParam.Global_Travel;
                }

                keyParam.KeyCode = (short)labelParam.KeyId;
                keyParam.BackColor = labelParam.BackColor;
            }
            else if (Device is TgDevice)
            {
                if (labelParam.TgKeyTravelParam.TgFunctionIndex == TgKeyTravelFunctionIndex.SingleTrigger)
                {
                    // A Tg device's step depends on which travel interface it implements: 0.02 for
                    // ITgTravel, 0.01 for ITgTravelV2, 0.005 for ITgTravelV3. V2 and V3 read the
                    // Short_ fields. The checks run in that order, so a device implementing
                    // several follows ITgTravel's rules.
                    if (Device is ITgTravel)
                    {
                        keyParam.Step = 0.02;
                        keyParam.InitTravel = labelParam.TgKeyTravelParam.SingleTriggerTravel;
                        if (Device is IMultiTrigger)
                        {
                            // IndexOf looks for travel times step, compared as exact doubles, in
                            // the device's TriggerTravel list. Example: a match at index 2 gives
                            // the label Tr3. With no exact match IndexOf returns -1 and the label
                            // becomes Tr0.
                            int totalIndex = ((IMultiTrigger)Device).TriggerTravel.IndexOf((labelParam.TgKeyTravelParam.SingleTriggerTravel * keyParam.Step));
                            keyParam.TravelTrigger = string.Format("Tr{0}", totalIndex + 1);
                        }
                    }
                    else if (Device is ITgTravelV2)
                    {
                        keyParam.Step = 0.01;
                        keyParam.InitTravel = (short)labelParam.TgKeyTravelParam.Short_SingleTriggerTravel;
                    }
                    else if (Device is ITgTravelV3)
                    {
                        keyParam.Step = 0.005;
                        keyParam.InitTravel = (short)labelParam.TgKeyTravelParam.Short_SingleTriggerTravel;
                    }
                    // Single is set even when the device implements none of the three interfaces;
                    // Step and InitTravel then keep their constructor values.
                    keyParam.TriggerType = TriggerType.Single;
                }

                else if (labelParam.TgKeyTravelParam.TgFunctionIndex == TgKeyTravelFunctionIndex.RTTrigger)
                {

                    if (Device is ITgTravel)
                    {
                        // Same equal-travels rule as the HyOHID branch: equal press and release
                        // give RTNormal with one shared value, otherwise RTAdvance keeps both
                        // values.
                        if (labelParam.TgKeyTravelParam.QuickTriggerReleaseTravel == labelParam.TgKeyTravelParam.QuickTriggerPressTravel)
                        {
                            keyParam.TriggerType = TriggerType.RTNormal;
                            keyParam.Step = 0.02;
                            keyParam.InitTravel = labelParam.TgKeyTravelParam.InitTriggerTravel;
                            keyParam.PressedTravel = keyParam.ReleaseTravel = labelParam.TgKeyTravelParam.QuickTriggerReleaseTravel;

                        }
                        else
                        {
                            keyParam.Step = 0.02;
                            keyParam.TriggerType = TriggerType.RTAdvance;
                            keyParam.InitTravel = labelParam.TgKeyTravelParam.InitTriggerTravel;
                            keyParam.PressedTravel = labelParam.TgKeyTravelParam.QuickTriggerPressTravel;
                            keyParam.ReleaseTravel = labelParam.TgKeyTravelParam.QuickTriggerReleaseTravel;

                        }
                    }
                    else if (Device is ITgTravelV2)
                    {
                        if (labelParam.TgKeyTravelParam.Short_QuickTriggerReleaseTravel == labelParam.TgKeyTravelParam.Short_QuickTriggerPressTravel)
                        {
                            keyParam.TriggerType = TriggerType.RTNormal;
                            keyParam.Step = 0.01;
                            keyParam.InitTravel = (short)labelParam.TgKeyTravelParam.Short_InitTriggerTravel;
                            keyParam.PressedTravel = keyParam.ReleaseTravel = (short)labelParam.TgKeyTravelParam.Short_QuickTriggerReleaseTravel;

                        }
                        else
                        {
                            keyParam.TriggerType = TriggerType.RTAdvance;
                            keyParam.Step = 0.01;
                            keyParam.InitTravel = (short)labelParam.TgKeyTravelParam.Short_InitTriggerTravel;
                            keyParam.PressedTravel = (short)labelParam.TgKeyTravelParam.Short_QuickTriggerPressTravel;
                            keyParam.ReleaseTravel = (short)labelParam.TgKeyTravelParam.Short_QuickTriggerReleaseTravel;

                        }
                    }
                    else if (Device is ITgTravelV3)
                    {
                        if (labelParam.TgKeyTravelParam.Short_QuickTriggerReleaseTravel == labelParam.TgKeyTravelParam.Short_QuickTriggerPressTravel)
                        {
                            keyParam.TriggerType = TriggerType.RTNormal;
                            keyParam.Step = 0.005;
                            keyParam.InitTravel = (short)labelParam.TgKeyTravelParam.Short_InitTriggerTravel;
                            keyParam.PressedTravel = keyParam.ReleaseTravel = (short)labelParam.TgKeyTravelParam.Short_QuickTriggerReleaseTravel;

                        }
                        else
                        {
                            keyParam.TriggerType = TriggerType.RTAdvance;
                            keyParam.Step = 0.005;
                            keyParam.InitTravel = (short)labelParam.TgKeyTravelParam.Short_InitTriggerTravel;
                            keyParam.PressedTravel = (short)labelParam.TgKeyTravelParam.Short_QuickTriggerPressTravel;
                            keyParam.ReleaseTravel = (short)labelParam.TgKeyTravelParam.Short_QuickTriggerReleaseTravel;

                        }
                    }
                }

                else
                {
                    // Any other Tg function index gives Normal with the global travel, using the
                    // step of the device's interface.
                    if (Device is ITgTravel)
                    {
                        keyParam.Step = 0.02;
                        keyParam.TriggerType = TriggerType.Normal;
                        keyParam.InitTravel = labelParam.TgKeyTravelParam.Global_Travel;
                    }
                    else if (Device is ITgTravelV2)
                    {
                        keyParam.Step = 0.01;
                        keyParam.TriggerType = TriggerType.Normal;
                        keyParam.InitTravel = (short)labelParam.TgKeyTravelParam.Short_Global_Travel;
                    }
                    else if (Device is ITgTravelV3)
                    {
                        keyParam.Step = 0.005;
                        keyParam.TriggerType = TriggerType.Normal;
                        keyParam.InitTravel = (short)labelParam.TgKeyTravelParam.Short_Global_Travel;
                    }
                }

                // KeyCode is the key id that checkbox Tags also hold, so selection, restore and
                // removal all match on it.
                keyParam.KeyCode = (short)labelParam.KeyId;
                keyParam.BackColor = labelParam.BackColor;
            }

            return keyParam;
        }
        /// <summary>
        /// 选中其他按键时触发事件
        /// 增加 根据按键选择方式添加listkeyparam
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            // Adds the checkbox's KeyParam to the shared selection unless an entry with the same
            // KeyCode is already there. Checking twice, or re-checking during a restore, therefore
            // leaves one entry per key.
            CheckBox chkb = (CheckBox)sender;
            if (chkb != null)
            {
                KeyParam kp = chkb.DataContext as KeyParam;
                bool isInSelection = false; //为false时才添加到列表中
                foreach (KeyParam kpl in _pageTravel.SelectKeyKeyParams)
                {
                    if (kpl.KeyCode == kp.KeyCode)
                    {
                        isInSelection = true;
                        break;
                    }
                }
                if (!isInSelection)
                {
                    _pageTravel.SelectKeyKeyParams.Add(kp);
                    DebugEx.DebugString(string.Format("新的按键{0:X2},Count={1}", kp.KeyCode, _pageTravel.SelectKeyKeyParams.Count));
                }
            }
        }
        /// <summary>
        /// 当其他按键不被选中时触发
        /// 增加 根据按键选择方式添加listkeyparam
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chkb_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = (CheckBox)sender;
            if (chkb != null)
            {
                KeyParam kp = chkb.DataContext as KeyParam;
                bool isInSelection = false; //为true时则需要移除
                // index counts entries before the first match, so RemoveAt drops the first entry
                // with the same KeyCode. When the key isn't in the list nothing is removed.
                int index = 0;
                foreach (KeyParam kpl in _pageTravel.SelectKeyKeyParams)
                {
                    if (kpl.KeyCode == kp.KeyCode)
                    {
                        isInSelection = true;
                        break;
                    }
                    index++;
                }
                if (isInSelection)
                {
                    _pageTravel.SelectKeyKeyParams.RemoveAt(index);
                }
            }
        }
        /// <summary>
        /// 滑动实现多物理按键修改
        /// 只有已被勾选的按键再次勾选时才添加列表中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Chkb_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Dragging over an unchecked key with the left button down checks it and turns off its
            // hit testing, so the pointer stops hitting it for the rest of the drag. Keys already
            // checked are left alone. Hit testing comes back through
            // imgProduct_PreviewMouseLeftButtonUp or a page mouse move with the button up.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                CheckBox chkb = sender as CheckBox;
                if (chkb.IsChecked != true)
                {
                    chkb.IsHitTestVisible = false;
                    chkb.IsChecked = true;
                }
            }
        }
        /// <summary>
        /// 鼠标弹起释放出来
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void imgProduct_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Turns hit testing back on for every canvas child. Every build in this page adds only
            // CheckBoxes, which the cast relies on.
            foreach (object chkb in cvButtons.Children)
            {
                CheckBox check = (CheckBox)chkb;
                check.IsHitTestVisible = true;
            }
        }

        private void PageTravelKeyboard_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The handler ignores its event args, so null is passed in their place.
            if (e.LeftButton == MouseButtonState.Released)
                imgProduct_PreviewMouseLeftButtonUp(sender, null);
        }
        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The parent's IsMauslSelect flag is false while every key is checked and set back to
            // true afterwards. Keys already checked raise no Checked event, so the selection gains
            // only the missing keys; bound keys have no handlers and add nothing.
            _pageTravel.IsMauslSelect = false;
            for (int i = 0; i < cvButtons.Children.Count; i++)
            {
                ((CheckBox)cvButtons.Children[i]).IsChecked = true;
            }
            _pageTravel.IsMauslSelect = true;
        }
        /// <summary>
        /// 反选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Flips every key, raising Checked or Unchecked, so the shared selection follows. A
            // null IsChecked stays null, since negating a null bool? gives null.
            _pageTravel.IsMauslSelect = false;
            for (int i = 0; i < cvButtons.Children.Count; i++)
            {
                ((CheckBox)cvButtons.Children[i]).IsChecked = !((CheckBox)cvButtons.Children[i]).IsChecked;
            }
            _pageTravel.IsMauslSelect = true;
        }
        /// <summary>
        /// 取消全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelSelect_Click(object sender, RoutedEventArgs e)
        {
            // Unchecking removes keys through whichever Unchecked handler each checkbox carries.
            // The final Clear empties the shared list in every mode, including AxialBody, whose
            // checkboxes don't feed it.
            foreach (object chkb in cvButtons.Children)
            {
                CheckBox check = (CheckBox)chkb;
                check.IsChecked = false;
            }
            _pageTravel.SelectKeyKeyParams.Clear();
        }

        /// <summary>
        /// 刷新按键显示
        /// 不传参数--使用当前设置界面刷新
        /// </summary>
        public void RefreshKeyBoard()
        {
            // Rebuilds the current mode; in the performance view InitPerformance re-checks the
            // keys that were selected.
            InitButtonInfo(Device, SelIndex);
        }
        /// <summary>
        /// 刷新按键显示
        /// 使用传入参数名刷新界面
        /// </summary>
        public void RefreshKeyBoard(PageTravelBase.SelectFunctionIndex index)
        {
            // Setting SelIndex already rebuilds when index differs, so a changed mode is built
            // twice here and an unchanged one once.
            SelIndex = index;
            InitButtonInfo(Device, SelIndex);
        }

        #region 海优校准函数

        /// <summary>
        /// The first array goes to AnysisCalibrationData's bottom parameter and the second to top.
        /// A key is colored only when both bits are set, so which array lands in which parameter
        /// doesn't change the result.
        /// </summary>
        public void HyOHIDCalibrationDataChange(int[] tops, int[] bottoms)
        {
            AnysisCalibrationData(tops, bottoms);
        }
        /// <summary>
        /// 处理校准UI
        /// </summary>
        /// <param name="bottom"></param>
        /// <param name="top"></param>
        public void AnysisCalibrationData(int[] bottom, int[] top)
        {
            // Each array element is one layout row as a bit mask, and bit Col of element Row gives
            // that key's state. Example: Row 2, Col 3 reads (bottom[2] >> 3) & 1. Keys with both
            // bits set get the done border and background. No key is ever reset here, so a bit
            // that clears later leaves the color in place. An array shorter than Row + 1 throws
            // IndexOutOfRangeException.
            if (TravelCaliInfors != null && TravelCaliInfors.Count > 0)
            {
                for (int i = 0; i < TravelCaliInfors.Count; i++)
                {
                    TravelCaliInfors[i].BottomStatus = Convert.ToBoolean((bottom[TravelCaliInfors[i].Row] >> TravelCaliInfors[i].Col) & 1);
                    TravelCaliInfors[i].TopStatus = Convert.ToBoolean((top[TravelCaliInfors[i].Row] >> TravelCaliInfors[i].Col) & 1);
                    if (TravelCaliInfors[i].BottomStatus && TravelCaliInfors[i].TopStatus)
                    {
                        foreach (CheckBox chkb in cvButtons.Children)
                        {
                            // Tags are compared as numbers, and only the first checkbox with this
                            // key id is recolored.
                            if (int.Parse(chkb.Tag.ToString()) == TravelCaliInfors[i].KeyId)
                            {
                                chkb.BorderThickness = new Thickness(1);
                                chkb.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 13, 136, 143));
                                chkb.Background = new SolidColorBrush(Color.FromArgb(128, 141, 181, 124));
                                break;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region 16轴校准函数
        /// <summary>
        /// 16轴触发键盘按键
        /// </summary>
        /// <param name="data"></param>

        public void TgTravelCalibrationDataInput(byte[] data)
        {
            TgTravelDataAnalysis(data);
        }
        /// <summary>
        /// 16轴处理键盘UI
        /// </summary>
        /// <param name="data"></param>
        public void TgTravelDataAnalysis(byte[] data)
        {
            // data holds the ids of keys reported as calibrated. Each matching entry's flag is set
            // to 1 and stays set until ClearCalibrationUI or the next InitCalibration. Every
            // flagged key is recolored on each call, so the colors build up over successive
            // reports. Example: reports {5} then {9} leave keys 5 and 9 both colored.
            if (TgTravelCaliInfors != null && TgTravelCaliInfors.Count > 0)
            {
                for (int i = 0; i < TgTravelCaliInfors.Count; i++)
                {
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (TgTravelCaliInfors[i].KeyId == data[j])
                        {
                            TgTravelCaliInfors[i].CalibrationFlag = 1;
                            break;
                        }
                    }
                    foreach (CheckBox chkb in cvButtons.Children)
                    {
                        if (int.Parse(chkb.Tag.ToString()) == TgTravelCaliInfors[i].KeyId && TgTravelCaliInfors[i].CalibrationFlag == 1)
                        {
                            chkb.BorderThickness = new Thickness(1);
                            chkb.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 13, 136, 143));
                            chkb.Background = new SolidColorBrush(Color.FromArgb(128, 141, 181, 124));
                            break;
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Resets every Tg calibration flag and makes every key background transparent. Borders set
        /// by the calibration handlers are not changed.
        /// </summary>
        public void ClearCalibrationUI()
        {
            foreach (TgTravelCalibration tgTrvCali in TgTravelCaliInfors)
            {
                tgTrvCali.CalibrationFlag = 0;
            }
            foreach (CheckBox chkb in cvButtons.Children)
            {
                chkb.Background = new SolidColorBrush(Colors.Transparent);
            }
        }
        #endregion

        #region 按键主体颜色

        /// <summary>
        /// 选中按键添加集合
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AxisChkb_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            if (chkb != null)
            {
                // Tag holds the key id; byte.Parse throws OverflowException for ids above 255. The
                // id is appended with no duplicate check.
                byte tag = byte.Parse(chkb.Tag.ToString());
                if (SelectAxisKeys == null)
                {
                    SelectAxisKeys = new List<byte>();
                }
                SelectAxisKeys.Add(tag);
            }
        }

        /// <summary>
        /// 按键被取消选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AxisChkb_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            if (chkb != null)
            {
                if (SelectAxisKeys != null)
                {
                    // The element is removed and the loop breaks at once, so enumeration never
                    // continues over the changed list; only the first equal id is removed.
                    int tag = int.Parse(chkb.Tag.ToString());
                    foreach (byte selKeyId in SelectAxisKeys)
                    {
                        if (tag == selKeyId)
                        {
                            SelectAxisKeys.Remove(selKeyId);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 滑动实现多物理按键修改
        /// 只有已被勾选的按键再次勾选时才添加列表中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AxisChkb_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Same drag-to-select as Chkb_PreviewMouseMove, but checking the key feeds
            // SelectAxisKeys through AxisChkb_Checked.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                CheckBox chkb = sender as CheckBox;
                if (chkb.IsChecked != true)
                {
                    chkb.IsHitTestVisible = false;
                    chkb.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Asks the device for axis types in batches of 20 key ids and writes each returned byte
        /// into the AxisKeyParams entry with that id. Example: 45 keys make two full batches (0 to
        /// 19, 20 to 39) and one of 5 (40 to 44). A failed batch, or a device without
        /// IMultiAxisAdjust, leaves those entries' AxisType as it was.
        /// </summary>
        public void GetAxisInformation(List<AxisKeyParam> axisKeyParams)
        {
            //20按键查询一次
            int maxIndex = axisKeyParams.Count / 20;
            // The remainder handles keys after the last full batch; with a count that divides by
            // 20 it is 0 and no extra query is sent.
            int remainder = axisKeyParams.Count % 20;
            byte[] kids;
            byte[] axisTypes;
            for (int i = 0; i < maxIndex; i++)
            {
                kids = new byte[20];
                for (int j = 0; j < 20; j++)
                {
                    // Ids are cast to byte, so the device receives only the low 8 bits of each key
                    // id.
                    kids[j] = (byte)axisKeyParams[i * 20 + j].KeyId;
                }
                axisTypes = new byte[20];
                IMultiAxisAdjust DeviceIn = Device as IMultiAxisAdjust;
                if (DeviceIn != null && DeviceIn.GetAxisType(kids, ref axisTypes))
                {
                    for (int j = 0; j < kids.Length; j++)
                    {
                        foreach (AxisKeyParam keyParam in axisKeyParams)
                        {
                            if (kids[j] == (byte)keyParam.KeyId)
                            {
                                // The returned byte is cast straight to MagneticAxisType;
                                // AnalysisAxisParam later turns values 0 to 10 into names and
                                // colors.
                                keyParam.AxisType = (MagneticAxisType)axisTypes[j];
                                break;
                            }
                        }
                    }
                }
            }
            if (remainder != 0)
            {
                kids = new byte[remainder];
                for (int j = 0; j < remainder; j++)
                {
                    kids[j] = (byte)axisKeyParams[maxIndex * 20 + j].KeyId;
                }
                axisTypes = new byte[remainder];
                IMultiAxisAdjust DeviceIn = Device as IMultiAxisAdjust;
                if (DeviceIn != null && DeviceIn.GetAxisType(kids, ref axisTypes))
                {
                    for (int j = 0; j < kids.Length; j++)
                    {
                        foreach (AxisKeyParam keyParam in axisKeyParams)
                        {
                            if (kids[j] == (byte)keyParam.KeyId)
                            {
                                keyParam.AxisType = (MagneticAxisType)axisTypes[j];
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the type to the selected keys 20 at a time, like GetAxisInformation. result is
        /// false if any batch sent failed. The local AxisKeyParams entries change only for
        /// batches that succeeded. With an empty selection, or a device without IMultiAxisAdjust,
        /// nothing is sent and true is returned.
        /// </summary>
        public bool SetAxisInformation(MagneticAxisType axisType)
        {
            bool result = true;
            //20按键查询一次
            int maxIndex = SelectAxisKeys.Count / 20;
            // Example: 23 selected keys send one batch of 20 and one of 3. If only the second
            // batch fails, the first 20 keys show the new type locally and the method returns
            // false.
            int remainder = SelectAxisKeys.Count % 20;
            byte[] kids;
            for (int i = 0; i < maxIndex; i++)
            {
                kids = new byte[20];
                for (int j = 0; j < 20; j++)
                {
                    kids[j] = SelectAxisKeys[i * 20 + j];
                }
                IMultiAxisAdjust DeviceIn = Device as IMultiAxisAdjust;
                if (DeviceIn != null)
                {
                    bool batchOk = DeviceIn.SetAxisType(kids, (byte)axisType);
                    // &= keeps result false once any batch fails, while later batches are still
                    // sent.
                    result &= batchOk;
                    if (batchOk)
                    {
                        for (int j = 0; j < kids.Length; j++)
                        {
                            foreach (AxisKeyParam keyParam in AxisKeyParams)
                            {
                                if (kids[j] == (byte)keyParam.KeyId)
                                {
                                    keyParam.AxisType = axisType;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (remainder != 0)
            {
                kids = new byte[remainder];
                for (int j = 0; j < remainder; j++)
                {
                    kids[j] = SelectAxisKeys[maxIndex * 20 + j];
                }
                IMultiAxisAdjust DeviceIn = Device as IMultiAxisAdjust;
                if (DeviceIn != null)
                {
                    bool batchOk = DeviceIn.SetAxisType(kids, (byte)axisType);
                    result &= batchOk;
                    if (batchOk)
                    {
                        for (int j = 0; j < kids.Length; j++)
                        {
                            foreach (AxisKeyParam keyParam in AxisKeyParams)
                            {
                                if (kids[j] == (byte)keyParam.KeyId)
                                {
                                    keyParam.AxisType = axisType;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 分析设备的轴体配置信息
        /// </summary>
        /// <param name="axisKeyParams"></param>
        public void AnalysisAxisInformation(List<AxisKeyParam> axisKeyParams)
        {
            // Colors each checkbox from its key's AxisType: Tag is matched to KeyId,
            // AnalysisAxisParam fills a fresh AxisParam, and its color, short name and text color
            // are applied.
            if (axisKeyParams != null)
            {
                foreach (object child in cvButtons.Children)
                {
                    if (child is CheckBox)
                    {
                        CheckBox chkb = child as CheckBox;
                        if (chkb != null)
                        {
                            int tag = int.Parse(chkb.Tag.ToString());
                            foreach (AxisKeyParam keyParam in axisKeyParams)
                            {
                                if (tag == keyParam.KeyId)
                                {
                                    AxisParam param = new AxisParam();
                                    // An AxisType outside 0 to 10 leaves the fresh AxisParam as
                                    // constructed, since AnalysisAxisParam sets nothing in its
                                    // default case.
                                    AnalysisAxisParam(ref param, (int)keyParam.AxisType);
                                    Color backColor = param.AxisColor;
                                    // Alpha is forced to 255, so the 204 alpha in
                                    // AnalysisAxisParam's colors doesn't show; the 0.8 Opacity
                                    // below gives the key its see-through look instead.
                                    backColor.A = 255;
                                    chkb.Background = new SolidColorBrush(backColor);
                                    chkb.Opacity = 0.8;
                                    chkb.Content = param.AxisShortName;
                                    chkb.Foreground = new SolidColorBrush(param.AxisForeColor);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 按键类型分析改变
        /// </summary>
        /// <param name="axisParam"></param>
        public void AxisTypeSelectChange(AxisParam axisParam)
        {
            if (Device is IMultiAxisAdjust)
            {
                IMultiAxisAdjust DeviceIn = Device as IMultiAxisAdjust;
                if (DeviceIn != null)
                {
                    // The selection is copied before the write, so recoloring uses the same keys
                    // SetAxisInformation sends.
                    byte[] selectKeys = SelectAxisKeys.ToArray();
                    // With nothing selected nothing is sent, recolored or shown.
                    if (selectKeys.Length != 0)
                    {
                        bool res = SetAxisInformation(axisParam.Type);
                        // On failure nothing is recolored and the keys stay checked. Batches that
                        // did succeed have already updated the device and AxisKeyParams.
                        if (res)
                        {
                            for (int i = 0; i < selectKeys.Length; i++)
                            {
                                foreach (object child in cvButtons.Children)
                                {
                                    if (child is CheckBox)
                                    {
                                        CheckBox chkb = (CheckBox)child;
                                        int tag = int.Parse(chkb.Tag.ToString());
                                        if (selectKeys[i] == tag)
                                        {
                                            Color backColor = axisParam.AxisColor;
                                            backColor.A = 255;
                                            chkb.Background = new SolidColorBrush(backColor);
                                            chkb.Opacity = 0.8;
                                            chkb.Content = axisParam.AxisShortName;
                                            chkb.Foreground = new SolidColorBrush(axisParam.AxisForeColor);
                                            break;
                                        }

                                    }
                                }
                            }
                            // Every key is unchecked, which runs AxisChkb_Unchecked for each
                            // selected key. The list is then replaced, so SelectAxisKeys ends
                            // empty.
                            foreach (object child in cvButtons.Children)
                            {
                                CheckBox chkb = (CheckBox)child;
                                chkb.IsChecked = false;
                            }
                            SelectAxisKeys = new List<byte>();
                            if (res)
                            {
                                // A time of 500 is passed, shorter than ShowNotification's default
                                // of 1000.
                                ShowNotification(LangLibrary.Language.GetText(LangKey.Current_Tube_Updated), true, NotificationIndex.None, 500);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 分析配置信息
        /// </summary>
        /// <param name="axisParam"></param>
        /// <param name="index"></param>
        public void AnalysisAxisParam(ref AxisParam axisParam, int index)
        {
            // Maps an axis type number from 0 to 10 to its localized name, two-letter short name,
            // enum value and colors. Several types share the same colors, for example 0, 3 and 4.
            // Any other number leaves axisParam as it was passed in.
            switch (index)
            {
                case 0:
                    //普通抛光轴T1
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Ordinary_Polished_Shaft_T1);
                    axisParam.AxisShortName = "T1";
                    axisParam.AxisColor = Color.FromArgb(204, 217, 207, 197);
                    axisParam.AxisForeColor = Colors.Red;
                    axisParam.Type = MagneticAxisType.T1;
                    break;
                case 1:
                    //静音轴
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Staic_Shaft_J1);
                    axisParam.AxisShortName = "J1";
                    axisParam.Type = MagneticAxisType.J1;
                    axisParam.AxisColor = Color.FromArgb(204, 210, 181, 165);
                    axisParam.AxisForeColor = Colors.Green;
                    break;
                case 2:
                    //光轴
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Optical_Shaft_G1);
                    axisParam.AxisShortName = "G1";
                    axisParam.Type = MagneticAxisType.G1;
                    axisParam.AxisColor = Color.FromArgb(204, 203, 220, 225);
                    axisParam.AxisForeColor = Colors.Blue;
                    break;
                case 3:
                    //灰轴
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Grey_Shaft_T2);
                    axisParam.AxisShortName = "T2";
                    axisParam.Type = MagneticAxisType.T2;
                    axisParam.AxisColor = Color.FromArgb(204, 217, 207, 197);
                    axisParam.AxisForeColor = Colors.Red;
                    break;
                case 4:
                    //黑轴
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Black_Shaft);
                    axisParam.AxisShortName = "T3";
                    axisParam.Type = MagneticAxisType.T3;
                    axisParam.AxisColor = Color.FromArgb(204, 217, 207, 197);
                    axisParam.AxisForeColor = Colors.Red;
                    break;
                case 5:
                    //哑光静音轴
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Matte_Silent_Shaft);
                    axisParam.AxisShortName = "J2";
                    axisParam.Type = MagneticAxisType.J2;
                    axisParam.AxisColor = Color.FromArgb(204, 210, 181, 165);
                    axisParam.AxisForeColor = Colors.Green;
                    break;
                case 6:
                    //茶轴
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Tea_Shaft);
                    axisParam.AxisShortName = "J3";
                    axisParam.Type = MagneticAxisType.J3;
                    axisParam.AxisColor = Color.FromArgb(204, 210, 181, 165);
                    axisParam.AxisForeColor = Colors.Green;
                    break;
                case 7:
                    //玉轴
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Jade_Shaft);
                    axisParam.AxisShortName = "G2";
                    axisParam.Type = MagneticAxisType.G2;
                    axisParam.AxisColor = Color.FromArgb(204, 203, 220, 225);
                    axisParam.AxisForeColor = Colors.Blue;
                    break;
                case 8:
                    //紫轴
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Purple_Shaft);
                    axisParam.AxisShortName = "Z1";
                    axisParam.Type = MagneticAxisType.Z1;
                    axisParam.AxisColor = Color.FromArgb(204, 90, 80, 90);
                    axisParam.AxisForeColor = Colors.Purple;
                    break;
                case 9:
                    //紫轴2
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Purple_Shaft2);
                    axisParam.AxisShortName = "Z2";
                    axisParam.Type = MagneticAxisType.Z2;
                    axisParam.AxisColor = Color.FromArgb(204, 90, 80, 90);
                    axisParam.AxisForeColor = Colors.Purple;
                    break;
                case 10:
                    //电轴
                    axisParam.AxisName = LangLibrary.Language.GetText(LangKey.Electric_Shaft);
                    axisParam.AxisShortName = "E1";
                    axisParam.Type = MagneticAxisType.E1;
                    axisParam.AxisColor = Color.FromArgb(0xff, 0x88, 0x88, 0x88);
                    axisParam.AxisForeColor = Colors.White;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 弹窗提示函数
        /// <summary>
        /// 弹出窗口
        /// note,文本内容
        /// show,顶端提示/确认
        /// time,延时弹窗制动关闭时间
        /// </summary>
        /// <param name="note"></param>
        /// <param name="show"></param>
        /// <param name="ntfId"></param>
        /// <param name="time"></param>
        public void ShowNotification(string note, bool show,
            NotificationIndex ntfId = NotificationIndex.WaitForSave, double time = 1000)
        {
            // Nothing is shown when no handler is attached to MainWindow.ShowNotication.
            if (MainWindow.ShowNotication != null)
            {
                MainWindow.ShowNotication.Invoke(note, show, ntfId, time);
            }
        }
        #endregion

        private void btnResetAll_Click(object sender, RoutedEventArgs e)
        {

            // Asks yes or no in a modal dialog owned by the main window; only a true result goes
            // on to reset.
            MsgBoxDlg dlg = new MsgBoxDlg(string.Format("{0}", LangLibrary.Language.GetText(LangKey.Reset_To_Default_Setting))
                , Device.ProductName, (int)MsgButton.YesNo);
            dlg.Owner = Global.MainWndHadle;
            dlg.ShowInTaskbar = false;
            bool? dlgRet = dlg.ShowDialog();
            if (dlgRet == true)
            {

                // Reset applies to devices with any of the three Tg travel interfaces. The
                // selection is emptied first, and RefreshKeyBoard then rebuilds the keys from the
                // reset values.
                if (Device is ITgTravel || Device is ITgTravelV2 || Device is ITgTravelV3)
                {
                    (Device as TgKeyboard).ResetTravelProfile();
                    _pageTravel.SelectKeyKeyParams.Clear();
                    RefreshKeyBoard();
                }
            }
            // TravelReset runs after the dialog closes, whether the user answered yes or no.
            if (_pageTravel.TravelReset != null)
            {
                _pageTravel.TravelReset();
            }
        }
    }
}
