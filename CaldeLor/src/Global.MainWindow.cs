using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using BelteTor;
using HidSharp;
using LangLibrary;
using ToolLibrary;
using UsbHidDevice;

namespace CaldeLor
{
    /// <summary>
    /// What Global does with the main window: the device changes it reports, the input reports
    /// of the Qf and Ld devices, resets, closing, and the updates.
    /// </summary>
    public static partial class Global
    {
        public static MainWindow MainWndHadle;

        #region Device changes
        /// <summary>
        /// A device arrived (type 0 a product or receiver of the table, 1 a product reported by a
        /// receiver, 2 any other USB device). A new USB device needs a moment before its HID
        /// interfaces appear, so this waits up to 3 s for them on a worker thread, then updates the
        /// main window on its own thread.
        /// </summary>
        public static void WaitForDeviceArrival(MainWindow main, uint vid, uint pid, int type)
        {
            new Thread(() =>
            {
                for (int i = 0; type == 0 && i < 30 && !DeviceList.Local.GetHidDevices((int)vid, (int)pid).Any(); i++)
                    Thread.Sleep(100);
                main.Dispatcher.Invoke(new Action(() => DeviceChanged(main, 0, vid, pid, type)));
            }) { IsBackground = true }.Start();
        }

        public static void WaitForDeviceRemove(MainWindow main, uint vid, uint pid, int type)
        {
            main.Dispatcher.BeginInvoke(new Action(() => DeviceChanged(main, 1, vid, pid, type)));
        }

        /// <summary>
        /// The battery poll stops while the device lists change; the window then takes the new
        /// current device and rebuilds what changed.
        /// </summary>
        private static void DeviceChanged(MainWindow main, int changeType, uint vid, uint pid, int type)
        {
            if (type == 2)
            {
                main.WelverenDeviceChanged(changeType, vid, pid, type);
                return;
            }
            main.SetGetBatteryThread(false);
            main.WelverenDeviceChanged(changeType, vid, pid, type);
            main.SetCurrentDevice();
            main.UpdateDeviceStatus();
            main.SetGetBatteryThread(true);
        }

        /// <summary>
        /// The Qf and Ld devices tell their changes (DPI stage, lighting mode, the receiver's
        /// connection) in input reports, not through raw input: one worker per such device reads
        /// them and hands each report to the main window.
        /// </summary>
        public static void StartMonitorDevice()
        {
            var reading = new HashSet<string>();
            new Thread(() =>
            {
                while (true)
                {
                    foreach (var device in AllDevices.Concat(WirelessDongles).ToList())
                    {
                        if ((device is QfDevice || device is LdDevice || device is LdDongle) && device.DevicePath != null)
                        {
                            lock (reading)
                            {
                                if (!reading.Add(device.DevicePath))
                                    continue;
                            }
                            new Thread(() => ReadReports(device, reading)) { IsBackground = true }.Start();
                        }
                    }
                    Thread.Sleep(1000);
                }
            }) { IsBackground = true }.Start();
        }

