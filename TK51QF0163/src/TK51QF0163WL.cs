/*
 * Wireless variant of the keyboard. It keeps the base class's hardware, LED and profile behavior
 * and adds the dongle name and path properties required by IWireless. The battery members are
 * implemented again explicitly and forward to the base values, so the wired and wireless views
 * report the same battery state.
 */
using System;

namespace BelteTor
{
    public class TK51QF0163WL : TK51QF0163, IWireless, IBattery
    {
        private string _dongleName;
        private string _donglePath;

        public TK51QF0163WL() : base()
        {
        }
        public TK51QF0163WL(object obj) : base(obj)
        {
        }

        public String DongleName { get { return _dongleName; } set { _dongleName = value; } }
        public String DonglePath { get { return _donglePath; } set { _donglePath = value; } }

        byte IBattery.BatteryLevel
        {
            get
            {
                return base.BatteryLevel;
            }

            set
            {
                base.BatteryLevel = value;
            }
        }

        byte IBattery.BatteryStatus
        {
            get
            {
                return base.BatteryStatus;
            }

            set
            {
                base.BatteryStatus = value;
            }
        }
    }
}
