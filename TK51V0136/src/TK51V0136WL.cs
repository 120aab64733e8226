/*
 * Wireless keyboard variant of TK51V0136 that reads its key and LED layout from the device, then
 * builds the profile list by checking saved disk profiles against the device and the default
 * profile. GetHardWare fills KeyButtonIdList and KeyButtonCount, which GetMemorryProfile then
 * passes to GetKeyFunctionParamList, so hardware must be read before profiles are loaded.
 * GetProfiles keeps _obscProfiles, ObscProfiles and ObscProfileBackup in step, stores the selected
 * index under the Ini key Profile/ID, and syncs the Win/Mac state into every profile. Profile
 * switches run on a background thread and are tracked through IsSwitchProfileFinished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using UsbHidDevice;

namespace BelteTor
{
    public class TK51V0136WL : TK51V0136, IWireless, ICheckCRC
    {
        string dongleName = "";
        public string DongleName { get { return dongleName; } set { dongleName = value; } }
        string donglePath = "";
        public string DonglePath { get { return donglePath; } set { donglePath = value; } }
        public TK51V0136WL() : base() { }
        public TK51V0136WL(object obj) : base(obj) { }

        public override int SetCounts
        {
            get
            {
                return 5;
            }
        }
        /// <summary>
        /// Allows 15 busy polls, against the 2 that the dongle class uses.
        /// </summary>
        public override int BusyGetCounts
        {
            get
            {
                return 15;
            }
        }
        /// <summary>
        /// Sends nothing and reports that no LED frame was set.
        /// </summary>
        public override bool SetLedFrame(DeviceBase device, int regionSortId, int interval, object obj)
        {
            return false;
        }

        public override bool GetHardWare()
        {
            Array.Clear(KeyButtonIdList, 0, KeyButtonIdList.Length);
            IsVirtual = new bool[256];
            bool ret = false;
            uint count = 0;
            byte[] keyList;
            int tryCounts = 0;
            // Retries up to 10 reads while the device lists fewer keys than the default profile
            // has buttons; after the last try the list is kept even if it is still short.
            do
            {
                keyList = new byte[256];
                count = (uint)HidDevice.GetKeyIdList(ref keyList, 256);
                KeyButtonIdList = keyList;
                tryCounts++;
            } while (count < ProfileDefalut.ButtonsParam.Count && tryCounts < 10);

            // Counts the non-zero ids across all 256 entries instead of trusting the count the
            // read returned, so a list with no non-zero entries makes the method fail.
            KeyButtonCount = 0;
            foreach (var item in KeyButtonIdList)
            {
                if (item != 0)
                {
                    KeyButtonCount++;
                }
            }
            ret = KeyButtonCount != 0;
            if (ret)
            {
                AddVirtualKey();
            }
            if (ret && IsLedDevice)
            {
                byte[] regionIdList = new byte[256];
                int tryCount = 0;
                do
                {
                    count = (uint)HidDevice.GetLedIdList(ref regionIdList, regionIdList.Length);
                    tryCount++;
                } while (count <= 0 && tryCount < 10);
                // The reported region count is replaced by 1, so only the first entry of
                // regionIdList becomes a region, however many the device listed.
                count = 1;
                ret = count != 0;
                if (!ret)
                {
                    return ret;
                }

                RegionList.Clear();
                for (int i = 0; i < count; i++)
                {
                    TgLedRegion region = new TgLedRegion();
                    region.LedId = regionIdList[i];
                    region.ID = i;
                    region.NameId = RegionNameLangId[i];
                    List<byte> effListId = new List<byte>();
                    ret = HidDevice.GetLedAttribute(region.LedId, out region.LedType, out region.Fps, out region.MatrixX, out region.MatrixY, out effListId);
                    if (ret)
                    {
                        region.EffectList.Clear();
                        foreach (var item in effListId)
                        {
                            // Keeps ids below NumberOfEffect plus the listed extra effects; any
                            // other id the device reports is dropped.
                            if (item < ((byte)LedEffect.NumberOfEffect))
                            {
                                region.EffectList.Add(item);
                            }
                            else if (
                                item == ((byte)LedEffect.FlowLight)
                                || item == ((byte)LedEffect.MouseMoveLight)
                                || item == ((byte)LedEffect.HeartRate)
                                || item == ((byte)LedEffect.LedSwitch)
                                || item == ((byte)LedEffect.TailLight)
                                || item == ((byte)LedEffect.LedEffectOff)
                                || item == ((byte)LedEffect.TyperLight)
                                || item == ((byte)LedEffect.AudioBreath)
                                )
                            {
                                region.EffectList.Add(item);
                            }
                        }
                        // In both branches LedType ends up as this class's LedRegionType entry for
                        // the index, replacing the value GetLedAttribute returned.
                        if (!(this is ILedV2))
                        {
                            region.LedType = LedRegionType[i];
                        }
                        region.LedType = LedRegionType[i];
                        region.InitLedDynamicParam();
                        this.SortLedEffect(i, ref region.EffectList);
                        RegionList.Add(region);
                    }
                }
            }
            // The battery readings go into locals that are not used afterwards, and the call does
            // not change ret.
            if (ret && this is IBattery)
            {
                IBattery battery = this as IBattery;
                byte batteryLevel = 0, chargeStatus = 0, batteryHealth = 0, batteryHealthStatus = 0;
                battery.GetBattery(ref batteryLevel, ref chargeStatus, ref batteryHealth, ref batteryHealthStatus);
            }
            if (ret && this is IPerformaceInterface)
            {
                byte status = 0;
                HidDevice.GetPerformaceStatus(ref status);
                var performaceInterface = this as IPerformaceInterface;
                if (performaceInterface != null)
                {
                    performaceInterface.PerformaceStatus = status;
                }
            }
            return ret;
        }
        /// <summary>
        /// Ignores the given device and reads the hardware of this one again.
        /// </summary>
        public override bool CopyHardWare(DeviceBase device)
        {
            return GetHardWare();
        }

        public override bool GetMemorryProfile(int selId, out ProfileBase profile)
        {
            // The range check only picks nativeId and the flag given to CreateProfile: selId 0
            // gives native id 1, while an out-of-range selId falls back to native id 1; ret is
            // then overwritten by the key read.
            bool ret = selId < MAX_MEMORY_PROFILE;
            byte nativeId = (byte)(ret ? selId + 1 : 1);

            byte[] name = new byte[121];
            uint nameLength = HidDevice.GetProfileName(nativeId, ref name, (byte)name.Length);
            string itemTitle = "";
            // The name is decoded as UTF-16; when the first byte is zero, decoding starts one byte
            // later.
            if (nameLength > 0)
            {
                if (name[0] != 0)
                {
                    itemTitle = Encoding.Unicode.GetString(name, 0, (int)nameLength);
                }
                else
                {
                    itemTitle = Encoding.Unicode.GetString(name, 1, (int)nameLength);
                }
            }
            // With no name the title comes from the native id minus one, so native id 1 gives
            // "Profile 0".
            if ("" == itemTitle)
                itemTitle = string.Format("Profile {0}", nativeId-1);
            profile = CreateProfile(selId, nativeId, itemTitle, ret);
            TgKeyboardProfile prf = profile as TgKeyboardProfile;
            // This result, not the range check above, decides the return value; LED parameters and
            // default keys are only added when the key read works.
            ret = base.GetKeyFunctionParamList(KeyButtonCount, KeyButtonIdList, nativeId, ref prf.ButtonsParam, ref prf.FnButtonsParam);
            if (ret && IsSupportLed)
            {
                this.GetLedParam<TK51V0136WL>(nativeId, ref prf.LedParams);
            }
            if (ret)
            {
                TakeDefaultKeys(profile);
            }
            return ret;
        }
        public override bool GetProfiles()
        {
            bool ret = false;
            int profileCount;
            byte[] ids;
            // The device must report at least one profile id, but the list is then replaced below.
            profileCount = (int)base.GetProfileIdList(out ids);
            if (profileCount == 0)
            {
                return false;
            }
            // Only native profile id 1 is handled, whatever the device listed.
            profileCount = 1;
            ids = new byte[] { 1 };
            byte activeNativeId = 1;
            ret = HidDevice.GetProfileActive(ref activeNativeId);
            if (!ret)
            {
                return false;
            }
            base.GetHardDiskProfile(out _obscProfiles);
            TakeDefaultKeys(null);

            bool needUpdate = false;
            for (int i = 0; i < profileCount; i++)
            {
                ProfileBase harddiskprf = null;
                // A disk profile with the right id counts as missing when its button or Fn-button
                // count differs from the default profile, so it gets rebuilt.
                foreach (var item in _obscProfiles)
                {
                    if (item.ProfileId == ids[i])
                    {
                        if (item.ButtonsParam.Count != ProfileDefalut.ButtonsParam.Count
                            || item.FnButtonsParam.Count != ProfileDefalut.FnButtonsParam.Count)
                        {
                            break;
                        }
                        harddiskprf = item;
                        break;
                    }
                }
                if (harddiskprf == null)
                {
                    int tryCounts = 0;
                    // Only the active profile is read from device memory, with up to two tries
                    // that each need matching button counts; other ids get a default profile, and
                    // ret keeps its previous value.
                    if (ids[i] == activeNativeId)
                    {
                        do
                        {
                            ret = this.GetMemorryProfile(activeNativeId - 1, out harddiskprf);
                            ret = ret && (harddiskprf.ButtonsParam.Count == ProfileDefalut.ButtonsParam.Count && harddiskprf.FnButtonsParam.Count == ProfileDefalut.FnButtonsParam.Count);
                            if (ret)
                            {
                                break;
                            }
                            else
                            {
                                tryCounts++;
                            }
                        } while (tryCounts < 2);

                    }
                    else
                    {
                        ProfileBase profile = CreateProfile(i, ids[i], string.Format("Profile {0}", i), true);
                        harddiskprf = Clone<ProfileBase>(profile);
                    }
                    // A failed device read stops the loop, and the method then returns false.
                    if (!ret)
                    {
                        break;
                    }
                    // Rebuilt profiles are written to disk, and needUpdate makes the list reload
                    // from disk afterwards.
                    base.BackupHarddiskProfile(i, harddiskprf);
                    needUpdate = true;
                }
            }
            if (!ret)
            {
                return false;
            }
            if (needUpdate)
            {
                base.GetHardDiskProfile(out _obscProfiles);
            }
            if (_obscProfiles.Count == 0)
            {
                return false;
            }

            // The backup is taken before the Win/Mac sync and taken again below if the sync
            // changed any profile.
            ObscProfileBackup = Clone(ObscProfiles);
            //当前选中的文件位置
            int firstSelProfileId = Convert.ToInt32(Ini.GetValue("Profile", "ID", "-1"));
            if (firstSelProfileId == -1)
            {
                firstSelProfileId = (int)(activeNativeId - (byte)1);
                Ini.SetValue("Profile", "ID", string.Format("{0}", firstSelProfileId));
            }
            else
            {
                //固件数据激活档位更改
                HidDevice.SetProfileActive((byte)(firstSelProfileId + 1));
            }
            _sel_profile_id = firstSelProfileId;
            _proactiveSelProfileId = firstSelProfileId;

            ProfileBase selProfile = null;
            foreach (var item in ObscProfiles)
            {
                if (item.ID == firstSelProfileId)
                {
                    selProfile = item;
                    break;
                }
            }
            // If no profile has the stored ID, the first profile is selected instead. The device
            // was already told the stored id above, and the Ini value is left unchanged.
            if (selProfile == null)
            {
                firstSelProfileId = 0;
                _sel_profile_id = firstSelProfileId;
                _proactiveSelProfileId = firstSelProfileId;
                selProfile = ObscProfiles[0];
            }
            if (this is TK51V0136WL)
            {
                TK51V0136WL keyboard = this;
                if (keyboard != null && keyboard.IsSuportWinLock)
                {
                    //同步win/mac模式状态
                    bool winlock = false, macmode = false;
                    if (keyboard.IsSuportWinLock)
                    {
                        keyboard.GetWinMacStatus(ref winlock, ref macmode);
                    }
                    keyboard.IsWinLock = winlock;
                    keyboard.IsMacMode = macmode;

                    bool needUpdate1 = false;
                    //同步工作模式 win/mac硬件工作模式
                    for (int i = 0, len = ObscProfiles.Count; i < len; i++)
                    {
                        // Each profile whose IsMacMode differs from the device is changed on a
                        // clone by SetWinMacStatus, then copied back in place.
                        ProfileBase profile = Clone<ProfileBase>(ObscProfiles[i]);
                        if (profile != null && keyboard.IsMacMode != profile.IsMacMode)
                        {
                            keyboard.SetWinMacStatus(keyboard.IsWinLock, keyboard.IsMacMode, ref profile);
                            ObscProfiles[i].Copy(profile);
                            needUpdate1 = true;
                        }
                    }
                    if (needUpdate1)
                    {
                        ObscProfileBackup = Clone(ObscProfiles);
                    }
                }
            }

            this.CheckTextFunction();
            this.CheckMacroFunction();
            ObservableCollection<ProfileInfomation> infoList = new ObservableCollection<ProfileInfomation>();
            // IDs are renumbered 0 to n-1 in list order, and the info list reuses those indexes
            // together with each profile's native id and name.
            for (int i = 0; i < ObscProfiles.Count; i++)
            {
                ObscProfiles[i].ID = (i);
                ProfileInfomation info = new ProfileInfomation(i, ObscProfiles[i].ProfileId, ObscProfiles[i].Name);
                infoList.Add(info);
            }
            ObscProfileInfo = infoList;

            if (this is TgDeviceBase || this is ITgTravelV2)
            {
                this.ReadTravelInformation();
            }
            return ret;
        }
        /// <summary>
        /// Starts no profile monitor for this device.
        /// </summary>
        public override void InitProfileMonitor()
        {
            return;
        }

        /// <summary>
        /// The switch runs on a background thread; IsSwitchProfileFinished stays false until it
        /// completes, and it is set back to true once the background work ends.
        /// </summary>
        protected override void ProfileSelectedChangedFunc(byte profileId, int selectedId, int oldSelId)
        {
            IsSwitchProfileFinished = false;
            ThreadStart thdStart = new ThreadStart(() =>
            {
                // A negative selection does nothing beyond marking the switch as finished.
                if (selectedId < 0)
                {
                    IsSwitchProfileFinished = true;
                    return;
                }
                // Every non-negative selection resets the Fn layer to 0.
                sel_fn_layer = 0;
                byte profileActivedNativeId = 0;
                // A negative oldSelId skips the Ini write, the device switch and the event, and
                // only marks the switch as finished.
                if (oldSelId >= 0)
                {

                    // The new index is saved even when it matches the old one.
                    Ini.SetValue("Profile", "ID", selectedId.ToString());
                    if (selectedId != oldSelId)
                    {
                        // profileActivedNativeId is still 0 here, because it is only assigned
                        // after this call.
                        this.SetProfileActive(profileId, profileActivedNativeId);
                        int tryCounts = 0;
                        do
                        {
                            ProfileBase harddiskProfile = null;
                            if (this.GetMemorryProfile(selectedId, out harddiskProfile))
                            {
                                if (harddiskProfile.ButtonsParam.Count == ProfileDefalut.ButtonsParam.Count
                                && harddiskProfile.FnButtonsParam.Count == ProfileDefalut.FnButtonsParam.Count)
                                {
                                    // While the cached profile still equals the default, it is
                                    // replaced by the device data and all profiles are backed up.
                                    // Otherwise the cached profile is kept and passed to
                                    // CheckAndSetSensor and CheckAndSetLed.
                                    if (ObscProfiles[selectedId].CompareProfileParam(this.ProfileDefalut))
                                    {
                                        this.ObscProfiles[selectedId].Copy(harddiskProfile);
                                        this.BackupHarddiskProfiles(ObscProfiles);
                                    }
                                    else
                                    {
                                        CheckAndSetSensor(ObscProfiles[selectedId]);
                                        CheckAndSetLed(ObscProfiles[selectedId]);
                                    }
                                    break;
                                }
                            }
                            tryCounts++;
                        } while (tryCounts < 2);
                        // Raised after up to two read attempts, whether or not a valid profile was
                        // read.
                        if (ProfileSelectedChanged != null)
                        {
                            ProfileSelectedChanged(profileId, selectedId, oldSelId);
                        }
                    }
                    profileActivedNativeId = this.ObscProfiles[oldSelId].ProfileId;
                }
                IsSwitchProfileFinished = true;
            });
            Thread thd = new Thread(thdStart);
            thd.Start();
            // Runs on the calling thread right after the worker starts, without waiting for it, so
            // it can run before the switch completes.
            if (this.SwicthProfilesNotifty != null)
                this.SwicthProfilesNotifty();
        }

        /// <summary>
        /// Profile switching is reported as not enabled for this device.
        /// </summary>
        public override bool IsSwicthProfilesEnabel
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Linking is reported as not supported.
        /// </summary>
        public override bool IsSupportLink => false;
    }
}
