using System.Windows;

namespace BelteTor
{
    /// <summary>
    /// Key names and key strings of the Tg keyboards: the named key ids the products test, the
    /// key-id-to-string table, the LED effect ids and speeds of the software effects, the label
    /// of a key on the travel pages, and the switch of the active profile.
    /// </summary>
    public abstract partial class TgKeyboard
    {
        #region Enums
        /// <summary>
        /// Key ids named by the products (TK51QF0163). No file gives their values: they are numbered in
        /// order from 1 (0 is the empty key).
        /// </summary>
        public enum RealKeyIndex
        {
            Win = 1,
            VolumneUp,
            VolumneDown,
            Fn,
        }

        /// <summary>
        /// Multimedia key ids (TK51QF0163). No file gives their values: they are numbered in order from
        /// 0x100, above the byte ids the device reports, so that none equals a real key id.
        /// </summary>
        public enum MultimediaKeyIndex
        {
            ApMedia = 0x100,
            ApMail,
        }

        /// <summary>
        /// Ids of the keys that other key ids stand in for (TK51QRT0179's GetRealKeyId). No file gives their
        /// values: they are numbered in order from 0x100, above the byte ids the device reports.
        /// </summary>
        public enum KeyIdEnum
        {
            KEY_V3_TRACK_CLICK = 0x100,
            KEY_V3_EQ,
            KEY_V3_TIME_DATE,
            KEY_WIN_LOCK,
        }

        /// <summary>
        /// Effect ids of the regions (TK51V0136). No file gives their values. Ids below EffectIdEnd are
        /// the device's own effects: TK53HRT keeps the ids below 23 in the same place, so EffectIdEnd
        /// is 23; the others are numbered in order from 128, the first id of LedEffectIndex's
        /// software range.
        /// </summary>
        public enum EffectId : byte
        {
            EffectIdEnd = 23,
            EffectId_AVSStatic = 128,
            EffectId_AVSWave,
            EffectId_AVSThrob,
            EffectId_AVSRing,
            EffectId_AVSFold,
            EffectId_AVSBunbling,
            EffectId_AVSString,
            EffectId_AVSShuffle,
            EffectId_AVSJump,
            EffectId_AVSTunnel,
            EffectId_AVSFan,
            EffectId_Landscape,
            EffectId_StreamerTrail2,
            EffectId_GridBreathingLight2,
            EffectId_DuelLight2,
            EffectId_Stargazing2,
            EffectId_Ripples2,
            EffectId_Twinkle2,
            EffectId_AVSPulse,
            EffectId_AVSLeadeer,
            EffectId_AVSBounce,
            EffectId_StrackLight,
            EffectId_StreamerTrail,
            EffectId_GridBreathingLight,
        }

        /// <summary>
        /// Effect ids the wireless TK51V0136 keeps from the device's list (the other version read them
        /// from the program's Global.LedEffect). No file gives their values: NumberOfEffect is the
        /// same bound as EffectId.EffectIdEnd, and the effects after it are numbered in order.
        /// </summary>
        public enum LedEffect : byte
        {
            NumberOfEffect = EffectId.EffectIdEnd,
            FlowLight,
            MouseMoveLight,
            HeartRate,
            LedSwitch,
            TailLight,
            LedEffectOff,
            TyperLight,
            AudioBreath,
        }

        /// <summary>
        /// Speed of an LED effect (ProfileLedParam.Speed), as the speed slider sets it (1..3, 2 in
        /// the middle; a higher value runs faster).
        /// </summary>
        public static class LedSpeed
        {
            public const byte Slow = 1;
            public const byte Middle = 2;
            public const byte Fast = 3;
        }
        #endregion

        /// <summary>
        /// The string shown on each key (Value: key id). CaldeLor's keyboard page rewrites the keys
        /// whose symbol depends on the language; no file gives the strings of the others.
        /// </summary>
        public static KeyUnit[] KEY_ID_STRING_ARRAY = new KeyUnit[]
        {
            new KeyUnit(17) { KeyString = "`" },
            new KeyUnit(28) { KeyString = "-" },
            new KeyUnit(29) { KeyString = "=" },
            new KeyUnit(50) { KeyString = "[" },
            new KeyUnit(51) { KeyString = "]" },
            new KeyUnit(52) { KeyString = "\\" },
            new KeyUnit(70) { KeyString = ";" },
            new KeyUnit(71) { KeyString = "'" },
            new KeyUnit(79) { KeyString = "EU2" },
            new KeyUnit(87) { KeyString = "," },
            new KeyUnit(88) { KeyString = "." },
            new KeyUnit(89) { KeyString = "/" },
        };

        /// <summary> Makes profileId the keyboard's active profile (saveProfileId is the current one) </summary>
        public bool SetProfileActive(byte profileId, byte saveProfileId)
        {
            return profileId == saveProfileId || HidDevice.SetProfileActive(profileId);
        }

        /// <summary>
        /// Travel label of the key keyId at screen position id: its string, its place on the
        /// picture (3 inside the key) and its travel setting, showing the travel of the page
        /// (0: global, 1: single trigger, 2: quick trigger press) in mm.
        /// </summary>
        public virtual void SetKeyLabelParam(KeyTravelLabelParam label, int id, int keyId, TgTravelKeyParam travelParam, int pageIndex)
        {
            Rect position = GetKeyPosition(keyId);
            label.ID = id;
            label.KeyId = keyId;
            label.Content = GetKeyString(keyId);
            label.Left = position.Left + 3;
            label.Top = position.Top + 3;
            label.Width = position.Width - 6;
            label.Height = position.Height - 6;
            label.TgKeyTravelParam = travelParam;
            int steps = pageIndex == 2 ? travelParam.QuickTriggerPressTravel : pageIndex == 1 ? travelParam.SingleTriggerTravel : travelParam.Global_Travel;
            label.TravelValue = steps * TgTravelParam.Single_Step;
        }
    }
}
