using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using BelteTor;
using HidSharp;
using LangLibrary;
using UsbHidDevice;

namespace CaldeLor
{
    /// <summary>
    /// The devices: the product table, the scan of the HID devices, the current device, the
    /// battery poll, the text files and the firmware updater.
    /// </summary>
    public static partial class Global
    {
        #region Device lists
        public static ObservableCollection<DeviceBase> AllDevices = new ObservableCollection<DeviceBase>();
        /// <summary>
        /// AllDevices as it was before the last scan; MainWindow.UpdateDeviceStatus compares the two.
        /// </summary>
        public static List<DeviceBase> PreviousDevices = new List<DeviceBase>();
        public static List<DeviceBase> WirelessDongles = new List<DeviceBase>();
        /// <summary>
        /// vid &lt;&lt; 16 | pid of every product and receiver in the product table.
        /// </summary>
        public static List<uint> AllVidPid = new List<uint>();
        public static DeviceBase CurrDevice;
        public static int SelectedDeviceId = -1;
        public static bool IsResetting;
        #endregion

        #region Product table
        /// <summary>
        /// Wired products and receivers by vid &lt;&lt; 16 | pid, and the wireless products (IWireless)
        /// reached through a receiver, by the same key; each key with every class that names it.
        /// </summary>
        private static Dictionary<uint, List<Type>> _products;
        private static Dictionary<uint, List<Type>> _wirelessProducts;

        private static uint VidPid(uint vid, uint pid)
        {
            return vid << 16 | pid;
        }

        /// <summary>
        /// The product ids a receiver pairs with; null for a device that is not a receiver.
        /// </summary>
        private static ushort[] ConnectablePid(DeviceBase device)
        {
            return device.GetType().GetProperty("ConnectablePid")?.GetValue(device) as ushort[];
        }

        /// <summary>
        /// The state of the products a receiver pairs with (TgDongle, TgRTDongle, JmDongle: the
        /// receiver's own array, filled when it opens); null for a device that keeps none.
        /// </summary>
        private static ConnectParameter[] ConnectParam(DeviceBase device)
        {
            return device.GetType().GetProperty("ConnectParam")?.GetValue(device) as ConnectParameter[];
        }

