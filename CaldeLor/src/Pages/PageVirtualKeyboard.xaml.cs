/*
 * Builds a check-box overlay for a Hy keyboard's key picture and reports the user's picks to a
 * PageStrokeHy. The constructors set the fixed-size picture and hook Loaded, Unloaded and
 * mouse-move. Loaded builds the overlay through InitButtonInfo and rebuilds it on each language
 * change until Unloaded. In QuickTrigger mode the Checked and Unchecked events keep
 * _newSelectedKeys current, while single-trigger picks are read from IsChecked when
 * GetAllCheckKeyAndTravel runs. A left-button drag checks keys and turns off their hit testing,
 * and a release turns it back on.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// The key picture of the Hy travel keyboards on PageStrokeHy: one check box per key over the
    /// product picture. In Normal mode the keys are only shown; in SingleTrigger and QuickTrigger
    /// mode they can be picked (also by dragging), and the picks go back to the stroke page.
    /// </summary>
    public partial class PageVirtualKeyboard : PageHyProduct
    {
        public delegate void PageLoadedEvent(object sender, RoutedEventArgs e);

        private readonly double PRODUCT_IMAGE_WIDTH = 830;
        private readonly double PRODUCT_IMAGE_HEIGHT = 400;

        /// <summary>
        /// Stays null unless the four-argument constructor is used, in which case Loaded calls it
        /// after the overlay is built.
        /// </summary>
        private PageLoadedEvent _pageLoadedEvent;
        private PageStroke.OpenType _openType;
        private PageStrokeHy _hyTravelPage;
        private List<byte> _newSelectedKeys = new List<byte>();

        public PageVirtualKeyboard(DeviceBase device, int type, PageStrokeHy pageStrokeHy)
        {
            InitializeComponent();
            _currentDevice = device;
            _hyTravelPage = pageStrokeHy;
            _openType = (PageStroke.OpenType)type;
            imgProduct.Width = PRODUCT_IMAGE_WIDTH;
            imgProduct.Height = PRODUCT_IMAGE_HEIGHT;
            imgProduct.Source = device.ImgTravel;
            // The key positions use the canvas size, which is known only after layout.
            Loaded += PageVirtualKeyboard_Loaded;
            PreviewMouseMove += PageVirtualKeyboard_PreviewMouseMove;
            Unloaded += PageVirtualKeyboard_Unloaded;
        }

        /// <summary>
        /// Chains to the first constructor, so the handlers are hooked before the callback is
        /// stored; this still works because the callback is first read on Loaded.
        /// </summary>
        public PageVirtualKeyboard(DeviceBase device, int type, PageStrokeHy pageStrokeHy, PageLoadedEvent pageLoadedEvent) : this(device, type, pageStrokeHy)
        {
            _pageLoadedEvent = pageLoadedEvent;
        }

        private void PageVirtualKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            LanguageChanged();
            // Global is static, so the Unloaded handler removes this subscription to stop an
            // unloaded page from rebuilding.
            Global.LanguageChanged += LanguageChanged;
            _pageLoadedEvent?.Invoke(sender, e);
        }

        private void PageVirtualKeyboard_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.LanguageChanged -= LanguageChanged;
        }

        public void LanguageChanged()
        {
            InitButtonInfo(_currentDevice);
        }

        /// <summary> Screen Y of the bottom of the product image (dialogs go below it) </summary>
        public double GetProductImageBottom()
        {
            // Offsets the main window's screen origin by the image's position in the scroll
            // viewer, then adds the image height; a window at screen Y 50 with the image 30 down
            // gives 80 + 400 = 480.
            double y = imgProduct.TransformToAncestor(scvProduct).Transform(Global.MainWndHadle.PointToScreen(new Point(0, 0))).Y;
            return y + imgProduct.Height;
        }

        public override void InitButtonInfo<T>(T device)
        {
            HyKeyboard drHy = device as HyKeyboard;
            if (drHy == null)
            {
                return;
            }
            // The int value of the open mode picks which key list the device builds, and the list
            // is stored on the device.
            drHy.ListTravelParams = drHy.KeyTravelToLabelParam((int)_openType);
            // Clearing both the canvas and the picks keeps repeated builds from stacking boxes or
            // keeping old keys.
            cvButtons.Children.Clear();
            _newSelectedKeys.Clear();
            // With a canvas 930 wide the spare 100 moves every key right by 50; a narrower canvas
            // gives 0.
            double offsetLeft = System.Math.Max(cvButtons.ActualWidth - PRODUCT_IMAGE_WIDTH, 0) / 2;
            double offsetTop = System.Math.Max(cvButtons.ActualHeight - PRODUCT_IMAGE_HEIGHT, 0) / 2;
            foreach (KeyTravelLabelParam param in drHy.ListTravelParams)
            {
                CheckBox chkb = new CheckBox();
                chkb.Width = param.Width;
                chkb.Height = param.Height;
                chkb.DataContext = param;
                chkb.Tag = param.KeyId;
                // Disabled boxes in Normal mode are also skipped by the drag handler, which checks
                // IsEnabled.
                chkb.IsEnabled = _openType != PageStroke.OpenType.Normal;
                if (_openType == PageStroke.OpenType.QuickTrigger)
                {
                    // Keys already on quick trigger, so that the stroke page can tell which were dropped.
                    if (param.BChecked && !_hyTravelPage.BackUpTriggerKeys.Contains((byte)param.KeyId))
                    {
                        _hyTravelPage.BackUpTriggerKeys.Add((byte)param.KeyId);
                    }
                    chkb.Checked += Chkb_Checked;
                    chkb.Unchecked += Chkb_Unchecked;
                }
                chkb.PreviewMouseMove += Chkb_PreviewMouseMove;
                Canvas.SetLeft(chkb, param.Left + offsetLeft);
                Canvas.SetTop(chkb, param.Top + offsetTop);
                cvButtons.Children.Add(chkb);
            }
        }

        private void Chkb_Checked(object sender, RoutedEventArgs e)
        {
            // Checked fires only on a change to checked, so each check adds the key once and
            // Remove takes out one match.
            _newSelectedKeys.Add((byte)(int)((CheckBox)sender).Tag);
        }

        private void Chkb_Unchecked(object sender, RoutedEventArgs e)
        {
            _newSelectedKeys.Remove((byte)(int)((CheckBox)sender).Tag);
        }

        private void Chkb_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            CheckBox chkb = sender as CheckBox;
            // A drag only checks boxes; turning off hit testing stops the rest of the drag and the
            // release from toggling the box back.
            if (e.LeftButton == MouseButtonState.Pressed && chkb.IsEnabled && chkb.IsChecked != true)
            {
                chkb.IsHitTestVisible = false;
                chkb.IsChecked = true;
            }
        }

        private void imgProduct_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            foreach (CheckBox chkb in cvButtons.Children)
            {
                chkb.IsHitTestVisible = true;
            }
        }

        private void PageVirtualKeyboard_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A move with the button up means the press ended, perhaps away from the image, so hit
            // testing is restored here too; the null argument is never read.
            if (e.LeftButton == MouseButtonState.Released)
                imgProduct_PreviewMouseLeftButtonUp(sender, null);
        }

        /// <summary> Hands the selected single-trigger keys to the travel page </summary>
        public void GetAllCheckKeyAndTravel()
        {
            // Appends to the travel page's list without clearing it first.
            foreach (CheckBox chkb in cvButtons.Children)
            {
                if (chkb.IsChecked == true)
                {
                    _hyTravelPage.CheckSingTriggerKeys.Add((byte)(int)chkb.Tag);
                }
            }
        }

        /// <summary> Hands the selected quick-trigger keys to the travel page </summary>
        public void GetQuickTriggerKeys()
        {
            // A copy, so later picks on this page leave the travel page's list unchanged.
            _hyTravelPage.QuickTriggerKeys = new List<byte>(_newSelectedKeys);
        }

        public void SelectAllKey()
        {
            foreach (CheckBox chkb in cvButtons.Children)
            {
                // In QuickTrigger mode each box that changes raises Checked or Unchecked, so
                // _newSelectedKeys follows these loops.
                chkb.IsChecked = true;
            }
        }

        public void CancelSelectAll()
        {
            foreach (CheckBox chkb in cvButtons.Children)
            {
                chkb.IsChecked = false;
            }
        }
    }
}
