/*
 * Abstract base page for a device's key-assignment view. Derived pages set the window and device
 * through InitParam, then implement mode switching (Normal, Fn, Gesture), button state and label
 * refresh. checkFunction compares the current profile's normal and Fn button settings against the
 * default profile and reports whether both still match.
 */
using BelteTor;
using LangLibrary;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using static CaldeLor.Pages.PageProduct;

namespace CaldeLor.Pages
{
    public abstract class PageProduct : Page
    {
        public delegate void ButtonClickEvent(object sender, RoutedEventArgs e);
        public delegate void ButtonMouseEnterLeaveEvent(object sender, MouseEventArgs e);

        //全局事件定义
        public static ButtonClickEvent keyButtonClick;
        /// <summary>
        /// These delegates are static, so one handler slot is shared by every PageProduct subclass
        /// and instance; assigning with = replaces whatever another page registered, while += adds
        /// to it.
        /// </summary>
        public static ButtonMouseEnterLeaveEvent ButtonMouseEnter;
        public static ButtonMouseEnterLeaveEvent ButtonMouseLeave;

        protected DeviceBase _currentDevice;
        protected MainWindow _mainWindow;

        public PageProduct()
        {
        }

        //function的模式
        public enum PAGE_MODE
        {
            Normal,
            Fn,
            Gesture
        }

        public abstract void FnModeChanged(PAGE_MODE mode);

        public abstract void FunctionChanged<T>(T param);

        public abstract void SetKeyButtonState(int id);
        public abstract void InitButtonInfo<T>(T device);

        public abstract void RefreshButtonInfo<T>(T device);

        public abstract void RefreshLabel<T>(T device);

        protected void InitParam(MainWindow mainWindow, DeviceBase device)
        {
            _mainWindow = mainWindow;
            _currentDevice = device;
        }

        /// <summary>
        /// Returns true only when the current profile's normal and Fn button lists both equal the
        /// default profile's, compared pairwise by index with Compare; _currentDevice must be set
        /// through InitParam first.
        /// </summary>
        public virtual bool checkFunction()
        {
            bool result = true;
            List<ProfileKeyButtonParam> buttonParams = _currentDevice.CurrentProfile.ButtonsParam;
            List<ProfileKeyButtonParam> fnButtonParams = _currentDevice.CurrentProfile.FnButtonsParam;
            List<ProfileKeyButtonParam> oriButtonParams = _currentDevice.ProfileDefalut.ButtonsParam;
            List<ProfileKeyButtonParam> oriFnButtonParams = _currentDevice.ProfileDefalut.FnButtonsParam;

            // Lists of different length count as changed without any element comparison; for
            // example, 3 current buttons against 4 defaults gives false.
            if (buttonParams.Count == oriButtonParams.Count)
            {
                for (int i = 0; i < buttonParams.Count; i++)
                {
                    if (!buttonParams[i].Compare(oriButtonParams[i]))
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
                result = false;
            // A difference in the normal buttons already decides the result, so the Fn lists are
            // skipped.
            if (!result)
                return result;

            if (fnButtonParams.Count == oriFnButtonParams.Count)
            {
                for (int i = 0; i < fnButtonParams.Count; i++)
                {
                    if (!fnButtonParams[i].Compare(oriFnButtonParams[i]))
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
                result = false;
            return result;
        }
    }
}
