namespace BelteTor
{
    /// <summary>
    /// Base of the Qf products (QfMouse): the wheel functions of the button menu and the LED sleep time.
    /// </summary>
    public abstract class QfDevice : QfDeviceBase
    {
        #region コンストラクタ
        protected QfDevice(ushort vid, ushort pid) : base(vid, pid)
        {
        }

        protected QfDevice(ushort vid, ushort pid, object deviceObject) : base(vid, pid, deviceObject)
        {
        }
        #endregion

        /// <summary> ボタンにホイールの機能を割り当てられる </summary>
        public virtual bool IsSupportWheel { get { return true; } }

        /// <summary>
        /// Reads the LED sleep time of LED id. The transport has no command to read it, so time
        /// stays 0 and the result is false.
        /// </summary>
        public bool GetLedSleepTime(byte profileId, byte id, out byte time)
        {
            time = 0;
            return false;
        }

        /// <summary> LEDのスリープ時間を送る（通信の命令はLEDを分けない） </summary>
        public bool SetLedSleepTime(byte profileId, byte ledId, byte time)
        {
            return HidDevice.SetLedTimeToSleep(profileId, time);
        }
    }
}