        /// <summary>
        /// Builds the product table once from the product assemblies beside the program: every
        /// class of BelteTor.DeviceBase there with a () and an (object deviceObject) constructor.
        /// A () instance gives its vid and pid, and a receiver's ConnectablePid adds the products
        /// it pairs with to AllVidPid. Where several classes share a key, all are kept in the
        /// order found (the receiver classes of one receiver id each name other products).
        /// </summary>
        private static void LoadProductTable()
        {
            if (_products != null)
                return;
            _products = new Dictionary<uint, List<Type>>();
            _wirelessProducts = new Dictionary<uint, List<Type>>();
            string belteTor = typeof(DeviceBase).Assembly.GetName().Name;
            foreach (var file in Directory.GetFiles(AppDirectory, "*.dll"))
            {
                Type[] types;
                try
                {
                    var assembly = Assembly.LoadFrom(file);
                    if (!assembly.GetReferencedAssemblies().Any(a => a.Name == belteTor))
                        continue;
                    types = assembly.GetTypes();
                }
                catch (Exception ex)
                {
                    DebugString($"LoadProductTable {file}: {ex.Message}");
                    continue;
                }

                foreach (var type in types)
                {
                    if (type.IsAbstract || !typeof(DeviceBase).IsAssignableFrom(type)
                        || type.GetConstructor(Type.EmptyTypes) == null || type.GetConstructor(new[] { typeof(object) }) == null)
                        continue;
                    try
                    {
                        var product = (DeviceBase)Activator.CreateInstance(type);
                        uint key = VidPid(product.Vid, product.Pid);
                        var table = product is IWireless ? _wirelessProducts : _products;
                        if (!table.ContainsKey(key))
                            table.Add(key, new List<Type>());
                        table[key].Add(type);
                        if (!AllVidPid.Contains(key))
                            AllVidPid.Add(key);
                        foreach (var pid in ConnectablePid(product) ?? new ushort[0])
                        {
                            if (!AllVidPid.Contains(VidPid(product.Vid, pid)))
                                AllVidPid.Add(VidPid(product.Vid, pid));
                        }
                        product.Free();
                    }
                    catch (Exception ex)
                    {
                        DebugString($"LoadProductTable {type}: {ex.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Creates the class on each HID interface in turn (the family's transport opens only the
        /// interface it speaks) and keeps the first that opens; null when none does.
        /// </summary>
        private static DeviceBase CreateDevice(Type type, IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                var device = (DeviceBase)Activator.CreateInstance(type, path);
                if (device.IsActive)
                {
                    device.GetHardWare();
                    device.GetProfiles();
                    return device;
                }
                device.Free();
            }
            return null;
        }
        #endregion

        #region Device scan
        /// <summary>
        /// Scans the HID devices: each product of the table that is attached goes into AllDevices,
        /// each receiver into WirelessDongles, and each product a receiver reports connected goes
        /// into AllDevices through that receiver. A device object that is still attached on the same
        /// interface and still open is kept, with its pages; the others are freed. Returns as SetCurrentDevice.
        /// </summary>
        public static int CheckDevice()
        {
            LoadProductTable();
            var old = AllDevices.Concat(WirelessDongles).ToList();
            PreviousDevices = AllDevices.ToList();
            AllDevices.Clear();
            WirelessDongles.Clear();

            foreach (var hid in DeviceList.Local.GetHidDevices().GroupBy(d => VidPid((uint)d.VendorID, (uint)d.ProductID)))
            {
                var paths = hid.Select(d => d.DevicePath).ToList();
                List<Type> types;
                if (!_products.TryGetValue(hid.Key, out types))
                    continue;
                // A product keeps the first of its classes that opens; a receiver id stands once
                // for each receiver class that names it, each pairing the products it names.
                foreach (var type in types)
                {
                    var device = old.FirstOrDefault(d => d.IsActive && d.GetType() == type && paths.Contains(d.DevicePath))
                        ?? CreateDevice(type, paths);
                    old.Remove(device);
                    if (device == null)
                        continue;
                    if (ConnectablePid(device) == null)
                    {
                        AllDevices.Add(device);
                        break;
                    }
                    WirelessDongles.Add(device);
                    foreach (var param in ConnectParam(device) ?? new ConnectParameter[0])
                    {
                        if (param.Status == 0)
                            continue;
                        var wireless = old.FirstOrDefault(d => d.IsActive && d is IWireless && d.Vid == param.Vid && d.Pid == param.Pid && ((IWireless)d).DonglePath == device.DevicePath);
                        if (wireless != null)
                        {
                            old.Remove(wireless);
                            AllDevices.Add(wireless);
                        }
                        else
                        {
                            AddWirelessDevice(device, param.Vid, param.Pid);
                        }
                    }
                }
            }
            foreach (var device in old)
                device.Free();
            return SetCurrentDevice();
        }

        /// <summary>
        /// The scan again, after a HyOHID device changed its mode.
        /// </summary>
        public static int CheckDevice2()
        {
            return CheckDevice();
        }

        /// <summary>
        /// Creates the wireless product vid/pid on the receiver's interface and adds it to AllDevices.
        /// </summary>
        private static bool AddWirelessDevice(DeviceBase dongle, uint vid, uint pid)
        {
            List<Type> types;
            var device = _wirelessProducts.TryGetValue(VidPid(vid, pid), out types) ? CreateDevice(types[0], new[] { dongle.DevicePath }) : null;
            if (device == null)
                return false;
            ((IWireless)device).DongleName = dongle.ProductName;
            ((IWireless)device).DonglePath = dongle.DevicePath;
            AllDevices.Add(device);
            return true;
        }

        /// <summary>
        /// A device arrived: devType 0 a wired product or receiver (a new scan), 1 a wireless
        /// product reported by a receiver in WirelessDongles.
        /// </summary>
        public static int CheckDeviceArrival(uint vid, uint pid, int devType)
        {
            if (devType != 1)
                return CheckDevice();

            PreviousDevices = AllDevices.ToList();
            foreach (var dongle in WirelessDongles)
            {
                var connect = ConnectParam(dongle);
                int index = connect == null ? -1 : Array.FindIndex(connect, p => p.Pid == pid);
                if ((index >= 0 || Array.IndexOf(ConnectablePid(dongle), (ushort)pid) >= 0)
                    && !AllDevices.Any(d => d.Vid == vid && d.Pid == pid && d is IWireless)
                    && AddWirelessDevice(dongle, vid, pid))
                {
                    if (index >= 0)
                        connect[index].Status = 1;
                    break;
                }
            }
            return SetCurrentDevice();
        }

        /// <summary>
        /// A device left: devType 0 a wired product or receiver (a new scan), 1 a wireless product.
        /// </summary>
        public static int CheckDeviceRemove(uint vid, uint pid, int devType)
        {
            if (devType != 1)
                return CheckDevice();

            PreviousDevices = AllDevices.ToList();
            var device = AllDevices.FirstOrDefault(d => d.Vid == vid && d.Pid == pid && d is IWireless);
            if (device != null)
            {
                AllDevices.Remove(device);
                device.Free();
            }
            return SetCurrentDevice();
        }

        /// <summary>
        /// Keeps the current device if it is still attached, else takes the first one. Returns
        /// 1 when there is a current device that is active, else 0.
        /// </summary>
        public static int SetCurrentDevice()
        {
            int id = CurrDevice == null ? -1 : AllDevices.IndexOf(CurrDevice);
            if (id < 0 && CurrDevice != null)
                id = AllDevices.ToList().FindIndex(d => d.Vid == CurrDevice.Vid && d.Pid == CurrDevice.Pid);
            return SwitchDevice(id < 0 ? 0 : id);
        }

        /// <summary>
        /// Makes AllDevices[id] the current device.
        /// </summary>
        public static int SwitchDevice(int id)
        {
            if (id < 0 || id >= AllDevices.Count)
            {
                CurrDevice = null;
                SelectedDeviceId = -1;
                return 0;
            }
            CurrDevice = AllDevices[id];
            SelectedDeviceId = id;
            return CurrDevice.IsActive ? 1 : 0;
        }

        /// <summary>
        /// Whether the current device has its Fn button held.
        /// </summary>
        public static bool IsFnMode()
        {
            return CurrDevice != null && CurrDevice.IsFnButtonPressed;
        }
        #endregion

        #region Battery
        /// <summary>
        /// (device, status 0 discharge / 1 charge / 2 full, level) from the battery poll.
        /// </summary>
        public static Action<DeviceBase, byte, byte> BatteryCallback;
        public static BackgroundWorker bkgwGetBatteryStatus = NewBatteryWorker();

        /// <summary>
        /// Reads the battery of the device it is started with every 10 s until cancelled, and
        /// reports each reading through BatteryCallback on the thread that created it.
        /// </summary>
        private static BackgroundWorker NewBatteryWorker()
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (sender, e) =>
            {
                var device = e.Argument as DeviceBase;
                var battery = device as IBattery;
                while (battery != null && !worker.CancellationPending)
                {
                    byte level = 0, status = 0, reserved1 = 0, reserved2 = 0;
                    if (battery.GetBattery(ref level, ref status, ref reserved1, ref reserved2))
                        worker.ReportProgress(level, new object[] { device, status, level });
                    for (int i = 0; i < 100 && !worker.CancellationPending; i++)
                        Thread.Sleep(100);
                }
            };
            worker.ProgressChanged += (sender, e) =>
            {
                var args = (object[])e.UserState;
                BatteryCallback?.Invoke((DeviceBase)args[0], (byte)args[1], (byte)args[2]);
            };
            return worker;
        }
        #endregion

        /// <summary>
        /// A device left in its boot loader (DFU) by a broken update is only logged here: the
        /// updater finds it again when it is started for the product.
        /// </summary>
        public static void CheckDfu()
        {
            List<UsbHidDeviceBase> devices;
            UsbHidDeviceBase.ScanDfuDevice(out devices);
            foreach (var device in devices)
                DebugString($"DFU device {device.FilePath}");
        }

        #region Texts
        /// <summary>
        /// A text is the file {dir}\{ID}.txt: its name on the first line, 1 or 0 for SendText on
        /// the second, the text after.
        /// </summary>
        public static void ExportText(string dir, TextBase text)
        {
            File.WriteAllText(Path.Combine(dir, text.ID + ".txt"),
                text.Name + "\n" + (text.SendText ? "1" : "0") + "\n" + text.Text, Encoding.UTF8);
        }

        public static void DeleteText(string dir, TextBase text)
        {
            File.Delete(Path.Combine(dir, text.ID + ".txt"));
        }

        private static void LoadTexts()
        {
            DeviceBase.ObscTexts.Clear();
            var files = Directory.GetFiles(TextsDirectory, "*.txt")
                .Select(f => new { File = f, Id = int.TryParse(Path.GetFileNameWithoutExtension(f), out int id) ? id : -1 })
                .Where(f => f.Id >= 0).OrderBy(f => f.Id);
            foreach (var file in files)
            {
                var lines = File.ReadAllText(file.File, Encoding.UTF8).Split(new[] { '\n' }, 3);
                DeviceBase.ObscTexts.Add(new TextBase(file.Id, lines[0])
                {
                    SendText = lines.Length > 1 && lines[1] == "1",
                    Text = lines.Length > 2 ? lines[2] : string.Empty,
                    BindingKey = Language.GetText(LangKey.BindKey_Colon),
                    LengthKey = Language.GetText(LangKey.Length_Colon),
                });
            }
        }

        /// <summary>
        /// Reads the macros saved under MacroDirectory ({TheId}.mac) into ObscMacroPkg and ObscMacroInfo,
        /// which stay parallel, numbered as the macro pages number a new macro.
        /// </summary>
        private static void LoadMacros()
        {
            DeviceBase.ObscMacroPkg.Clear();
            DeviceBase.ObscMacroInfo.Clear();
            foreach (var file in Directory.GetFiles(MacroDirectory, "*." + MacroBase.FILE_EXT).OrderBy(f => f))
            {
                MacroPackage pkg = null;
                MacroPackage.ByteToMacroPackage(File.ReadAllBytes(file), ref pkg, theme);
                if (pkg == null)
                    continue;
                int count = DeviceBase.ObscMacroInfo.Count;
                pkg.macroInfo.Index = (count + 1).ToString();
                pkg.macroInfo.ID = count;
                pkg.macroInfo.BindingKey = Language.GetText(LangKey.KEY);
                pkg.macroInfo.ItemKey = Language.GetText(LangKey.ITEM);
                DeviceBase.ObscMacroPkg.Add(pkg);
                DeviceBase.ObscMacroInfo.Add(pkg.macroInfo);
            }
        }
        #endregion
    }
}
