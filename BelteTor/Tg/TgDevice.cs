using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Media;

namespace BelteTor
{
    /// <summary>
    /// Base of the Tg products (TgKeyboard, TgMouse, TgDongle): the profiles read from the device,
    /// the Default/Custom key mode and the reset, the on-board profile switch and the
    /// profile-change notice of the DPI page (the LED regions are DeviceBase's). The class is partial: the keyboard side adds its
    /// travel and custom LED members in its own file.
    /// </summary>
    public abstract partial class TgDevice : TgDeviceBase
    {
        #region Events
        /// <summary> Selected profile changed (for the DPI page) </summary>
        public ProfileSelectedChangedEvent profileChangedDpiPage;
        #endregion

        #region Constructors
        protected TgDevice()
        {
        }

        protected TgDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected TgDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }
        #endregion

        #region LED
        /// <summary>
        /// Sends a region's frame to the device (LED Frame): the R, G, B of each LED, row by row
        /// (matrix[x, y] for x below mX, y below mY).
        /// </summary>
        public virtual bool SetHidLedFrame(byte regionId, Color[,] matrix, byte mX, byte mY)
        {
            byte[] colors = new byte[mX * mY * 3];
            for (int x = 0; x < mX; x++)
            {
                for (int y = 0; y < mY; y++)
                {
                    Color colour = matrix[x, y];
                    int index = (x * mY + y) * 3;
                    colors[index] = colour.R;
                    colors[index + 1] = colour.G;
                    colors[index + 2] = colour.B;
                }
            }
            return HidDevice.SetLedFrame(regionId, colors);
        }

        /// <summary> Puts the audio visualizer settings into the profile </summary>
        public void SetAudiovisualizerParam(int profile_sel, int regionSelId, byte asvMode, bool avsSyncedBg)
        {
            ProfileLedParam param = ObscProfiles[profile_sel].LedParams[regionSelId];
            param.AvsMode = asvMode;
            param.IsAvsBgSynced = avsSyncedBg;
        }

        /// <summary> Stores the brightness in the profile and sends it </summary>
        public bool SetLedBrigtness(byte profileId, byte ledId, byte level)
        {
            SaveBrightnessParam(profileId, ledId, level);
            return HidDevice.SetLedBrightness(profileId, ledId, level);
        }

        /// <summary> Passes each region's new frame to VirtualLedEffectFrameFunc </summary>
        public void SetVirtualLedEffectEventTriger(DeviceBase device)
        {
            LedInterface.OnSetVirtualLedEffect(device);
            if (VirtualLedEffectFrameFunc == null)
            {
                return;
            }
            foreach (TgLedRegion region in RegionList)
            {
                VirtualLedEffectFrameFunc(region.ID, region.LedFramMatrix);
            }
        }

        /// <summary> Initializes the effect state of all regions </summary>
        public void InitLedDynamicParam()
        {
            foreach (TgLedRegion region in RegionList)
            {
                region.InitLedDynamicParam();
            }
        }
        #endregion

        #region Profiles
        /// <summary> When the product has no default keys: the keys and DPI stages first read from the device (TakeDefaultKeys) </summary>
        private string DefaultKeysFile
        {
            get { return Path.Combine(profileDirectory, "Default.key"); }
        }

        /// <summary>
        /// With no stored profile, reads the device's profiles (GetMemorryProfile) and stores them;
        /// then loads the stored ones as DeviceBase does (the defaults when none could be read).
        /// A default profile without keys first takes the keys kept in DefaultKeysFile.
        /// </summary>
        public override bool GetProfiles()
        {
            ObservableCollection<ProfileBase> stored;
            GetHardDiskProfile(out stored);
            TakeDefaultKeys(null);
            for (int i = 0; stored.Count == 0 && i < MAX_MEMORY_PROFILE; i++)
            {
                ProfileBase profile;
                if (GetMemorryProfile(i, out profile))
                {
                    BackupHarddiskProfile(i, profile);
                }
            }
            return base.GetProfiles();
        }

