/*
 * Defines the wireless TM290F08007G08G device, its receiver, and a binder that resolves type names
 * in the executing assembly. The wireless class reports the wireless device type, keeps a dongle
 * name and path that callers set, and exposes a four-entry lookup table. The receiver passes two
 * fixed numbers to its JmDongle base, reports fixed protocol identifiers and a product name, and
 * lists one product ID it can connect to.
 */
using BelteTor;
using System;
using System.Collections.Generic;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Only the executing assembly is searched and assemblyName is ignored;
            // Assembly.GetType returns null when no type with that full name exists there.
            return System.Reflection.Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }

    #region WL
    public class TM290F08007G08GWL : TM290F08007G08G, IWireless

    {
        public TM290F08007G08GWL()
            : base()
        { }
        public TM290F08007G08GWL(object obj) : base(obj)
        { }

        public override byte JmDevType
        {
            get { return (byte)JmDeviceType.JM_WIRELESS_DEVICE_TYPE; }
        }
        private string _dongleName;
        private string _donglePath;

        public string DongleName
        {
            get
            {
                return _dongleName;
            }

            set
            {
                _dongleName = value;
            }
        }

        public string DonglePath
        {
            get
            {
                return _donglePath;
            }

            set
            {
                _donglePath = value;
            }
        }

        /// <summary>
        /// The DictFullSpeed getter returns this same dictionary, so changes made through the
        /// property stay on this object.
        /// </summary>
        private Dictionary<int, int> _dictFullSpeed = new Dictionary<int, int>(){
            {1,1000},
            {16,2000},
            {32,4000},
            {64,8000}
        };

        public override Dictionary<int, int> DictFullSpeed
        {
            get
            {
                return _dictFullSpeed;
            }
        }
    }
    #endregion

    #region Receiver
    public class TM290F08007G08GDongle : JmDongle
    {
        public TM290F08007G08GDongle() : base(9741, 4705) { }

        public TM290F08007G08GDongle(object deviceObject) : base(9741, 4705, deviceObject) { }

        /// <summary>
        /// ConnectablePid returns this array itself, not a copy, so changes a caller makes to it
        /// are seen by later reads.
        /// </summary>
        private ushort[] _connectablePid = { 4708 };

        public override byte Cid
        {
            get { return (byte)ProtocalCid.CID_BASE; }
        }

        public override byte Mid
        {
            get { return (byte)ProtocalMid.MID_SENSOR_KIT_BASE; }
        }

        public override byte JmDevType
        {
            get { return (byte)JmDeviceType.JM_WIRELESS_DEVICE_TYPE; }
        }

        public override string ProductName
        {
            get { return "LANBERIO Receiver"; }
        }

        public override ushort[] ConnectablePid
        {
            get { return _connectablePid; }
        }
    }
    #endregion
}
