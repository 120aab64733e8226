/*
 * Shows a live strip of pressed keys. Each keyboard report arriving through
 * MainWindow.KbdDataArrived while the page is loaded is resolved to a CharacterKey. A press
 * inserts a themed button for that key at the front of wpKey, and a release starts an opacity
 * animation on the matching button. When the animation completes the button leaves both wpKey and
 * the fadingKeys set, which ParseKeyboardData checks so a key pressed again mid-fade gets a fresh
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using UiLibrary;
using System.Windows.Threading;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageKeyTestTg.xaml 的交互逻辑
    /// </summary>
    public partial class PageKeyTestTg : Page
    {
        public PageKeyTestTg()
        {
            InitializeComponent();

            InitPage();
            Loaded += new RoutedEventHandler(PageKeyTest_Loaded);
            Unloaded += new RoutedEventHandler(PageKeyTest_Unloaded);
        }

        void PageKeyTest_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow.KbdDataArrived += new MainWindow.KbdDataArrivedEvent(KeyboardDataArrived);
        }

        void PageKeyTest_Unloaded(object sender, RoutedEventArgs e)
        {
            MainWindow.KbdDataArrived -= new MainWindow.KbdDataArrivedEvent(KeyboardDataArrived);
        }

        private void InitPage()
        {
            wpKey.ItemHeight = 24;
        }
        protected IntPtr KeyboardDataArrived(int vk, int usageId, UInt16 flags)
        {
            ParseKeyboardData(vk, usageId, flags);
            return IntPtr.Zero;
        }
        /// <summary>
        /// Buttons whose release animation is running; they no longer count as showing their key.
        /// </summary>
        private readonly HashSet<Button> fadingKeys = new HashSet<Button>();
        int[] wTemp = new int[]
        {
            15,30,40,20,20,50,40,35,30,25,20
        };
        protected void ParseKeyboardData(int correctedVKey, int usageId, UInt16 flags)
        {
            // Reports with virtual key 0 or 0xFF are ignored, as are keys whose looked-up UsageId
            // is 0.
            if (correctedVKey != 0xFF && correctedVKey != 0)
            {
                CharacterKey currentKey = CharacterKey.GetKeyByUsageId(usageId);
                //判断非fn按键
                if (currentKey.UsageId != 0)
                {
                    //按下按键
                    if ((flags & 0x01) == 0)
                    {
                        // Adding is skipped when a non-fading button already shows this key, so
                        // repeated press reports for a held key keep a single button.
                        bool isFind = false;
                        foreach (Button item in wpKey.Children)
                        {
                            if (item.DataContext as CharacterKey == currentKey && !fadingKeys.Contains(item))
                            {
                                isFind = true;
                                break;
                            }
                        }

                        if (!isFind)
                        {
                            Button btn = new Button();
                            btn.Style = (Style)FindResource("KeyCaptureStyle");
                           
                            // Colors contrast with the theme: light gray with black text on dark,
                            // dark gray with white text on light.
                            if (Global.theme.Mode == ThemeColorIndex.Dark)
                            {
                                btn.Background = new SolidColorBrush(Color.FromRgb(192, 192, 192));
                                btn.Foreground = new SolidColorBrush(Colors.Black);
                            }
                            else
                            {
                                btn.Background = new SolidColorBrush(Color.FromRgb(64, 64, 64));
                                btn.Foreground = new SolidColorBrush(Colors.White);
                            }

                            btn.DataContext = currentKey;
                            btn.Margin = new Thickness(5, 0, 5, 0);
                            btn.Height = 20;

                            // Index 0 puts the newest key first.
                            wpKey.Children.Insert(0, btn);
                        }
                    }
                    //释放按键
                    else
                    {
                        // Only the first button bound to the key is animated and the loop returns
                        // at once; since presses insert at the front, that is the most recently
                        // added one. For example, press A, release, press A again: the second
                        // release animates the newer button.
                        foreach (Button key in this.wpKey.Children)
                        {
                            if (key.DataContext as CharacterKey == currentKey)
                            {
                                fadingKeys.Add(key);
                                AnimationEffect.OpacityAnimationShow(
                                    key,
                                    1,
                                    0,
                                    800,
                                    OpacityChanged_Completed);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the animation's clock group ends: it detaches itself, finds the button through
        /// the target of the first child animation, and drops that button from fadingKeys and, if
        /// still present, from wpKey.
        /// </summary>
        public void OpacityChanged_Completed(System.Object sender, EventArgs e)
        {
            ClockGroup animationClock = sender as ClockGroup;
            if (animationClock != null)
            {
                animationClock.Completed -= OpacityChanged_Completed;
                Button button = Storyboard.GetTarget((DoubleAnimation)animationClock.Children[0].Timeline) as Button;
                if (button != null)
                {
                    fadingKeys.Remove(button);
                }
                if (button != null && wpKey.Children.Contains(button))
                {
                    wpKey.Children.Remove(button);
                }
            }
        }
    }
}
