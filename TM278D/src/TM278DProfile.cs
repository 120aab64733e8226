/*
 * Holds the default settings for one TM278D profile: two static key-assignment tables, one for the
 * normal layer and one for the Fn layer, plus DPI, response-time and LED defaults. Each
 * constructor calls SetDefaultParam, which rebuilds the button lists from the tables and resets
 * the DPI and LED values. The copying constructor applies defaults first and then copies the given
 * profile over them. GetDefaultKeyButtonParam rebuilds a single table entry from its index.
 */
using System;
using System.Collections.Generic;

namespace BelteTor
{
    /// <summary>
    /// Marked serializable so profiles can be saved; when they are read back, TgBinder resolves the
    /// type names against this assembly.
    /// </summary>
    [Serializable]
    public class TM278DProfile : TgLedDpiMouseProfile
    {
        #region Function
        public TM278DProfile()
            : base()
        {
            //建構式 SetDefaultParam
            SetDefaultParam();
        }
        public TM278DProfile(int id, byte profileId, string name, bool isOnBoard): base(id, profileId, name, isOnBoard)
        {
            //建構式 SetDefaultParam
            SetDefaultParam();
        }
        /// <summary>
        /// Copy runs after SetDefaultParam, so the copied values overwrite the defaults instead of
        /// being reset by them.
        /// </summary>
        public TM278DProfile(ProfileBase profile): base()
        {
            //建構式 SetDefaultParam
            SetDefaultParam();
            //Copy param
            this.Copy(profile);
        }
        #endregion

        #region Initialize  

        public override FirmwareType FwType { get { return FirmwareType.Mp; } }
        public ProfileKeyButtonParam[] KeyMap { get { return TM278DProfile.s_keyMap; } }
        public ProfileKeyButtonParam[] FnKeyMap { get { return TM278DProfile.s_fnKeyMap; } }

