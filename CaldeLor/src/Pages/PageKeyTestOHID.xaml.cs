/*
 * Shows a live strip of the keys being pressed. While the page is loaded it listens to
 * MainWindow's keyboard event and puts a themed button at the front of wpKey for each key press.
 * On release it fades the matching button out over 800 ms and then removes it. fadingButtons
 * records buttons whose fade is still running. A repeated press of the same key therefore creates
 * a new button instead of counting one that is about to vanish.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BelteTor;
using UiLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageKeyTest.xaml 的交互逻辑
    /// </summary>
    public partial class PageKeyTestOHID : Page
    {
        int[] wTemp = new[] { 15, 30, 40, 20, 20, 50, 40, 35, 30, 25, 20 };
        HashSet<Button> fadingButtons = new HashSet<Button>();

        public PageKeyTestOHID()
        {
            InitializeComponent();
            InitPage();
            this.Loaded += new RoutedEventHandler(PageKeyTest_Loaded);
            this.Unloaded += new RoutedEventHandler(PageKeyTest_Unloaded);
        }

        private void PageKeyTest_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.KbdDataArrived += new MainWindow.KbdDataArrivedEvent(KeyboardDataArrived);
        }

        private void PageKeyTest_Unloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate instance removes the earlier subscription because delegates compare
            // equal by target and method. Without this line the unloaded page would keep receiving
            // input.
            MainWindow.KbdDataArrived -= new MainWindow.KbdDataArrivedEvent(KeyboardDataArrived);
        }

        private void InitPage()
        {
            wpKey.ItemHeight = 24;
        }

        #region//MainWindow中键盘输出的消息处理委托函数
        protected nint KeyboardDataArrived(int vk, int usageId, ushort flags)
        {
            this.ParseKeyboardData(vk, usageId, flags);
            return 0;
        }
        
        protected void ParseKeyboardData(int correctedVKey, int usageId, ushort flags)
        {
            // Events whose virtual key is 0 or 0xff are dropped entirely.
            if (correctedVKey != 0xff && correctedVKey != 0)
            {
                CharacterKey key = CharacterKey.GetKeyByUsageId(usageId);
                // Usage ids that the lookup cannot map come back with UsageId 0 and are ignored.
                if (key.UsageId != 0)
                {
                    // Bit 0 of flags selects the case: flags 0x00 is treated as a press and 0x01
                    // as a release.
                    if ((flags & 0x01) == 0)		// 按键按下
                    {
                        bool isExist = false;
                        foreach (Button button in wpKey.Children)
                        {
                            // A button counts as already shown only if it carries this key and is
                            // not fading out.
                            if (button.DataContext as CharacterKey == key && !fadingButtons.Contains(button))
                            {
                                isExist = true;
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            Button button = new Button();
                            button.Style = (Style)this.FindResource("KeyCaptureStyle");
                            if (Global.theme.Mode == ThemeColorIndex.LIGHT)
                            {
                                button.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
                                button.Foreground = new SolidColorBrush(Colors.Black);
                            }
                            else
                            {
                                button.Background = new SolidColorBrush(Color.FromRgb(64, 64, 64));
                                button.Foreground = new SolidColorBrush(Colors.White);
                            }
                            button.DataContext = key;
                            button.Margin = new Thickness(5, 0, 5, 0);
                            button.Height = 20;
                            // Inserting at index 0 keeps the newest key at the front of the panel.
                            wpKey.Children.Insert(0, button);
                        }
                    }
                    else							// 按键松开
                    {
                        foreach (Button button in wpKey.Children)
                        {
                            // The first match in panel order is faded, which is the most recently
                            // inserted button for that key.
                            if (button.DataContext as CharacterKey == key)
                            {
                                fadingButtons.Add(button);
                                AnimationEffect.OpacityAnimationShow(button, 1, 0, 800, new EventHandler(OpacityChanged_Completed));
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        public void OpacityChanged_Completed(object sender, EventArgs e)
        {
            // The Completed sender is the ClockGroup. The handler unsubscribes itself, then
            // recovers the button as the target of the first child animation.
            ClockGroup obj = sender as ClockGroup;
            if (obj != null)
            {
                obj.Completed -= new EventHandler(OpacityChanged_Completed);
                Button button = Storyboard.GetTarget((DoubleAnimation)obj.Children[0].Timeline) as Button;
                if (button != null)
                {
                    fadingButtons.Remove(button);
                    // The button is removed only if the panel still holds it.
                    if (wpKey.Children.Contains(button))
                    {
                        wpKey.Children.Remove(button);
                    }
                }
            }
        }
        #endregion
    }
}
