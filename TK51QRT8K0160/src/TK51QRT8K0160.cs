using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace BelteTor
{
    /// <summary>
    /// The keyboard of TK51QRT8K0160Profile: an 8K HyOHID travel keyboard with one LED region.
    /// The folder holds only its profile, so this class gives what the profile needs: its
    /// default profile, the profile factory and the binder of this assembly.
    /// </summary>
    public class TK51QRT8K0160 : HyOHIDKeyboard, ILed, ITravel
    {
        public static Assembly Assembly = Assembly.GetExecutingAssembly();
        private static Version s_version = Assembly.GetName().Version;
        private static int s_swVersion = (s_version.Major << 24) | (s_version.Minor << 16) | (s_version.Build << 8) | s_version.Revision;

        private ProfileBase _profileDefault;

        /// <summary>
        /// 0x260D/0x0160: the PID is the number in the class name, as TK52L0078 answers 0x0078.
        /// </summary>
        public TK51QRT8K0160()
        {
            Vid = 0x260D;
            Pid = 0x0160;
        }

        public TK51QRT8K0160(object deviceObject) : base(deviceObject)
        {
            Vid = 0x260D;
            Pid = 0x0160;
        }

        public override string ProductName => "TK51QRT8K0160";

        public override int SwVersion => s_swVersion;

        public override ProfileBase ProfileDefalut
        {
            get { return _profileDefault; }
            set { _profileDefault = value; }
        }

        protected override void Initialize()
        {
            ProfileDefalut = new TK51QRT8K0160Profile();
        }

        public override ProfileBase CreateProfile(int id, byte profileId, string name, bool isOnBoard)
        {
            return new TK51QRT8K0160Profile(id, profileId, name, isOnBoard);
        }

        public override ProfileBase CreateProfile(ProfileBase profile)
        {
            return new TK51QRT8K0160Profile(profile);
        }

        public override SerializationBinder newBinder()
        {
            return new TgBinder();
        }
    }
}
