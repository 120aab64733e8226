/*
 * Base page for key travel calibration, reported under the TravelCalibration page index;
 * subclasses react to language and theme changes, and the nested record holds one key's grid
 * position, bitmap index, label and bottom and top status flags.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CaldeLor
{
    public abstract class PageTravelCalibration : NavigationPage
    {
        public abstract void LanguageChanged();
        protected abstract void ThemeChanged();
        /// <summary>
        /// Starts null until something assigns the list.
        /// </summary>
        public List<TravelCaliInformation> TravelCaliInfors = null;

        public override PageIndex PageId
        {
            get
            {
                return PageIndex.TravelCalibration;
            }
        }

        public class TravelCaliInformation
        {
            public Int16 KeyId = 0;
            public int BitmapIndex = 0;
            public int Row = 0;
            public int Col = 0;

            public bool BottomStatus = false;
            public bool TopStatus = false;
            public string KeyText = null;
        }
    }
}
