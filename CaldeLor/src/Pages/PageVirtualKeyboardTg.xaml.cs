/*
 * Shows a keyboard's travel image with one CheckBox per key laid over it, so the user can pick
 * keys by clicking or by dragging with the left button held. The constructors load the image, and
 * each Loaded event rebuilds the key CheckBoxes through InitButtonInfo, which runs again whenever
 * the global language changes. Keys already bound to a DKS, MT, TGL, Macro or ST function appear
 * as unselectable markers. GetSelectKeys reads the current selection back from the CheckBoxes'
 * check state.
 */
using BelteTor;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaldeLor.Pages {
    /// <summary>
    /// virtual keyboard
    /// </summary>
    public partial class PageVirtualKeyboardTg : PageHyProduct {

        /// <summary>
        /// The int passed to the constructors is cast to this type; InitButtonInfo hands it back to
        /// KeyTravelToLabelParam as an int.
        /// </summary>
        public enum OpenType { Normal = 0, SingleTrigger = 1, QuickTrigger = 2 };

        private readonly double PRODUCT_IMAGE_WIDTH = 830;
        private readonly double PRODUCT_IMAGE_HEIGHT = 400;
        public delegate void PageLoadedEvent(object sender, RoutedEventArgs e);

        /// <summary>
        /// Optional callback, run after the page has built its keys on Loaded.
        /// </summary>
        private PageLoadedEvent _pageLoadedEvent;

        /// <summary>
        /// 打开当前页类型
        /// </summary>
        private OpenType _openType;

        /// <summary>
        /// 行程页面
        /// </summary>
        private PageStroke _hyTravelPage;
        /// <summary>
        /// Gets a key id added on each Checked event and one matching entry removed on each
        /// Unchecked event of a selectable key.
        /// </summary>
        private List<byte> _newSelectedKeys = new List<byte>();

        /// <param name="type">0:共同编辑  1:单键编辑</param>
        public PageVirtualKeyboardTg(DeviceBase device, int type, PageStroke pageStroke) {
            InitializeComponent();
            _currentDevice = device;
            _hyTravelPage = pageStroke;
            _openType = (OpenType)type;

            // Only the image is set up here. The key CheckBoxes are built on Loaded, once the
            // canvas has its layout size for centering.
            InitPage(device);
            Loaded += PageVirtualKeyboard_Loaded;
            PreviewMouseMove += PageVirtualKeyboard_PreviewMouseMove;
            Unloaded += PageVirtualKeyboard_Unloaded;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public PageVirtualKeyboardTg(DeviceBase device, int type, PageStroke pageStroke, PageLoadedEvent pageLoadedEvent) {
            InitializeComponent();
            _currentDevice = device;
            _hyTravelPage = pageStroke;
            _openType = (OpenType)type;
            _pageLoadedEvent = pageLoadedEvent;

            InitPage(device);
            Loaded += PageVirtualKeyboard_Loaded;
            PreviewMouseMove += PageVirtualKeyboard_PreviewMouseMove;
            Unloaded += PageVirtualKeyboard_Unloaded;
        }

        /// <summary>
        /// 加载事件
        /// </summary>
        private void PageVirtualKeyboard_Loaded(object sender, RoutedEventArgs e) {
            LanguageChanged();
            // Subscribed on Loaded and removed on Unloaded, so repeated loads do not stack
            // handlers on the static event.
            Global.LanguageChanged += LanguageChanged;
            if (_pageLoadedEvent != null)
                _pageLoadedEvent(sender, e);
        }

        /// <summary>
        /// 窗体关闭事件
        /// </summary>
        private void PageVirtualKeyboard_Unloaded(object sender, RoutedEventArgs e) {
            Global.LanguageChanged -= LanguageChanged;
        }

        /// <summary>
        /// Init page
        /// </summary>
        public void InitPage(DeviceBase device) {
            // The device must be a TgDeviceBase, because the image comes from its ImgTravel.
            var dev = device as TgDeviceBase;
            imgProduct.Width = PRODUCT_IMAGE_WIDTH;
            imgProduct.Height = PRODUCT_IMAGE_HEIGHT;
            imgProduct.Source = dev.ImgTravel;
        }

        /// <summary>
        /// 获取图片下方距离
        /// 用于滚动
        /// </summary>
        public double GetProductImageBottom() {
            // Applies the image-to-scroll-viewer transform to the main window's screen origin,
            // then adds the image height to the resulting Y.
            Point pScvToWnd = imgProduct.TransformToAncestor(scvProduct)
                                        .Transform(Global.MainWndHadle.PointToScreen(new Point(0, 0)));
            return pScvToWnd.Y + imgProduct.Height;
        }

        /// <summary>
        /// Language changed.
        /// </summary>
        public void LanguageChanged() {
            // Rebuilding all CheckBoxes is how label text picks up the new language, but it also
            // resets every key to unchecked.
            InitButtonInfo(_currentDevice);
        }

        /// <summary>
        /// Init button info. 
        /// </summary>
        /// <param name="device"></param>
        public override void InitButtonInfo<T>(T device) {
            // Nothing happens unless the device is a TgKeyboard. When it is, ListTravelParams is
            // regenerated for the current open type and the canvas is cleared and refilled.
            var dev = device as DeviceBase;
            var dev_tg = device as TgKeyboard;
            if (dev_tg != null) {
                dev.ListTravelParams = dev_tg.KeyTravelToLabelParam((int)_openType);

                cvButtons.Children.Clear();
                int sourceLen = dev.ListTravelParams.Count;
                for (int i = 0; i < sourceLen; i++) {
                    CheckBox chkb = new CheckBox();
                    // Finds the key's travel settings by its id, compared as a byte, to decide
                    // whether it is already bound to a function.
                    TgTravelKeyParam travelKeyParam = dev_tg.TgTravelParam.TgTravelKeyParams.First(p => p.KeyId == (byte)dev.ListTravelParams[i].KeyId);
                    if (travelKeyParam != null && (travelKeyParam.FunctionId == HyKeyTravelFunctionIndex.DKS
                        || travelKeyParam.FunctionId == HyKeyTravelFunctionIndex.MT
                        || travelKeyParam.FunctionId == HyKeyTravelFunctionIndex.TGL
                        || travelKeyParam.FunctionId == HyKeyTravelFunctionIndex.Macro
                        || travelKeyParam.FunctionId == HyKeyTravelFunctionIndex.ST)) {
                        // A bound key gets only a marker style and an image path in Tag. It has no
                        // Checked or drag handlers and no DataContext, so checking it never
                        // reaches _newSelectedKeys.
                        chkb.Style = (Style)FindResource("VirtualKeyStyle_Binded");
                        if (travelKeyParam.FunctionId == HyKeyTravelFunctionIndex.DKS) {
                            chkb.Tag = "/Images/KeyTravel/Dks_Purple.png";
                        } else if (travelKeyParam.FunctionId == HyKeyTravelFunctionIndex.MT) {
                            chkb.Tag = "/Images/KeyTravel/Mt_Purple.png";
                        } else if (travelKeyParam.FunctionId == HyKeyTravelFunctionIndex.TGL) {
                            chkb.Tag = "/Images/KeyTravel/Tgl_Purple.png";
                        } else if (travelKeyParam.FunctionId == HyKeyTravelFunctionIndex.Macro) {
                            chkb.Tag = "/Images/KeyTravel/Macro_Purple.png";
                        } else if (travelKeyParam.FunctionId == HyKeyTravelFunctionIndex.ST) {
                            chkb.Tag = "/Images/KeyTravel/ST_Purple.png";
                        }
                        chkb.Width = dev.ListTravelParams[i].Width;
                        chkb.Height = dev.ListTravelParams[i].Height;

                        double wndWidth = cvButtons.ActualWidth;
                        double wndHeight = cvButtons.ActualHeight;
                        // Centers the 830×400 key layout in the canvas. With a 1000-wide canvas
                        // the extra width is 170, so each key moves right by 85. A canvas narrower
                        // than the image gives no offset.
                        var tempWidth = wndWidth - PRODUCT_IMAGE_WIDTH > 0 ? wndWidth - PRODUCT_IMAGE_WIDTH : 0;
                        var tempDevX = dev.ListTravelParams[i].Left + tempWidth / 2;
                        var tempHeight = wndHeight - PRODUCT_IMAGE_HEIGHT > 0 ? wndHeight - PRODUCT_IMAGE_HEIGHT : 0;
                        var tempDevY = dev.ListTravelParams[i].Top + tempHeight / 2;

                        Canvas.SetLeft(chkb, tempDevX);
                        Canvas.SetTop(chkb, tempDevY);
                        cvButtons.Children.Add(chkb);
                        continue;
                    }
                    // A selectable key starts unchecked, and its Tag holds the KeyId that the
                    // check handlers and GetSelectKeys read back.
                    chkb.IsChecked = false;
                    chkb.Style = (Style)FindResource("VirtualKeyStyle_TG");
                    chkb.Checked += Chkb_Checked;
                    chkb.Unchecked += Chkb_Unchecked;
                    chkb.Tag = dev.ListTravelParams[i].KeyId;
                    chkb.PreviewMouseMove += Chkb_PreviewMouseMove;
                    // The check mark is hidden before the parameter becomes the CheckBox's binding
                    // source.
                    dev.ListTravelParams[i].CheckMarkVisibility = Visibility.Hidden;
                    chkb.DataContext = dev.ListTravelParams[i];
                    chkb.Width = dev.ListTravelParams[i].Width;
                    chkb.Height = dev.ListTravelParams[i].Height;

                    {
                        // Uses the same centering arithmetic as bound keys, so both kinds line up
                        // on the image.
                        double wndWidth = cvButtons.ActualWidth;
                        double wndHeight = cvButtons.ActualHeight;
                        var tempWidth = wndWidth - PRODUCT_IMAGE_WIDTH > 0 ? wndWidth - PRODUCT_IMAGE_WIDTH : 0;
                        var tempDevX = dev.ListTravelParams[i].Left + tempWidth / 2;
                        var tempHeight = wndHeight - PRODUCT_IMAGE_HEIGHT > 0 ? wndHeight - PRODUCT_IMAGE_HEIGHT : 0;
                        var tempDevY = dev.ListTravelParams[i].Top + tempHeight / 2;

                        Canvas.SetLeft(chkb, tempDevX);
                        Canvas.SetTop(chkb, tempDevY);
                        cvButtons.Children.Add(chkb);
                    }
                }
            }
        }

        /// <summary>
        /// 选中
        /// </summary>
        private void Chkb_Checked(object sender, RoutedEventArgs e) {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null) {
                // Unboxes Tag as int, which only selectable keys carry.
                int tag = (int)checkBox.Tag;
                _newSelectedKeys.Add((byte)tag);
            }
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        private void Chkb_Unchecked(object sender, RoutedEventArgs e) {
            var checkBox = sender as CheckBox;
            if (checkBox != null) {
                int tag = (int)checkBox.Tag;
                _newSelectedKeys.Remove((byte)tag);
            }
        }

        /// <summary>
        /// Drag selection: moving over an unchecked key with the left button down checks it. The
        /// key then stops hit testing, so the later button release cannot click it back to
        /// unchecked.
        /// </summary>
        private void Chkb_PreviewMouseMove(object sender, MouseEventArgs e) {
            if (e.LeftButton == MouseButtonState.Pressed) {
                CheckBox checkBox = sender as CheckBox;
                if (checkBox.IsChecked != true) {
                    checkBox.IsHitTestVisible = false;
                    checkBox.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// 鼠标左键抬起
        /// </summary>
        private void imgProduct_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Restores hit testing on every key after a drag. This relies on InitButtonInfo
            // filling the canvas with CheckBoxes only.
            var childTemp = cvButtons.Children;
            foreach (var item in childTemp) {
                var chb = (CheckBox)item;
                chb.IsHitTestVisible = true;
            }
        }

        private void PageVirtualKeyboard_PreviewMouseMove(object sender, MouseEventArgs e) {
            // Catches a release that happened outside the image. The first mouse move with the
            // button up restores hit testing, and the event argument is ignored.
            if (e.LeftButton == MouseButtonState.Released)
                imgProduct_PreviewMouseLeftButtonUp(sender, null);
        }

        /// <summary>
        /// 获取选中按键的ID
        /// </summary>
        public List<byte> GetSelectKeys() {
            List<byte> selectedKeys = new List<byte>();
            var chbTemp = cvButtons.Children;
            foreach (var item in chbTemp) {
                var chb = (CheckBox)item;
                // Bound keys hold a string in Tag, so the int test leaves them out even when
                // SelectAllKey has checked them.
                if (chb.IsChecked.Value && chb.Tag is int) {
                    selectedKeys.Add(byte.Parse(chb.Tag.ToString()));
                }
            }
            return selectedKeys;
        }

        /// <summary>
        /// 全选按键
        /// </summary>
        public void SelectAllKey() {
            var chbTemp = cvButtons.Children;
            foreach (var item in chbTemp) {
                var chb = (CheckBox)item;
                // Checking a selectable key raises Checked, so _newSelectedKeys grows along with
                // the visible selection.
                chb.IsChecked = true;
            }
        }

        /// <summary>
        /// 取消选中
        /// </summary>
        public void CancelSelectAll() {
            var chbTemp = cvButtons.Children;
            foreach (var item in chbTemp) {
                var chb = (CheckBox)item;
                // Unchecking raises Unchecked on selectable keys, which removes their ids from
                // _newSelectedKeys.
                chb.IsChecked = false;
            }
        }

        /// <summary>
        /// 刷新键盘信息
        /// </summary>
        public void ReLoadKeyboardInformation() {
            // Rebuilds the key layout from the device's current travel settings. Keys bound since
            // the last build turn into markers, and all selections are cleared.
            InitButtonInfo(_currentDevice);
        }
    }
}
