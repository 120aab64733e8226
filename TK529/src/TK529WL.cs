/*
 * Adds the IWireless dongle name and path to TK529 and enables sleep-time adjustment; both strings
 * are stored as given with no checks.
 */
using System;
using System.IO.Ports;


namespace BelteTor
{
    public class TK529WL : TK529, IWireless
    {
        string _dongleName;


        public String DongleName { get { return _dongleName; } set { _dongleName = value; } }

        string _donglePath;

        public String DonglePath { get { return _donglePath; } set { _donglePath = value; } }

        public TK529WL() { }

        public TK529WL(object obj) : base(obj) { }

        public override bool IsSuppportAdjustSleepTime { get { return true; } }
    }
}
