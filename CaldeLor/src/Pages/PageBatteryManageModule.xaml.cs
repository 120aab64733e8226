/*
 * Shows a battery sleep-time slider whose positions map to entries of SleepTimeArray, and writes
 * the chosen time to the device when the mouse is released after a drag. On load it reads the
 * current time from the device, builds localized labels, applies theme colors and attaches
 * handlers; unload detaches them. Slider position p (1-based) indexes SleepTimeArray[p-1] and
 * SleepTimeString[p-1], so both arrays must be at least as long as the slider Maximum.
 */
using BelteTor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldeLor.Pages
{
	/// <summary>
	/// PageBatteryManageModule.xaml 的交互逻辑
	/// </summary>
	public partial class PageBatteryManageModule : Page
	{
		MainWindow _mainWindow;
		DeviceBase _currentDevice;

		/// <summary>
		/// Sized 10, larger than either sleep table (8 or 7 entries), so every table entry has a
		/// label slot; the extra slots stay null.
		/// </summary>
		string[] SleepTimeString = new string[10];
		// 0.5表示30秒钟
		double[] SleepTimeArray = new double[8] { 1, 3, 5, 10, 20, 30, 40, 0 };
		/// <summary>
		/// Serves as the slider's DataContext, holding the min, max and selected labels for
		/// binding.
		/// </summary>
		public SleepTimeData sleepTimeData = new SleepTimeData();

		public PageBatteryManageModule(MainWindow mainWindow, DeviceBase device)
		{
			InitializeComponent();
			InitPage(mainWindow, device);
			Loaded += PageLiftedModule_Loaded;
			Unloaded += PageLiftedModule_Unloaded;
		}

		#region 事件处理

		void PageLiftedModule_Loaded(object sender, RoutedEventArgs e)
		{
			SetSleepSliderValue();
			LanguageChanged();
			ThemeChanged();
			Global.LanguageChanged += new Global.LanguageSelectChangedEvent(LanguageChanged);
			Global.ThemeChanged += new Global.ThemeChangedEvent(ThemeChanged);
			// Passing true registers the handlers for events already marked handled, so the Slider
			// cannot swallow the mouse press and release.
			sliderSleepTime.AddHandler(Slider.PreviewMouseLeftButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown), true);
			sliderSleepTime.AddHandler(Slider.PreviewMouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp), true);
			sliderSleepTime.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SliderSleepTime_ValueChanged);
		}

		void PageLiftedModule_Unloaded(object sender, RoutedEventArgs e)
		{
			Global.LanguageChanged -= new Global.LanguageSelectChangedEvent(LanguageChanged);
			Global.ThemeChanged -= new Global.ThemeChangedEvent(ThemeChanged);
			sliderSleepTime.RemoveHandler(Slider.PreviewMouseLeftButtonDownEvent, new System.Windows.Input.MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonDown));
			sliderSleepTime.RemoveHandler(Slider.PreviewMouseLeftButtonUpEvent, new System.Windows.Input.MouseButtonEventHandler(SliderSleepTime_PreviewMouseLeftButtonUp));
			sliderSleepTime.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(SliderSleepTime_ValueChanged);
		}

		#endregion

		/// <summary>
		/// 界面初始化
		/// </summary>
		/// <param name="mainWindow">主窗口指针</param>
		/// <param name="device">设备类指针</param>
		private void InitPage(MainWindow mainWindow, DeviceBase device)
		{
			_mainWindow = mainWindow;
			_currentDevice = device;

			if (device is TgDevice)
			{
				// TG devices use a 7-entry table with 15 instead of 20 and no 40; the slider
				// Maximum below follows whichever table is chosen.
				SleepTimeArray = new double[7] { 1, 3, 5, 10, 15, 30, 0 };
			}

			sliderSleepTime.Minimum = 1;
			// Range is 1 to Length; for the default table position 8 maps to index 7, value 0,
			// shown as never.
			sliderSleepTime.Maximum = SleepTimeArray.Length;
			sliderSleepTime.Interval = 1;
			sliderSleepTime.SmallChange = 1;
			sliderSleepTime.LargeChange = 1;
			sliderSleepTime.TickFrequency = 1;
			sliderSleepTime.DataContext = sleepTimeData;
		}

		#region 更新界面
		/// <summary>
		/// Set by ValueChanged and checked on mouse-up together with _sliderMouseDown, so the
		/// device is written only after a press that changed the value.
		/// </summary>
		private bool _sliderValueChanged = false;

		private bool _sliderMouseDown = false;

		/// <summary>
		/// 语言文字更改
		/// </summary>
		private void LanguageChanged()
		{
			lbTitle.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.LBL_BATTERY_CONTROL);
			btnTip.ToolTip = Global.CurrentLang.GetString(LangLibrary.LangIndex.TIP_BUTTON_HELP);
			lbSleepTime.Content = Global.CurrentLang.GetString(LangLibrary.LangIndex.LBL_SLEEP_TIME);

			// 编辑英文时调整布局
			if (Global.CurrentLang.LangKey == "EN")
			{
				// English labels get a wider first column, 105 pixels against 75.
				this.gdContent.ColumnDefinitions[0].Width = new GridLength(105, GridUnitType.Pixel);
				if (SleepTimeArray[0] == 0.5)
				{
					sleepTimeData.MinValue = string.Format("30 sec");
				}
				else
				{
					sleepTimeData.MinValue = string.Format("{0} min", SleepTimeArray[0]);
				}
			}
			else
			{
				this.gdContent.ColumnDefinitions[0].Width = new GridLength(75, GridUnitType.Pixel);
				if (SleepTimeArray[0] == 0.5)
				{
					sleepTimeData.MinValue = string.Format("30 {0}", Global.CurrentLang.GetString(LangLibrary.LangIndex.LBL_SECOND));
				}
				else
				{
					sleepTimeData.MinValue = string.Format("{0} {1}", SleepTimeArray[0], Global.CurrentLang.GetString(LangLibrary.LangIndex.LBL_MINUTE));
				}
			}

			// The max label is always never, matching the 0 entry that ends both tables.
			sleepTimeData.MaxValue = string.Format("{0}", Global.CurrentLang.GetString(LangLibrary.LangIndex.LBL_NEVER));

			//增加表配置更改文字现时语言重新调用
			for (int i = 0; i < SleepTimeArray.Length; i++)
			{
				// Each entry gets a label: 0 becomes never, 0.5 becomes 30 seconds, and any other
				// value becomes minutes, e.g. 10 becomes "10 min" in English.
				if (SleepTimeArray[i] == 0)
				{
					SleepTimeString[i] = string.Format("{0}", Global.CurrentLang.GetString(LangLibrary.LangIndex.LBL_NEVER));
				}
				else if (SleepTimeArray[i] == 0.5)
				{
					if (Global.CurrentLang.LangKey == "EN")
					{
						SleepTimeString[i] = string.Format("30 sec");
					}
					else
					{
						SleepTimeString[i] = string.Format("30 {0}", Global.CurrentLang.GetString(LangLibrary.LangIndex.LBL_SECOND));
					}
				}
				else
				{
					if (Global.CurrentLang.LangKey == "EN")
					{
						SleepTimeString[i] = string.Format("{0} min", SleepTimeArray[i]);
					}
					else
					{
						SleepTimeString[i] = string.Format("{0} {1}", SleepTimeArray[i], Global.CurrentLang.GetString(LangLibrary.LangIndex.LBL_MINUTE));
					}
				}
			}
			// Refreshes the selected label in the new language; slider position 1 reads index 0.
			int value = (int)sliderSleepTime.Value - 1;
			sleepTimeData.SelectedValue = SleepTimeString[value];
		}

		/// <summary>
		/// 皮肤颜色更新
		/// </summary>
		private void ThemeChanged()
		{
			if (Global.theme.Mode == UiLibrary.ThemeColorIndex.Black)
			{
				lbTitle.Foreground = sliderSleepTime.BorderBrush = new SolidColorBrush(Global.COLOR_THEME);
				sliderSleepTime.Foreground = lbSleepTime.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
				btnTip.Foreground = new SolidColorBrush(Global.COLOR_WHITE);
				btnTip.Tag = "#313131";
				btnTip.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0xE0, 0xE0, 0xE0));
			}
			else
			{
				lbTitle.Foreground = sliderSleepTime.BorderBrush = new SolidColorBrush(Global.COLOR_SECONDARY);
				sliderSleepTime.Foreground = lbSleepTime.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
				btnTip.Foreground = new SolidColorBrush(Global.COLOR_BLACK);
				btnTip.Tag = "#F0F0F0";
				btnTip.BorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x31, 0x31, 0x31));
			}
		}

		#endregion

		#region 事件处理

		private void SliderSleepTime_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// If either flag is unset, nothing is sent and neither flag is reset.
			if (_sliderValueChanged && _sliderMouseDown)
			{
				_sliderValueChanged = false;
				_sliderMouseDown = false;

				int value = (int)(sender as Slider).Value - 1;// sender.Value为滑动条的值
				// A value of 0 is sent as 0 seconds, the no-sleep setting.
				double sleeptime = SleepTimeArray[value];
				// 0分钟----------不休眠
				if (Global.CurrDevice is IBattery device)
				{
					// JM devices show a wait-for-save notification when the call returns true; TG
					// devices send the same value without a notification.
					if (_currentDevice is JmDevice)
					{
						// Time goes to the device in seconds for the current profile: 10 min
						// becomes 600.
						if (BatteryInterface.SetBatteryTime2Sleep(device, Global.CurrDevice.CurrentProfile.ProfileId, (int)(sleeptime * 60)))
						{
							_mainWindow.ShowNotification(Global.CurrentLang.GetString(LangLibrary.LangIndex.TIP_WAITFORE_SAVE), true, Pages.NotificationIndex.WaitForSave, 1000);
						}
					}
					else if (_currentDevice is TgDevice)
					{
						// TG不用显示等地提醒，因为电量不是实时检测
						BatteryInterface.SetBatteryTime2Sleep(device, Global.CurrDevice.CurrentProfile.ProfileId, (int)(sleeptime * 60));
					}
				}

			}
		}

		private void SliderSleepTime_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			_sliderMouseDown = true;
		}

		private void SliderSleepTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			Slider slider = sender as Slider;
			if (slider != null)
			{
				// The slider range keeps the index within 0 to Length-1, so no bounds check is
				// made here.
				int index = (int)slider.Value - 1;
				this.sleepTimeData.SelectedValue = SleepTimeString[index];
			}
			_sliderValueChanged = true;
		}
		#endregion

		/// <summary>
		/// 设置Slider的值
		/// </summary>
		public void SetSleepSliderValue()
		{
			if (_currentDevice != null && _currentDevice.HasBattery)
			{
				// The device read goes through Global.CurrDevice, while the HasBattery check uses
				// _currentDevice.
				IBattery device = Global.CurrDevice as IBattery;
				int sleeptime = 0;
				if (BatteryInterface.GetBatteryTime2Sleep<BelteTor.IBattery>(device, Global.CurrDevice.CurrentProfile.ProfileId, ref sleeptime))
				{
					int i = 0;
					foreach (double d in SleepTimeArray)
					{
						// The device reports seconds, and integer division turns them into whole
						// minutes: 600 gives 10, which matches index 3 and sets the slider to 4.
						// Any value under 60 gives 0 and matches the never entry.
						if (d == (sleeptime / 60))
						{
							break;
						}
						i++;
					}
					// If no entry matches, the loop ends with i equal to Length and the slider
					// keeps its current position.
					if (i < SleepTimeArray.Length)
					{
						sliderSleepTime.Value = (double)(i + 1);
					}
				}
			}
		}
	}
}
