/*
 * Adds a wireless variant of TM252 that stores a dongle name and path and turns off report rate
 * editing, plus the serialization binder that TM252 returns from newBinder.
 */
using BelteTor;
using System;
using System.Windows;

namespace BelteTor
{
    public class TgBinder : UBinder
    {
        /// <summary>
        /// Ignores assemblyName and looks typeName up only in the executing assembly.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            return System.Reflection.Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }

    public class TM252WL : TM252, IWireless
    {
        string _dongleName;
        string _donglePath;

        public TM252WL()
            : base()
        {
        }

        public TM252WL(object obj)
            : base(obj)
        {
            
        }

        #region for Wireless

        public string DongleName
        {
            get { return _dongleName; }
            set
            {
                _dongleName = value;
            }
        }

        public string DonglePath
        {
            get { return _donglePath; }
            set
            {
                _donglePath = value;
            }
        }

        /// <summary>
        /// Always false for the wireless variant, overriding whatever the base reports.
        /// </summary>
        public override bool IsEnableReportRateEdit
        {
            get { return false; }
        }
        #endregion
    }
}