        private static void ReadReports(DeviceBase device, HashSet<string> reading)
        {
            HidStream stream;
            var hid = DeviceList.Local.GetHidDevices().FirstOrDefault(d => d.DevicePath == device.DevicePath);
            if (hid != null && hid.TryOpen(out stream))
            {
                using (stream)
                {
                    stream.ReadTimeout = Timeout.Infinite;
                    var buffer = new byte[hid.GetMaxInputReportLength()];
                    try
                    {
                        while (true)
                        {
                            var data = buffer.Take(stream.Read(buffer, 0, buffer.Length)).ToArray();
                            MainWndHadle.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (device is QfDevice)
                                    MainWndHadle.QfNotificationProc(device, data);
                                else
                                    MainWndHadle.LdNotificationProc(device, data);
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // The device was removed or freed.
                        DebugString($"ReadReports {device.ProductName}: {ex.Message}");
                    }
                }
            }
            lock (reading)
            {
                reading.Remove(device.DevicePath);
            }
        }
        #endregion

        #region Reset and save
        /// <summary>
        /// Resets the profiles of AllDevices[devId]: the device's own on-board profiles unless it
        /// has already reset itself (isDeviceReset), the stored copies when clearStored, then reads
        /// them again. Raw input is ignored meanwhile (IsResetting).
        /// </summary>
        public static void WaitForResetProfile(int devId, Window owner, bool clearStored, bool isDeviceReset)
        {
            if (devId < 0 || devId >= AllDevices.Count)
                return;
            var device = AllDevices[devId];
            IsResetting = true;
            owner.Cursor = Cursors.Wait;
            if (!isDeviceReset)
            {
                foreach (var profile in device.ObscProfiles.ToList())
                    device.ResetProfile(profile.ProfileId);
            }
            if (clearStored)
                device.DeleteAllHarddiskProfile(device.profileDirectory);
            device.GetProfiles();
            owner.Cursor = null;
            IsResetting = false;
            JmDeviceReset?.Invoke();
            MainWndHadle?.UpdateDeviceStatus();
        }

        /// <summary>
        /// Before the program closes: stops the profile monitor, waits for each device's pending
        /// commands and frees it, so that no device thread keeps the process alive.
        /// </summary>
        public static void WaitForSave(Window owner)
        {
            if (owner != null)
                owner.Cursor = Cursors.Wait;
            if (bkgwGetBatteryStatus.IsBusy)
                bkgwGetBatteryStatus.CancelAsync();
            CurrDevice?.StopProfileMonitor();
            foreach (var device in AllDevices.Concat(WirelessDongles))
                device.Free();
        }
        #endregion

        #region Firmware update
        /// <summary>
        /// Starts the firmware updater TortaBex.exe beside the program for the device and waits
        /// for it to end, with the arguments LANG DEVICE THEME AUTOUPDATE DEVPATH. DEVICE names the
        /// updater's Files\DEVICE.dat: the name after "FirmwareUpdater_" of the tool the product
        /// names in FwUpdateTool (…_FirmwareUpdater_EM915_KBS.exe gives EM915_KBS), else the
        /// product's FwProductName with '_' for spaces. The devices are freed while it runs and
        /// scanned again after.
        /// </summary>
        public static void CallFirmUpdateTool(DeviceBase device, Window main, Window parent, bool autoUpdate)
        {
            string exe = Path.Combine(AppDirectory, "TortaBex.exe");
            if (!File.Exists(exe))
            {
                MessageBoxCustom(exe, Language.GetText(LangKey.FirmwareUpdate));
                return;
            }
            string tool = device.GetType().GetProperty("FwUpdateTool")?.GetValue(device) as string ?? "";
            int nameAt = tool.IndexOf("FirmwareUpdater_");
            string name = nameAt < 0 ? device.FwProductName.Replace(' ', '_') : Path.GetFileNameWithoutExtension(tool.Substring(nameAt + "FirmwareUpdater_".Length));
            // Theme 0 is the updater's LanbeRio colours, the ones of this program.
            string args = string.Format("{0} {1} 0 {2} \"{3}\"", CurrentLang.LangKey, name, autoUpdate ? 1 : 0, device.DevicePath);

            var mainWindow = main as MainWindow;
            mainWindow?.SetUpdateStatus(true);
            mainWindow?.SetGetBatteryThread(false);
            foreach (var dev in AllDevices.Concat(WirelessDongles))
                dev.Free();
            parent?.Hide();
            using (var process = Process.Start(exe, args))
            {
                while (!process.WaitForExit(100))
                    ToolLibrary.TimerEx.Delay(100);
            }
            parent?.Show();
            mainWindow?.SetUpdateStatus(false);
            if (mainWindow != null)
            {
                mainWindow.WelverenDeviceChanged(0, device.Vid, device.Pid, 0);
                mainWindow.UpdateDeviceStatus();
                mainWindow.SetGetBatteryThread(true);
            }
        }
        #endregion
    }
}