        /// <summary>
        /// Reads profile selId (the device's slot selId + 1): the functions of the first count keys
        /// of keyIds in both layers and the effect of each LED region (one entry per region,
        /// AddRegionLedParams). The family's GetMemorryProfile then lets a default profile without
        /// keys (no file gives the product's key table) take them (TakeDefaultKeys).
        /// </summary>
        protected bool ReadMemorryProfile(int selId, int count, byte[] keyIds, out ProfileBase profile)
        {
            byte profileId = (byte)(selId + 1);
            profile = CreateProfile(selId, profileId, string.Format("Profile {0}", selId), true);
            AddRegionLedParams(profile);
            return count > 0 && GetKeyFunctionParamList(count, keyIds, profileId, ref profile.ButtonsParam, ref profile.FnButtonsParam)
                && (!(this is ILed) || this.GetLedParam(profileId, ref profile.LedParams));
        }

        /// <summary>
        /// A default profile without keys takes the keys and DPI stages kept in DefaultKeysFile or,
        /// the first time, those of read (then kept there); one with keys, or a device without a
        /// default, stays.
        /// </summary>
        protected void TakeDefaultKeys(ProfileBase read)
        {
            if (ProfileDefalut == null || ProfileDefalut.ButtonsParam.Count > 0)
            {
                return;
            }
            if (File.Exists(DefaultKeysFile))
            {
                using (FileStream stream = File.OpenRead(DefaultKeysFile))
                {
                    read = (ProfileBase)new BinaryFormatter { Binder = newBinder() }.Deserialize(stream);
                }
            }
            else if (read != null)
            {
                Directory.CreateDirectory(profileDirectory);
                using (FileStream stream = File.Create(DefaultKeysFile))
                {
                    new BinaryFormatter().Serialize(stream, read);
                }
            }
            if (read != null)
            {
                CopyKeyFunctions(ProfileDefalut, read);
                ProfileDefalut.DpiParam = Clone(read.DpiParam);
            }
        }

        /// <summary> Resets to the factory settings (Profile Reset) </summary>
        public override bool ResetProfile(byte profileId)
        {
            return HidDevice.SetProfileReset(profileId);
        }

        /// <summary>
        /// Default key mode: the current profile takes the default profile's key functions, is
        /// stored (ObscProfileBackup keeps the custom keys) and sent to the device.
        /// </summary>
        public override bool SetFunctionDefault()
        {
            return SetKeyFunctions(ProfileDefalut);
        }

        /// <summary>
        /// Custom key mode: the current profile takes back the key functions of its entry in
        /// ObscProfileBackup, is stored and sent to the device.
        /// </summary>
        public override bool SetFunctionBackup()
        {
            return SetKeyFunctions(CurrentProfileBackup);
        }

        /// <summary>
        /// Puts the key functions of source into the current profile (TakeKeyFunctions) and, for an
        /// on-board profile, sends every key to its layer (a keyboard's with Key Assignment, a
        /// mouse's with Button Assignment).
        /// </summary>
        private bool SetKeyFunctions(ProfileBase source)
        {
            ProfileBase profile = TakeKeyFunctions(source);
            if (profile == null)
            {
                return false;
            }
            bool result = true;
            for (int layer = 0; profile.IsOnBoard && layer < 2; layer++)
            {
                foreach (ProfileKeyButtonParam param in layer == 0 ? profile.ButtonsParam : profile.FnButtonsParam)
                {
                    result &= this is TgKeyboard ? HidDevice.SetKeyAssign(profile.ProfileId, param.KeyId, layer, param.FunctionId, param.Data, param.Data.Length)
                        : HidDevice.SetButtonAssign(profile.ProfileId, param.KeyId, layer, param.FunctionId, param.Data, param.Data.Length);
                }
            }
            return result;
        }
        #endregion

        #region Protected methods
        /// <summary> For an on-board profile also switches it on the device; tells the DPI page of the change too </summary>
        protected override void ProfileSelectedChangedFunc(byte profileId, int selectedId, int oldSelId)
        {
            if (ObscProfiles[selectedId].IsOnBoard)
            {
                HidDevice.SetProfileActive(profileId);
            }
            base.ProfileSelectedChangedFunc(profileId, selectedId, oldSelId);
            if (profileChangedDpiPage != null)
            {
                profileChangedDpiPage(profileId, selectedId, oldSelId);
            }
        }
        #endregion

        #region Custom LED
        /// <summary>
        /// Keeps the current profile (its region param's per-key colours) and sends the colours as
        /// the region's frame (LED Frame).
        /// </summary>
        public bool SaveCustomLed(ProfileLedParam param)
        {
            BackupHarddiskProfile(sel_profile_id, CurrentProfile);
            return HidDevice.SetLedFrame(param.RegionId, param.CustomColorList.ToArray());
        }
        #endregion
    }
}
