/*
 * Shows a live strip of the keys currently held down, fed by keyboard events that the page listens
 * to only while it is loaded. A press inserts a themed chip button for the key at the front of
 * wpKey, unless a live chip for that key already exists. A release starts an 800 ms fade on the
 * first chip for that key and records it in fadingKeys. When the fade ends,
 * OpacityChanged_Completed removes the chip. Because a fading chip is not counted as existing,
 * pressing a key again during the fade adds a new chip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using ToolLibrary;
using UiLibrary;
using LangLibrary;
using BelteTor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageKeyTest.xaml 的交互逻辑
    /// </summary>
    public partial class PageKeyTest : Page
    {
        private int[] wTemp = new int[] { 15, 30, 40, 20, 20, 50, 40, 35, 30, 25, 20 };
        /// <summary>
        /// Chips whose fade has started and which will be removed when it ends.
        /// </summary>
        private readonly HashSet<Button> fadingKeys = new HashSet<Button>();

        public PageKeyTest()
        {
            InitializeComponent();
            InitPage();
            this.Loaded += PageKeyTest_Loaded;
            this.Unloaded += PageKeyTest_Unloaded;
        }
        private void PageKeyTest_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing on Loaded and unsubscribing on Unloaded ties event delivery to the page
            // being shown. It also stops the static event from keeping a discarded page alive.
            MainWindow.KbdDataArrived += KeyboardDataArrived;
        }
        private void PageKeyTest_Unloaded(object sender, RoutedEventArgs e)
        {
            MainWindow.KbdDataArrived -= KeyboardDataArrived;
        }
        private void InitPage()
        {
            // Rows are 24 units high, enough for the 20-unit chips set in ParseKeyboardData.
            this.wpKey.ItemHeight = 24;
        }
        protected IntPtr KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }
        protected void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Events whose virtual key is 0 or 0xff are skipped, as are usage IDs that resolve to
            // a key with UsageId 0.
            if (correctedVKey != 0xff && correctedVKey != 0)
            {
                var currKey = CharacterKey.GetKeyByUsageId(usageId);
                if (currKey.UsageId != 0)
                {
                    // Bit 0 of flags clear is treated as a press, and set is treated as a release.
                    if((flags & 0x01) == 0)
                    {
                        bool isExist = false;
                        foreach(Button btnChild in this.wpKey.Children)
                        {
                            var child = btnChild.DataContext as CharacterKey;
                            // Chips that are already fading are ignored. Example: press A, release
                            // A (the chip starts fading), then press A again: the loop finds no
                            // live A chip, so a second A chip is inserted at index 0.
                            if (child == currKey && !fadingKeys.Contains(btnChild))
                            {
                                isExist = true;
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            Button btnKey = new Button();
                            btnKey.Style = (Style)this.FindResource("KeyCaptureStyle");
                            // skin change
                            if (Global.theme.Mode == ThemeColorIndex.Light)
                            {
                                btnKey.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
                                btnKey.Foreground = new SolidColorBrush(Colors.Black);
                            }
                            else
                            {
                                btnKey.Background = new SolidColorBrush(Color.FromRgb(64, 64, 64));
                                btnKey.Foreground = new SolidColorBrush(Colors.White);
                            }
                            btnKey.DataContext = currKey;
                            btnKey.Margin = new Thickness(5, 0, 5, 0);
                            btnKey.Height = 20;
                            // Inserting at index 0 puts the newest key first, so on release the
                            // search below meets the newest chip for that key before any older
                            // fading one.
                            this.wpKey.Children.Insert(0, btnKey);
                            return;
                        }
                    }
                    else
                    {
                        // Only the first match is faded. Fading chips are not skipped here, so a
                        // chip that is already fading can be faded again.
                        foreach (Button btnChild in this.wpKey.Children)
                        {
                            var child = btnChild.DataContext as CharacterKey;
                            if (child == currKey)
                            {
                                fadingKeys.Add(btnChild);
                                UiLibrary.AnimationEffect.OpacityAnimationShow(btnChild, 1.0, 0, 800, OpacityChanged_Completed);
                                return;
                            }
                        }
                    }
                }
            }
        }
        public void OpacityChanged_Completed(object sender, EventArgs e)
        {
            // Works only when the completion sender is a ClockGroup. The handler unsubscribes
            // itself so the clock no longer holds a reference to the page.
            ClockGroup clock = sender as ClockGroup;
            if (clock != null)
            {
                clock.Completed -= OpacityChanged_Completed;
                // The chip is recovered from the storyboard target of the clock's first child
                // timeline, since the completion event does not pass the button directly.
                var btn = Storyboard.GetTarget(clock.Children[0].Timeline as DoubleAnimation) as Button;
                if (btn != null)
                {
                    fadingKeys.Remove(btn);
                    // Removes the chip from both fadingKeys and the panel. The Contains check
                    // means a chip that has already left the panel is skipped without error.
                    if (wpKey.Children.Contains(btn))
                    {
                        wpKey.Children.Remove(btn);
                    }
                }
            }
        }
    }
}
