/*
 * Lays a checkbox over each key of a keyboard product image so the user can pick keys for the
 * travel mode given by the open type, either by clicking or by dragging with the left button held.
 * Keys whose stored layout entry has a DKS, MT, TGL, Macro or ST function are drawn with a badge
 * icon instead and are left out of the selection. On Loaded the overlay is built and rebuilt on
 * each language change until Unloaded. Checked and Unchecked handlers keep a running list of key
 * ids, which GetQuickTriggerKeys copies into the owning stroke page.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageVirtualKeyboardOHIDV2.xaml 的交互逻辑
    /// </summary>
    public partial class PageVirtualKeyboardOHIDV2 : PageHyProduct
    {
        /// <summary>
        /// Fixed image size; it also centres the key overlay: each key is shifted by half of any
        /// extra canvas space, clamped at zero.
        /// </summary>
        private readonly double PRODUCT_IMAGE_WIDTH = 830;
        private readonly double PRODUCT_IMAGE_HEIGHT = 400;

        /// <summary>
        /// Optional callback, run after the page's own Loaded work.
        /// </summary>
        private PageLoadedEvent _pageLoadedEvent;
        public delegate void PageLoadedEvent(object sender, RoutedEventArgs e);

        /// <summary>
        /// Chosen by casting the constructor's int, so 0, 1 and 2 map to Normal, SingleTrigger and
        /// QuickTrigger; the value goes back to the device as an int when key labels are built.
        /// </summary>
        public enum OpenType
        {
            Normal,//一般的OpenType,Normal：普通键盘；SingleTrigger：单次触发；QuickTrigger：快捷触发；
            SingleTrigger,
            QuickTrigger
        }
        /// <summary>
        /// Key ids of selectable checkboxes currently checked, kept in step by the Checked and
        /// Unchecked handlers and emptied on every rebuild.
        /// </summary>
        List<byte> _newSelectedKeys = new List<byte>();
        private PageVirtualKeyboardOHIDV2.OpenType _openType;
        private PageStrokeHyOHIDV2 _hyTravelPage;
        /// <summary>
        /// The device must be an HyOHIDKeyboard, because InitPage reads its ImgTravel before any
        /// check.
        /// </summary>
        public PageVirtualKeyboardOHIDV2(DeviceBase device, int type,PageStrokeHyOHIDV2 pageStrokeHy)
        {
            InitializeComponent();
            _currentDevice = device;
            _hyTravelPage = pageStrokeHy;
            _openType = (OpenType)type;

            InitPage(device);

            Loaded += PageVirtualKeyboard_Loaded;
            PreviewMouseMove += PageVirtualKeyboard_PreviewMouseMove;
            Unloaded += PageVirtualKeyboard_Unloaded;

        }
        public PageVirtualKeyboardOHIDV2(DeviceBase device, int type,PageStrokeHyOHIDV2 pageStrokeHy,PageLoadedEvent pageLoadedEvent)
        {
            InitializeComponent();
            _currentDevice = device;
            _hyTravelPage = pageStrokeHy;
            _openType = (OpenType)type;
            _pageLoadedEvent = pageLoadedEvent;

            InitPage(device);

            Loaded += PageVirtualKeyboard_Loaded;
            PreviewMouseMove += PageVirtualKeyboard_PreviewMouseMove;
            Unloaded += PageVirtualKeyboard_Unloaded;

        }


        /// <summary>
        /// The overlay is built here rather than in the constructor, so cvButtons has its laid-out
        /// ActualWidth and ActualHeight for centring.
        /// </summary>
        private void PageVirtualKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            Global.LanguageChanged += LanguageChanged;

            if (_pageLoadedEvent != null)
            {
                _pageLoadedEvent.Invoke(sender, e);
            }


        }
        /// <summary>
        /// Drops the static event subscription so a page that is gone no longer rebuilds on
        /// language changes.
        /// </summary>
        private void PageVirtualKeyboard_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
        }

        public void InitPage( DeviceBase device)
        {
            var dev = device as HyOHIDKeyboard;
            imgProduct.Width = PRODUCT_IMAGE_WIDTH;
            imgProduct.Height = PRODUCT_IMAGE_HEIGHT;
            imgProduct.Source = dev.ImgTravel;
        }

        public double GetProductImageBottom()
        {
            // Maps the main window's screen origin through the image-to-scroll-viewer transform
            // and adds the image height.
            double imgBottom = imgProduct.TransformToAncestor(scvProduct).Transform(Global.MainWndHadle.PointToScreen(new Point(0, 0))).Y + imgProduct.Height;
            return imgBottom;
        }
        public void LanguageChanged()
        {
            this.InitButtonInfo(this._currentDevice);
        }
        public override void InitButtonInfo<T>(T device)
        {
            var dev = device as DeviceBase;
            var MyKeyDevice = device as HyOHIDKeyboard;
            if (MyKeyDevice == null) 
                return; 

            // Key labels are regenerated for the current open type, then the canvas and the
            // selection list are emptied, so any earlier checks are lost on rebuild.
            dev.ListTravelParams = MyKeyDevice.KeyTravelToLabelParam((int)_openType);
            cvButtons.Children.Clear();
            _newSelectedKeys.Clear();
            int iCount = dev.ListTravelParams.Count;

            for (int i = 0; i < iCount; i++)
            {
                var chkb = new CheckBox();
                // Layout info is read lazily, only when the device has none yet.
                if (MyKeyDevice.HyKeyParams == null || MyKeyDevice.HyKeyParams.Count==0)
                { 
                    MyKeyDevice.ReadLayoutInfo(ref MyKeyDevice.HyKeyParams); 
                }
                HyKeyParam BindKeyParam = null;
                if(i<= MyKeyDevice.HyKeyParams.Count)
                {
                    try
                    {
                        // Matches by key id, not by index; First throws when no entry matches, and
                        // the empty catch leaves BindKeyParam null, so the key is treated as
                        // selectable.
                        BindKeyParam = MyKeyDevice.HyKeyParams.First(p => p.KeyId == (byte)dev.ListTravelParams[i].KeyId);
                    }
                    catch
                    {

                    }

                }
                if (BindKeyParam != null)
                {
                    if (BindKeyParam.FunctionId == HyKeyTravelFunctionIndex.DKS || BindKeyParam.FunctionId == HyKeyTravelFunctionIndex.MT || BindKeyParam.FunctionId == HyKeyTravelFunctionIndex.TGL
                        || BindKeyParam.FunctionId == HyKeyTravelFunctionIndex.Macro || BindKeyParam.FunctionId == HyKeyTravelFunctionIndex.ST)
                    {

                        // Bound keys get only a style, a Tag icon path and a position: no handlers
                        // and no DataContext, and continue skips the selectable setup.
                        chkb.Style = this.FindResource("VirtualKeyStyle_Binded") as Style;
                        var currentKeyId = MyKeyDevice.KeyUsageIdToKeyId((short)dev.ListTravelParams[i].KeyId);
                        if (BindKeyParam.FunctionId == HyKeyTravelFunctionIndex.DKS)
                        { chkb.Tag = "/Images/KeyTravel/Dks_Purple.png"; }
                        else if (BindKeyParam.FunctionId == HyKeyTravelFunctionIndex.MT)
                        {
                            chkb.Tag = "/Images/KeyTravel/Mt_Purple.png";
                        }
                        else if (BindKeyParam.FunctionId == HyKeyTravelFunctionIndex.TGL)
                        {
                            chkb.Tag = "/Images/KeyTravel/Tgl_Purple.png";
                        }
                        else if (BindKeyParam.FunctionId == HyKeyTravelFunctionIndex.Macro)
                        {
                            chkb.Tag = "/Images/KeyTravel/Macro_Purple.png";
                        }
                        else if (BindKeyParam.FunctionId == HyKeyTravelFunctionIndex.ST)
                        {
                            chkb.Tag = "/Images/KeyTravel/ST_Purple.png";
                        }
                        

                        chkb.Width = dev.ListTravelParams[i].Width;
                        chkb.Height = dev.ListTravelParams[i].Height;
                        double sW = cvButtons.ActualWidth;
                        double sH = cvButtons.ActualHeight;
                        // Example: a canvas 1030 wide leaves 200 spare, so a key at Left 40 is
                        // placed at 140; a canvas narrower than 830 adds nothing.
                        double width = sW - PRODUCT_IMAGE_WIDTH > 0 ? sW - PRODUCT_IMAGE_WIDTH : 0;
                        double left = dev.ListTravelParams[i].Left + width / 2;
                        double height = sH - PRODUCT_IMAGE_HEIGHT > 0 ? sH - PRODUCT_IMAGE_HEIGHT : 0;
                        double top = dev.ListTravelParams[i].Top + height / 2;
                        Canvas.SetLeft(chkb, left);
                        Canvas.SetTop(chkb, top);
                        cvButtons.Children.Add(chkb);
                        continue;

                    }
                   
                }
                chkb.IsChecked = false;
                chkb.Style = this.FindResource("VirtualKeyStyle_TG") as Style;
                chkb.Checked += Chkb_Checked;
                chkb.Unchecked += Chkb_Unchecked;
                // Tag holds the key id boxed as is; the handlers unbox it as int, and
                // GetSelectKeys uses the int type to tell selectable keys from bound ones.
                chkb.Tag = dev.ListTravelParams[i].KeyId;
                chkb.PreviewMouseMove += Chkb_PreviewMouseMove;

                dev.ListTravelParams[i].CheckMarkVisibility = Visibility.Visible;
                // The travel param becomes the checkbox's DataContext, after its check mark is set
                // visible.
                chkb.DataContext = dev.ListTravelParams[i]; 
          
                chkb.Width = dev.ListTravelParams[i].Width;
                chkb.Height = dev.ListTravelParams[i].Height;

                double sW1 = cvButtons.ActualWidth;
                double sH1 = cvButtons.ActualHeight;
                double width1 = sW1 - PRODUCT_IMAGE_WIDTH > 0 ? sW1 - PRODUCT_IMAGE_WIDTH : 0;
                double left1 = dev.ListTravelParams[i].Left + width1 / 2;
                double height1 = sH1 - PRODUCT_IMAGE_HEIGHT > 0 ? sH1 - PRODUCT_IMAGE_HEIGHT : 0;
                double top1 = dev.ListTravelParams[i].Top + height1 / 2;
                Canvas.SetLeft(chkb, left1);
                Canvas.SetTop(chkb, top1);
                cvButtons.Children.Add(chkb);


            }
        }

        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            var chkb= sender as CheckBox;
            if (chkb != null)
            {
                int KeyId = (int)chkb.Tag;
                // The byte cast keeps only the low 8 bits of the id.
                _newSelectedKeys.Add((byte)KeyId);
            }
        }
        private void Chkb_Unchecked(object sender, RoutedEventArgs e)
        {
            var chkb = sender as CheckBox;
            if (chkb != null)
            {
                int KeyId = (int)chkb.Tag;
                // Remove drops only the first matching id.
                _newSelectedKeys.Remove((byte)KeyId);
            }
        }
        private void Chkb_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Drag-select only ever checks a box, never unchecks one.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var chkb = sender as CheckBox;
                if (chkb.IsChecked != true)
                {
                    // Hit testing is turned off so further mouse input does not reach the box and
                    // toggle it back; it is restored when the button is released.
                    chkb.IsHitTestVisible = false;
                    chkb.IsChecked = true;
                }

            }
        }
        private void imgProduct_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Every canvas child is a CheckBox, since the builder adds nothing else.
            foreach (CheckBox ele in cvButtons.Children)
            {
                ele.IsHitTestVisible = true;
            }
        }

        private void PageVirtualKeyboard_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Also restores hit testing when the button is released outside the image, where the
            // image's button-up handler would not fire; the event args passed are null.
            if (e.LeftButton == MouseButtonState.Released)
                imgProduct_PreviewMouseLeftButtonUp(sender, null);
        }

        /// <summary>
        /// 获取要快速触发的对应按键
        /// </summary>
        public void GetQuickTriggerKeys()
        {
            // A copy is handed over, so later edits here do not change the owning page's list.
            _hyTravelPage.QuickTriggerKeys = new List<byte>(_newSelectedKeys);
        }

        /// <summary>
        /// 一键全选
        /// </summary>
        public void SelectAllKey()
        {
            // Bound keys are checked too, but having no Checked handler, they never reach the
            // selection list; only boxes that change state raise Checked, so no id is added twice.
            foreach (CheckBox checkbox in cvButtons.Children)
            {
                checkbox.IsChecked = true;
            }
        }

        /// <summary>
        /// 一键全部取消
        /// </summary>
        public void CancelSelectAll()
        {
            foreach (CheckBox checkbox in cvButtons.Children)
            {
                checkbox.IsChecked = false;
            }
        }

        ///<summary>
        ///重新加载键盘信息
        ///</summary>
        public void ReLoadKeyboardInformation()
        {
            this.InitButtonInfo(_currentDevice);
        }
        /// <summary>
        /// Reads the checkboxes themselves rather than the tracked list.
        /// </summary>
        public List<byte> GetSelectKeys()
        {
            var selectKeys = new List<byte>();
            foreach (CheckBox checkbox in cvButtons.Children)
            {
                if (checkbox.IsChecked.Value && checkbox.Tag is int)
                {
                    // Ids must fit 0 to 255; a larger one makes byte.Parse throw.
                    selectKeys.Add(byte.Parse(checkbox.Tag.ToString()));
                }
                

            }
            return selectKeys;
        }
    }
}
