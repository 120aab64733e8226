/*
 * Builds an advanced settings page for one device by hosting sub-pages in frames and keeping their
 * backgrounds in step with the global theme. The constructor stores the window and device and
 * fills the frames according to what the device supports. Loaded and Unloaded then attach and
 * detach the theme handler, so the page listens to the global event only while it is shown.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
	public partial class PageAdvanceJm : PageAdvance
	{
		public PageAdvanceJm(MainWindow mainWindow, DeviceBase device)
		{
			InitializeComponent();
			InitPage(mainWindow, device);
			Loaded += PageAdvanceJm_Loaded;
			Unloaded += PageAdvanceJm_Unloaded;
		}

		/// <summary>
		/// 窗口类引用
		/// </summary>
		private MainWindow _mainWindow => _mainWnd as MainWindow;

		#region 事件处理

		void PageAdvanceJm_Loaded(object sender, RoutedEventArgs e)
		{
			ThemeChanged();
			// The theme is applied once right away, so the page is correct before any later theme
			// change fires the event.
			Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
		}

		void PageAdvanceJm_Unloaded(object sender, RoutedEventArgs e)
		{
			// Removing with a new delegate works because C# delegate removal matches target and
			// method, not instance; without it the global event would keep this page referenced.
			Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
		}

		#endregion

		/// <summary>
		/// 界面初始化
		/// </summary>
		/// <param name="mainWindow">主窗口指针</param>
		/// <param name="device">设备类指针</param>
		private void InitPage(MainWindow mainWindow, DeviceBase device)
		{
			_mainWnd = mainWindow;
			_currentDevice = device;

			// The battery frames are filled only for devices implementing IBattery; otherwise they
			// stay empty.
			if (_currentDevice is IBattery)
			{
				frameBattery.Navigate(new PageBatteryModule(_mainWindow, _currentDevice));
				frameBatteryManager.Navigate(new PageBatteryManageModule(_mainWindow, _currentDevice));
			}

			if (_currentDevice.IsSupportDpiLed)
			{
				PageDpiLed pageDpiLed = new PageDpiLed(_mainWindow, _currentDevice, true);
				pageDpiLed.IsMinSizeAble = Visibility.Hidden;
				frameDpiLed.Navigate(pageDpiLed);
			}
			else
			{
				// Without DPI LED support the LED frame is hidden and the battery frame is
				// stretched over 5 columns to take its place.
				frameDpiLed.Visibility = Visibility.Hidden;
                Grid.SetColumnSpan(frameBattery, 5);
			}
		}

		#region UI刷新

		/// <summary>
		/// 皮肤颜色更新
		/// </summary>
		private void ThemeChanged()
		{
			// Black mode uses a translucent black overlay (alpha 0x40); any other mode uses a
			// translucent light grey (alpha 0x80).
			if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Black)
			{
				frameBattery.Background = gdBatteryManager.Background = frameDpiLed.Background
					= new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0x40, 0x00, 0x00, 0x00));
			}
			else
			{
				frameBattery.Background = gdBatteryManager.Background = frameDpiLed.Background
					= new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(0x80, 0xE0, 0xE0, 0xE0));
			}
		}

		#endregion
	}
}
