/*
 * Keeps the notification check boxes in step with a global bit mask, and enables only the boxes
 * that at least one connected device supports. The checked states are read from
 * Global.NotificationFlag once, when the page is built. The enabled states are rebuilt on every
 * Load and on each MainWindow.DeviceChanged while the page is loaded. A user click writes one flag
 * back through Global.SetNotificationFlag.
 */
using System.Windows;
using System.Windows.Controls;

using BelteTor;

namespace CaldeLor
{
	public partial class PageSettingsNotification : NavigationPage
	{
		#region Construction and destructor
		public PageSettingsNotification()
		{
			InitializeComponent();
			InitPage();

			this.Loaded += PageSettingsNotification_Loaded;
			this.Unloaded += PageSettingsNotification_Unloaded;
		}
		private void PageSettingsNotification_Loaded(object sender, RoutedEventArgs e)
		{
			SetController();
			// The event is static, so it is removed on Unload to keep it from holding the page and
			// updating it while it is hidden.
			MainWindow.DeviceChanged += DeviceChanged;
		}
		private void PageSettingsNotification_Unloaded(object sender, RoutedEventArgs e)
		{
			MainWindow.DeviceChanged -= DeviceChanged;
		}
		/// <summary>
		/// Shared by the Checked and Unchecked events of all seven boxes.
		/// </summary>
		private void ChkbNotification_CheckeChanged(object sender, RoutedEventArgs e)
		{
			if (sender is CheckBox chkb)
			{
				// Only a box with focus, as after a user click, writes its flag. Changes made from
				// code, such as SetCheckBoxsStatus, leave the stored flags untouched.
				if (chkb.IsFocused)
				{
					if (chkb == chkbDpi)
						Global.SetNotificationFlag(NotificationIndex.Dpi, chkb.IsChecked == true);
					else if (chkb == chkbHighEnergy)
						Global.SetNotificationFlag(NotificationIndex.HighEnergy, chkb.IsChecked == true);
					else if (chkb == chkbSleep)
						Global.SetNotificationFlag(NotificationIndex.Sleep, chkb.IsChecked == true);
					else if (chkb == chkbReprotRate)
						Global.SetNotificationFlag(NotificationIndex.HighReportRate, chkb.IsChecked == true);
					else if (chkb == chkbLowEnergy)
						Global.SetNotificationFlag(NotificationIndex.LowEnergy, chkb.IsChecked == true);
					else if (chkb == chkbLongDistanceMode)
						Global.SetNotificationFlag(NotificationIndex.LongDistanceMode, chkb.IsChecked == true);
					else if (chkb == chkbUpdateNotice)
						Global.SetNotificationFlag(NotificationIndex.UpdateNotice, chkb.IsChecked == true);
				}
			}
		}
		public override void PreInit() { }

		#endregion

		#region Private methods
		public void InitPage()
		{
			SetCheckBoxsStatus(Global.NotificationFlag);
		}
		public void SetController()
		{
			// This is the union of the features of all devices. Bits 0 to 6 map to the check boxes
			// in row order, and an empty device list leaves every box disabled.
			ushort enableFlag = 0;

			foreach (DeviceBase device in Global.AllDevices)
			{
				if (device.IsSupportDpi)
					enableFlag |= 1;
				if (device is IWireless)
				{
					if (device.IsSupportLed || (device is IDpiLed))
						enableFlag |= 2;
				}
				if (device is IWireless)
					enableFlag |= 4;
				if (device is IWireless && device.IsSupportDpi)
					enableFlag |= 8;
				// 2 << 3 is 16, the low-energy bit.
				if (device is IWireless && device is IBattery)
					enableFlag |= 2 << 3;
				// Bit 64 is set for any device, so the update box is enabled whenever at least one
				// device is present.
				enableFlag |= (1 << 6);
				if (device is JmDevice)
				{
					enableFlag |= (1 << 7);
					if (((JmDevice)device).IsSupprotLongDistanceMode)
					{
						// 2 << 4 is 32, the long-distance bit.
						enableFlag |= 2 << 4;
					}
				}
				if (device is HyOHIDDevice hyDevice && hyDevice.IsSupportReport)
				{
					// Report rate is enabled here even without wireless DPI support.
					enableFlag |= 8;
				}
			}

			// For example, a single wireless device with DPI and a battery but no LED gives
			// 1|4|8|16|64 = 93, which enables every box except high energy and long distance.
			chkbDpi.IsEnabled = ((enableFlag & 1) == 1);
			chkbHighEnergy.IsEnabled = ((enableFlag & 2) == (2));
			chkbSleep.IsEnabled = ((enableFlag & 4) == (4));
			chkbReprotRate.IsEnabled = ((enableFlag & 8) == (8));
			chkbLowEnergy.IsEnabled = ((enableFlag & 16) == (16));
			chkbLongDistanceMode.IsEnabled = ((enableFlag & 32) == (32));
			chkbUpdateNotice.IsEnabled = ((enableFlag & 64) == 64);
		}
		private void SetCheckBoxsStatus(ushort flag)
		{
			// Bit i of flag sets box i. For example, flag 65 checks only DPI and update. Bit 7 has
			// no branch and is ignored.
			for (int i = 0; i <= 7; i++)
			{
				if (i == 0)
					chkbDpi.IsChecked = ((flag >> i) & 1) == 1;
				else if (i == 1)
					chkbHighEnergy.IsChecked = ((flag >> i) & 1) == 1;
				else if (i == 2)
					chkbSleep.IsChecked = ((flag >> i) & 1) == 1;
				else if (i == 3)
					chkbReprotRate.IsChecked = ((flag >> i) & 1) == 1;
				else if (i == 4)
					chkbLowEnergy.IsChecked = ((flag >> i) & 1) == 1;
				else if (i == 5)
					chkbLongDistanceMode.IsChecked = ((flag >> i) & 1) == 1;
				else if (i == 6)
					chkbUpdateNotice.IsChecked = ((flag >> i) & 1) == 1;
			}
		}
		private void DeviceChanged()
		{
			SetController();
		}

		#endregion
	}
}