        /// <summary>
        /// 鍵盤功能預設值
        /// </summary>      
        public static readonly ProfileKeyButtonParam[] s_keyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1, ProfileKeyButtonParam.KeyDisable,new byte[]{1,0,0,0,0}),
            new ProfileKeyButtonParam(2, ProfileKeyButtonParam.KeyDisable,new byte[]{2,0,0,0,0}),
            new ProfileKeyButtonParam(3, ProfileKeyButtonParam.KeyDisable,new byte[]{3,0,0,0,0}),
            new ProfileKeyButtonParam(4, ProfileKeyButtonParam.KeyDisable,new byte[]{4,0,0,0,0}),
            new ProfileKeyButtonParam(5, ProfileKeyButtonParam.KeyDisable,new byte[]{5,0,0,0,0}),
            new ProfileKeyButtonParam(10, ProfileKeyButtonParam.KeyMouse,new byte[]{1,0,0,0,0}),
            new ProfileKeyButtonParam(11, ProfileKeyButtonParam.KeyMouse,new byte[]{0xFF,0,0,0,0}),
            new ProfileKeyButtonParam(8, ProfileKeyButtonParam.KeyNoneFunction,new byte[5])
        };

        //Fn+左右鍵
        public static readonly ProfileKeyButtonParam[] s_fnKeyMap = new ProfileKeyButtonParam[]
        {
            new ProfileKeyButtonParam(1, ProfileKeyButtonParam.KeyDisable,new byte[]{1,0,0,0,0}),
            new ProfileKeyButtonParam(2, ProfileKeyButtonParam.KeyDisable,new byte[]{2,0,0,0,0}),
            new ProfileKeyButtonParam(3, ProfileKeyButtonParam.KeyDisable,new byte[]{3,0,0,0,0}),
            new ProfileKeyButtonParam(4, ProfileKeyButtonParam.KeyDisable,new byte[]{4,0,0,0,0}),
            new ProfileKeyButtonParam(5, ProfileKeyButtonParam.KeyDisable,new byte[]{5,0,0,0,0}),

            new ProfileKeyButtonParam(10, 5,new byte[]{0x01,  0,0x0A,0,0}),
            new ProfileKeyButtonParam(11, 5,new byte[]{0xFF,  0,0x0A,0,0}),
            new ProfileKeyButtonParam(8, ProfileKeyButtonParam.KeyNoneFunction,new byte[5])
        };


        /// <summary>
        /// Clears both button lists before refilling them, so calling this again gives exactly
        /// eight entries per list instead of adding more.
        /// </summary>
        public override void SetDefaultParam()
        {
            
            //按鍵初始化 
            this.ButtonsParam.Clear();
            this.FnButtonsParam.Clear();
            // Loops over KeyMap.Length for both tables, so FnKeyMap must be at least as long as
            // KeyMap; both hold eight entries.
            for (int i = 0; i < KeyMap.Length; i++)
            {
                // Builds a new parameter object for each entry instead of adding the shared static
                // one, so changing a profile's button leaves the static tables alone.
                this.ButtonsParam.Add(
                    new ProfileKeyButtonParam(KeyMap[i].KeyId, KeyMap[i].FunctionId, KeyMap[i].Data)
                    );
                this.FnButtonsParam.Add(
                     new ProfileKeyButtonParam(FnKeyMap[i].KeyId, FnKeyMap[i].FunctionId, FnKeyMap[i].Data)
                    );
            }

            this.KeyResponseTime = 8;

            #region DPI參數寫入

            // LevelCount 5 with ActiveStage 3 selects one of the five levels that DpiValueList
            // fills below.
            DpiParam.LevelCount = 5;
            DpiParam.ActiveStage = 3;
            DpiParam.Speed = 0;
            DpiParam.Rate = 1;
            DpiParam.SensorParam.LiftedDistance = 2;
            DpiParam.SensorParam.IsRippleControlOn = DpiParam.SensorParam.IsAngleSnappingOn = false;
            DpiParam.SensorParam.IsMotionSyncOn = true;
            // Ten entries for five levels: each value from 400 to 2000, in steps of 400, appears
            // twice in a row.
            DpiParam.DpiValueList = new List<int>() { 400, 400, 800, 800, 1200, 1200, 1600, 1600, 2000, 2000 };
            #endregion DPI參數寫入
            #region LED預設參數寫入

            this.LedParams.Clear();
            //寫入各區塊預設值與顏色           
            for (int i = 0; i < DEFAULT_LED_REGION_COUNT; i++)
            {
                ProfileLedParam param = new ProfileLedParam();
                param.ActiveEffect = 2;
                param.Brightness = 9;
                param.Speed = 8;
                param.Flag = 0;
                // A new three-byte list for each region, so changing one region's color does not
                // change another's.
                param.ColorList=new List<byte>() {0xFF, 00, 00 };                
                param.RegionId = DEFAULT_LED_REGION_ID[i];
                this.LedParams.Add(param);
            }
            #endregion LED預設參數寫入

        }
        #endregion Initialize

        #region 設定檔組裝相關
        /// <summary>
        /// 取得指定按鍵的預設參數
        /// </summary>
        /// <param name="Id">KeyMap index</param>
        /// <returns></returns>
        public override ProfileKeyButtonParam GetDefaultKeyButtonParam(int Id, bool fnLayer)
        {
            // Any Id outside 0 to 7 matches no case, so null is returned.
            ProfileKeyButtonParam param = null;
            byte[] data = new byte[5];
            switch (Id)
            {

                case 0://Left button
                case 1://Right button              
                case 2://Wheel button             
                case 3://Forward button              
                case 4://Backward button
                    // Key id and first data byte are both Id + 1: Id 2 gives key 3 with data
                    // {3,0,0,0,0}, the same as s_keyMap[2]; fnLayer makes no difference here.
                    data[0] = (byte)(Id + 1);
                    param = new ProfileKeyButtonParam(Id + 1, ProfileKeyButtonParam.KeyDisable, data);
                    break;
                // Index 5 is key 0x0A (10); the Fn layer adds function id 5 and a third byte of
                // 0x0A, as in s_fnKeyMap[5], while the normal layer gives the KeyMouse entry of
                // s_keyMap[5].
                case 5:
                    if (fnLayer)
                    {
                        //Fn+左按鈕
                        data[0] = 0x01;
                        data[2] = 0x0A;
                        param = new ProfileKeyButtonParam(0x0A, 5, data);
                    }
                    else
                    {
                        data[0] = 0x01;
                        param = new ProfileKeyButtonParam(0x0A, ProfileKeyButtonParam.KeyMouse, data);
                    }
                    break;
                // Index 6 is key 0x0B (11) and follows the same pattern as index 5, but its first
                // data byte is 0xFF instead of 0x01.
                case 6:
                    if (fnLayer)
                    {
                        //Fn+右按鈕
                        data[0] = 0xFF;
                        data[2] = 0x0A;
                        param = new ProfileKeyButtonParam(0x0B, 5, data);
                    }
                    else
                    {
                        data[0] = 0xFF;
                         param = new ProfileKeyButtonParam(0x0B, ProfileKeyButtonParam.KeyMouse, data);
                    }
                    break;

                // Index 7 is key 8, which has no function on either layer, so fnLayer is not
                // checked.
                case 7://R3
                    param = new ProfileKeyButtonParam(0x08, ProfileKeyButtonParam.KeyNoneFunction, data);
                    break;
            }
            return param;
        }
        #endregion
    }
}
