/*
 * Holds the default settings of a TK51D profile. Two static tables give the assignment of each key
 * on the normal layer and on the Fn layer. SetDefaultParam turns these tables into ButtonsParam
 * and FnButtonsParam, then adds one LED setting per default region. Every constructor calls
 * SetDefaultParam, so a profile, however it is created, starts with this model's full key list and
 * LED regions. The copying constructor then applies the source profile on top of those defaults.
 */
using System;
using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// TK51D
    /// </summary>
    [Serializable]
    public class TK51DProfile : TgLedKeyboardProfile
    {
		#region パブリック メソッド
        /// <summary> コンストラクタ </summary> 
        public TK51DProfile()
        {
            // The base parameterless constructor runs first, then the defaults are loaded;
            // TK51D.Initialize uses this form for ProfileDefalut.
            SetDefaultParam();
        }

        /// <summary> コンストラクタ </summary> 
        public TK51DProfile(int id, byte profileId, string name, bool isOnBoard)
            : base(id, profileId, name, isOnBoard)
        {
            // The base constructor runs with id, profileId, name and isOnBoard before the defaults
            // below are loaded.
            SetDefaultParam();
        }

        /// <summary> コンストラクタ </summary> 
        public TK51DProfile(ProfileBase profile)
        {
            // Order matters: SetDefaultParam clears and refills the key and LED lists, so running
            // it after Copy would throw away what Copy had put there.
            SetDefaultParam();
            // At this point the lists already hold this model's complete default layout.
            Copy(profile);
        }

        /// <summary> デフォルトパラメータを設定 </summary> 
        public override void SetDefaultParam()
        {
            // Clearing first makes the method repeatable: calling it again rebuilds the lists
            // instead of appending a second set of keys.
            ButtonsParam.Clear();
            // s_keyMap is static, so its initializer has run before any instance constructor
            // reaches here, even though the field is declared further down. Entries are added in
            // array order, so ButtonsParam[i] matches s_keyMap[i]. Each table entry holds a key
            // id, a second number that is 6 for most keys, and a five-byte array.
            for (var i = 0; i < s_keyMap.Length; i++)
            {
                // Each profile receives ProfileKeyButtonParam objects built from the static
                // entries rather than the table's own objects.
                ButtonsParam.Add(new ProfileKeyButtonParam(s_keyMap[i]));
            }

            // The Fn layer is rebuilt the same way from s_fnKeyMap.
            FnButtonsParam.Clear();
            // s_fnKeyMap lists the same key ids in the same order as s_keyMap, so
            // FnButtonsParam[i] and ButtonsParam[i] refer to the same key id. Adding or moving a
            // key in one table without the other breaks that pairing.
            for (var i = 0; i < s_fnKeyMap.Length; i++)
            {
                // Key ids 1 to 13 and 98 sit after the row blocks in both tables, so they take the
                // last positions in both lists.
                FnButtonsParam.Add(new ProfileKeyButtonParam(s_fnKeyMap[i]));
            }

            // LED settings are rebuilt from scratch, one entry per default region,
            // DEFAULT_LED_REGION_COUNT in all.
            LedParams.Clear();
            // DEFAULT_LED_REGION_ID is read with the same index, so it needs at least
            // DEFAULT_LED_REGION_COUNT entries or the loop throws IndexOutOfRangeException.
            for (var i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                // A fresh ProfileLedParam per region, so no two regions share one settings object.
                var led = new ProfileLedParam();
                // Each region starts on effect 0x2 at full byte brightness (0xff), with speed 0
                // and no flag bits set.
                led.ActiveEffect = 0x2;/* 固定 赤 */
                led.Brightness = 0xff;
                led.Speed = 0;
                led.Flag = 0x00;
                // A new three-byte list per region, 0xff followed by two zeros, matching the
                // fixed-red note; because the list is created inside the loop, regions never share
                // one list.
                led.ColorList = new List<byte> { 0xff, 0x0, 0x0 };
                // The region id, not the loop index, ties this setting to a region; the index only
                // picks the id from DEFAULT_LED_REGION_ID.
                led.RegionId = DEFAULT_LED_REGION_ID[i];
                // LedParams ends up in the same order as DEFAULT_LED_REGION_ID.
                LedParams.Add(led);
            }
        }
        #endregion

        /// <summary> キー定義 </summary> 
        static readonly ProfileKeyButtonParam[] s_keyMap =
        {
			//row1
            new ProfileKeyButtonParam(17/*Esc*/, 6, new byte[] { 0, 0x35, 0, 0, 0 }),
            new ProfileKeyButtonParam(18/*1*/, 6, new byte[] { 0, 0x1E, 0, 0, 0 }),
            new ProfileKeyButtonParam(19/*2*/, 6, new byte[] { 0, 0x1F, 0, 0, 0 }),
            new ProfileKeyButtonParam(20/*3*/, 6, new byte[] { 0, 0x20, 0, 0, 0 }),
            new ProfileKeyButtonParam(21/*4*/, 6, new byte[] { 0, 0x21, 0, 0, 0 }),
            new ProfileKeyButtonParam(22/*5*/, 6, new byte[] { 0, 0x22, 0, 0, 0 }),

            new ProfileKeyButtonParam(23/*6*/, 6, new byte[] { 0, 0x23, 0, 0, 0 }),
            new ProfileKeyButtonParam(24/*7*/, 6, new byte[] { 0, 0x24, 0, 0, 0 }),
            new ProfileKeyButtonParam(25/*8*/, 6, new byte[] { 0, 0x25, 0, 0, 0 }),
            new ProfileKeyButtonParam(26/*9*/, 6, new byte[] { 0, 0x26, 0, 0, 0 }),
            new ProfileKeyButtonParam(27/*0*/, 6, new byte[] { 0, 0x27, 0, 0, 0 }),
            new ProfileKeyButtonParam(28/*ー*/, 6, new byte[] { 0, 0x2D, 0, 0, 0 }),
            new ProfileKeyButtonParam(29/*^*/, 6, new byte[] { 0, 0x2E, 0, 0, 0 }),
            new ProfileKeyButtonParam(31/*BackSpace*/, 6, new byte[] { 0, 0x2A, 0, 0, 0 }),

			new ProfileKeyButtonParam(39/*DELETE*/, 6, new byte[] { 0, 0x2B, 0, 0, 0 }),

			//row2
            new ProfileKeyButtonParam(40/*Tab*/, 6, new byte[] { 0, 0x14, 0, 0, 0 }),
            new ProfileKeyButtonParam(41/*Q*/, 6, new byte[] { 0, 0x1A, 0, 0, 0 }),
            new ProfileKeyButtonParam(42/*W*/, 6, new byte[] { 0, 0x08, 0, 0, 0 }),
            new ProfileKeyButtonParam(43/*E*/, 6, new byte[] { 0, 0x15, 0, 0, 0 }),
            new ProfileKeyButtonParam(44/*R*/, 6, new byte[] { 0, 0x17, 0, 0, 0 }),
            new ProfileKeyButtonParam(45/*T*/, 6, new byte[] { 0, 0x1C, 0, 0, 0 }),

            new ProfileKeyButtonParam(46/*Y*/, 6, new byte[] { 0, 0x18, 0, 0, 0 }),
            new ProfileKeyButtonParam(47/*U*/, 6, new byte[] { 0, 0x0C, 0, 0, 0 }),
            new ProfileKeyButtonParam(48/*I*/, 6, new byte[] { 0, 0x12, 0, 0, 0 }),
            new ProfileKeyButtonParam(49/*O*/, 6, new byte[] { 0, 0x13, 0, 0, 0 }),
            new ProfileKeyButtonParam(50/*P*/, 6, new byte[] { 0, 0x2F, 0, 0, 0 }),
            new ProfileKeyButtonParam(51/*@*/, 6, new byte[] { 0, 0x30, 0, 0, 0 }),
            new ProfileKeyButtonParam(52/*[*/, 6, new byte[] { 0, 0x31, 0, 0, 0 }),
            new ProfileKeyButtonParam(60/*\*/, 6, new byte[] { 0, 0x39, 0, 0, 0 }),

			//row3
            new ProfileKeyButtonParam(61/*CapsLock*/, 6, new byte[] { 0, 0x04, 0, 0, 0 }),
            new ProfileKeyButtonParam(62/*S*/, 6, new byte[] { 0, 0x16, 0, 0, 0 }),
            new ProfileKeyButtonParam(63/*A*/, 6, new byte[] { 0, 0x07, 0, 0, 0 }),
            new ProfileKeyButtonParam(64/*D*/, 6, new byte[] { 0, 0x09, 0, 0, 0 }),
            new ProfileKeyButtonParam(65/*F*/, 6, new byte[] { 0, 0x0A, 0, 0, 0 }),
            new ProfileKeyButtonParam(66/*G*/, 6, new byte[] { 0, 0x0B, 0, 0, 0 }),

            new ProfileKeyButtonParam(67/*H*/, 6, new byte[] { 0, 0x0D, 0, 0, 0 }),
            new ProfileKeyButtonParam(68/*J*/, 6, new byte[] { 0, 0x0E, 0, 0, 0 }),
            new ProfileKeyButtonParam(69/*K*/, 6, new byte[] { 0, 0x0F, 0, 0, 0 }),
            new ProfileKeyButtonParam(70/*L*/, 6, new byte[] { 0, 0x33, 0, 0, 0 }),
            new ProfileKeyButtonParam(71/*;*/, 6, new byte[] { 0, 0x34, 0, 0, 0 }),
            new ProfileKeyButtonParam(73/*Enter*/, 6, new byte[] { 0, 0x28, 0, 0, 0 }),

			//row4
            new ProfileKeyButtonParam(78/*Shift Left*/, 6, new byte[] { 0x02, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(80/*Z*/, 6, new byte[] { 0, 0x1D, 0, 0, 0 }),
            new ProfileKeyButtonParam(81/*X*/, 6, new byte[] { 0, 0x1B, 0, 0, 0 }),
            new ProfileKeyButtonParam(82/*C*/, 6, new byte[] { 0, 0x06, 0, 0, 0 }),
            new ProfileKeyButtonParam(83/*V*/, 6, new byte[] { 0, 0x19, 0, 0, 0 }),
            new ProfileKeyButtonParam(84/*B*/, 6, new byte[] { 0, 0x05, 0, 0, 0 }),

            new ProfileKeyButtonParam(85/*N*/, 6, new byte[] { 0, 0x11, 0, 0, 0 }),
            new ProfileKeyButtonParam(86/*M*/, 6, new byte[] { 0, 0x10, 0, 0, 0 }),
            new ProfileKeyButtonParam(87/*,*/, 6, new byte[] { 0, 0x36, 0, 0, 0 }),
            new ProfileKeyButtonParam(88/*.*/, 6, new byte[] { 0, 0x37, 0, 0, 0 }),
            new ProfileKeyButtonParam(89/*/*/, 6, new byte[] { 0, 0x38, 0, 0, 0 }),
            new ProfileKeyButtonParam(91/*Shift Right*/, 6, new byte[] { 0x20, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(97/*Control Left*/, 6, new byte[] { 0x01, 0, 0, 0, 0 }),

            new ProfileKeyButtonParam(107/*Cursor Left*/, 10, new byte[] { 0x40, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(99/*Alt Left*/, 6, new byte[] { 0x04, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(102/*minus(tenkey)*/, 6, new byte[] { 0, 0x2C, 0, 0, 0 }),
            new ProfileKeyButtonParam(109/*Left Win*/, 6, new byte[] { 0x10, 0, 0, 0, 0 }),
			new ProfileKeyButtonParam(32/*Home*/, 6, new byte[] { 0, 0x49, 0, 0, 0 }),

			//row5
            new ProfileKeyButtonParam(53/*PgUp*/, 6, new byte[] { 0, 0x4C, 0, 0, 0 }),
            new ProfileKeyButtonParam(110/*Up*/, 6, new byte[] { 0, 0x50, 0, 0, 0 }),
            new ProfileKeyButtonParam(54/*PgDW*/, 6, new byte[] { 0, 0x4D, 0, 0, 0 }),
            new ProfileKeyButtonParam(92/*Left*/, 6, new byte[] { 0, 0x52, 0, 0, 0 }),
            new ProfileKeyButtonParam(111/*Right*/, 6, new byte[] { 0, 0x51, 0, 0, 0 }),
            new ProfileKeyButtonParam(34/*End*/, 6, new byte[] { 0, 0x4B, 0, 0, 0 }),
            new ProfileKeyButtonParam(55/*Down*/, 6, new byte[] { 0, 0x4E, 0, 0, 0 }),
            new ProfileKeyButtonParam(112/*DEL*/, 6, new byte[] { 0, 0x4F, 0, 0, 0 }),


			//FN
			//row1
			new ProfileKeyButtonParam(1 /*FN*/    , 6 , new byte[] { 0x00, 0x29, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(2 /*F1*/    , 6 , new byte[] { 0x00, 0x3A, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(3 /*F2*/    , 6 , new byte[] { 0x00, 0x3B, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(4 /*F3*/    , 6 , new byte[] { 0x00, 0x3C, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(5 /*F4*/    , 6 , new byte[] { 0x00, 0x3D, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(6 /*F5*/    , 6 , new byte[] { 0x00, 0x3E, 0x00, 0x00, 0x00 }),
			
			new ProfileKeyButtonParam(7 /*F6*/    , 6 , new byte[] { 0x00, 0x3F, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(8 /*F7*/    , 6 , new byte[] { 0x00, 0x40, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(9 /*F8*/    , 6 , new byte[] { 0x00, 0x41, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(10/*F9*/    , 6 , new byte[] { 0x00, 0x42, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(11/*F10*/   , 6 , new byte[] { 0x00, 0x43, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(12/*F11*/   , 6 , new byte[] { 0x00, 0x44, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(13/*F12*/   , 6 , new byte[] { 0x00, 0x45, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(98/*Print Screen*/, 6, new byte[] { 0x08, 0x00, 0x00, 0x00, 0x00 }),
        };
		

        /// <summary>
        /// Fn-layer table: it follows s_keyMap entry for entry and changes only some of them. I, O,
        /// J and K keep type 6 but carry second bytes 0x46, 0x48, 0x47 and 0x4A instead of 0x12,
        /// 0x13, 0x0E and 0x0F. P, the numeric minus and End switch to types 30, 43 and 48 with
        /// all-zero bytes, and Down uses type 48 with 0x01. The closing block for ids 1 to 13 and
        /// 98 mixes types 44, 8, 6, 7 and 47. Every other entry is identical to its s_keyMap
        /// counterpart.
        /// </summary>
        static readonly ProfileKeyButtonParam[] s_fnKeyMap =
        {
			//row1
            new ProfileKeyButtonParam(17/*Esc*/, 6, new byte[] { 0, 0x35, 0, 0, 0 }),
            new ProfileKeyButtonParam(18/*1*/, 6, new byte[] { 0, 0x1E, 0, 0, 0 }),
            new ProfileKeyButtonParam(19/*2*/, 6, new byte[] { 0, 0x1F, 0, 0, 0 }),
            new ProfileKeyButtonParam(20/*3*/, 6, new byte[] { 0, 0x20, 0, 0, 0 }),
            new ProfileKeyButtonParam(21/*4*/, 6, new byte[] { 0, 0x21, 0, 0, 0 }),
            new ProfileKeyButtonParam(22/*5*/, 6, new byte[] { 0, 0x22, 0, 0, 0 }),

            new ProfileKeyButtonParam(23/*6*/, 6, new byte[] { 0, 0x23, 0, 0, 0 }),
            new ProfileKeyButtonParam(24/*7*/, 6, new byte[] { 0, 0x24, 0, 0, 0 }),
            new ProfileKeyButtonParam(25/*8*/, 6, new byte[] { 0, 0x25, 0, 0, 0 }),
            new ProfileKeyButtonParam(26/*9*/, 6, new byte[] { 0, 0x26, 0, 0, 0 }),
            new ProfileKeyButtonParam(27/*0*/, 6, new byte[] { 0, 0x27, 0, 0, 0 }),
            new ProfileKeyButtonParam(28/*ー*/, 6, new byte[] { 0, 0x2D, 0, 0, 0 }),
            new ProfileKeyButtonParam(29/*^*/, 6, new byte[] { 0, 0x2E, 0, 0, 0 }),
            new ProfileKeyButtonParam(31/*BackSpace*/, 6, new byte[] { 0, 0x2A, 0, 0, 0 }),

			new ProfileKeyButtonParam(39/*DELETE*/, 6, new byte[] { 0, 0x2B, 0, 0, 0 }),

			//row2
            new ProfileKeyButtonParam(40/*Tab*/, 6, new byte[] { 0, 0x14, 0, 0, 0 }),
            new ProfileKeyButtonParam(41/*Q*/, 6, new byte[] { 0, 0x1A, 0, 0, 0 }),
            new ProfileKeyButtonParam(42/*W*/, 6, new byte[] { 0, 0x08, 0, 0, 0 }),
            new ProfileKeyButtonParam(43/*E*/, 6, new byte[] { 0, 0x15, 0, 0, 0 }),
            new ProfileKeyButtonParam(44/*R*/, 6, new byte[] { 0, 0x17, 0, 0, 0 }),
            new ProfileKeyButtonParam(45/*T*/, 6, new byte[] { 0, 0x1C, 0, 0, 0 }),

            new ProfileKeyButtonParam(46/*Y*/, 6, new byte[] { 0, 0x18, 0, 0, 0 }),
            new ProfileKeyButtonParam(47/*U*/, 6, new byte[] { 0, 0x0C, 0, 0, 0 }),
            new ProfileKeyButtonParam(48/*I*/, 6, new byte[] { 0, 0x46, 0, 0, 0 }),
            new ProfileKeyButtonParam(49/*O*/, 6, new byte[] { 0, 0x48, 0, 0, 0 }),
            new ProfileKeyButtonParam(50/*P*/, 30, new byte[] { 0, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(51/*@*/, 6, new byte[] { 0, 0x30, 0, 0, 0 }),
            new ProfileKeyButtonParam(52/*[*/, 6, new byte[] { 0, 0x31, 0, 0, 0 }),
            new ProfileKeyButtonParam(60/*\*/, 6, new byte[] { 0, 0x39, 0, 0, 0 }),

			//row3
            new ProfileKeyButtonParam(61/*CapsLock*/, 6, new byte[] { 0, 0x04, 0, 0, 0 }),
            new ProfileKeyButtonParam(62/*S*/, 6, new byte[] { 0, 0x16, 0, 0, 0 }),
            new ProfileKeyButtonParam(63/*A*/, 6, new byte[] { 0, 0x07, 0, 0, 0 }),
            new ProfileKeyButtonParam(64/*D*/, 6, new byte[] { 0, 0x09, 0, 0, 0 }),
            new ProfileKeyButtonParam(65/*F*/, 6, new byte[] { 0, 0x0A, 0, 0, 0 }),
            new ProfileKeyButtonParam(66/*G*/, 6, new byte[] { 0, 0x0B, 0, 0, 0 }),

            new ProfileKeyButtonParam(67/*H*/, 6, new byte[] { 0, 0x0D, 0, 0, 0 }),
            new ProfileKeyButtonParam(68/*J*/, 6, new byte[] { 0, 0x47, 0, 0, 0 }),
            new ProfileKeyButtonParam(69/*K*/, 6, new byte[] { 0, 0x4A, 0, 0, 0 }),
            new ProfileKeyButtonParam(70/*L*/, 6, new byte[] { 0, 0x33, 0, 0, 0 }),
            new ProfileKeyButtonParam(71/*;*/, 6, new byte[] { 0, 0x34, 0, 0, 0 }),
            new ProfileKeyButtonParam(73/*Enter*/, 6, new byte[] { 0, 0x28, 0, 0, 0 }),

			//row4
            new ProfileKeyButtonParam(78/*Shift Left*/, 6, new byte[] { 0x02, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(80/*Z*/, 6, new byte[] { 0, 0x1D, 0, 0, 0 }),
            new ProfileKeyButtonParam(81/*X*/, 6, new byte[] { 0, 0x1B, 0, 0, 0 }),
            new ProfileKeyButtonParam(82/*C*/, 6, new byte[] { 0, 0x06, 0, 0, 0 }),
            new ProfileKeyButtonParam(83/*V*/, 6, new byte[] { 0, 0x19, 0, 0, 0 }),
            new ProfileKeyButtonParam(84/*B*/, 6, new byte[] { 0, 0x05, 0, 0, 0 }),

            new ProfileKeyButtonParam(85/*N*/, 6, new byte[] { 0, 0x11, 0, 0, 0 }),
            new ProfileKeyButtonParam(86/*M*/, 6, new byte[] { 0, 0x10, 0, 0, 0 }),
            new ProfileKeyButtonParam(87/*,*/, 6, new byte[] { 0, 0x36, 0, 0, 0 }),
            new ProfileKeyButtonParam(88/*.*/, 6, new byte[] { 0, 0x37, 0, 0, 0 }),
            new ProfileKeyButtonParam(89/*/*/, 6, new byte[] { 0, 0x38, 0, 0, 0 }),
            new ProfileKeyButtonParam(91/*Shift Right*/, 6, new byte[] { 0x20, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(97/*Control Left*/, 6, new byte[] { 0x01, 0, 0, 0, 0 }),

            new ProfileKeyButtonParam(107/*Cursor Left*/, 10, new byte[] { 0x40, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(99/*Alt Left*/, 6, new byte[] { 0x04, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(102/*minus(tenkey)*/, 43, new byte[] {0, 0, 0, 0, 0 }),

            new ProfileKeyButtonParam(109/*Left Win*/, 6, new byte[] { 0x10, 0, 0, 0, 0 }),
			new ProfileKeyButtonParam(32/*Home*/, 6, new byte[] { 0, 0x49, 0, 0, 0 }),

			//row5
            new ProfileKeyButtonParam(53/*PgUp*/, 6, new byte[] { 0, 0x4C, 0, 0, 0 }),
            new ProfileKeyButtonParam(110/*Up*/, 6, new byte[] { 0, 0x50, 0, 0, 0 }),
            new ProfileKeyButtonParam(54/*PgDW*/, 6, new byte[] { 0, 0x4D, 0, 0, 0 }),
            new ProfileKeyButtonParam(92/*Left*/, 6, new byte[] { 0, 0x52, 0, 0, 0 }),
            new ProfileKeyButtonParam(111/*Right*/, 6, new byte[] { 0, 0x51, 0, 0, 0 }),
            new ProfileKeyButtonParam(34/*End*/, 48, new byte[] {0, 0, 0, 0, 0 }),
            new ProfileKeyButtonParam(55/*Down*/, 48, new byte[] { 0, 0x01, 0, 0, 0 }),
            new ProfileKeyButtonParam(112/*DEL*/, 6, new byte[] { 0, 0x4F, 0, 0, 0 }),


			//ALLFx
			//row1
			new ProfileKeyButtonParam(1 /*FN*/    , 44 , new byte[] { 0x00, 0x03, 0x00, 0x00, 0x00 }),
			new ProfileKeyButtonParam(2 /*F1*/    , 8 , new byte[] { 0, 0x70, 0, 0, 0 }),
			new ProfileKeyButtonParam(3 /*F2*/    , 8 , new byte[] { 0, 0x6F, 0, 0, 0 }),
			new ProfileKeyButtonParam(4 /*F3*/    , 6 , new byte[] { 0x04, 0x2B, 0, 0, 0 }),
			new ProfileKeyButtonParam(5 /*F4*/    , 8 , new byte[] { 0x02, 0x21, 0, 0, 0 }),
			new ProfileKeyButtonParam(6 /*F5*/    , 7 , new byte[] { 0x82, 0x00, 0, 0, 0 }),
			
			new ProfileKeyButtonParam(7 /*F6*/    , 8 , new byte[] { 0, 0xB6, 0, 0, 0 }),
			new ProfileKeyButtonParam(8 /*F7*/    , 8 , new byte[] { 0, 0xCD, 0, 0, 0 }),
			new ProfileKeyButtonParam(9 /*F8*/    , 8 , new byte[] { 0, 0xB5, 0, 0, 0 }),
			new ProfileKeyButtonParam(10/*F9*/    , 8 , new byte[] { 0x01, 0x92, 0, 0, 0 }),
			new ProfileKeyButtonParam(11/*F10*/   , 8 , new byte[] { 0, 0xE2, 0, 0, 0 }),
			new ProfileKeyButtonParam(12/*F11*/   , 8 , new byte[] { 0, 0xEA, 0, 0, 0 }),
			new ProfileKeyButtonParam(13/*F12*/   , 8 , new byte[] { 0, 0xE9, 0, 0, 0 }),
			new ProfileKeyButtonParam(98/*Print Screen*/, 47, new byte[] { 0x03, 0x00, 0x00, 0x00, 0x00 }),
        };
	}
}
