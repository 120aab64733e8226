/*
 * Abstract base page for key-travel views. It exposes the current device's active profile through
 * _currentProfile, and leaves to derived pages the work of initialising and refreshing travel
 * labels from a mode byte and a travel data packet, and of showing or hiding keys.
 */
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Dynamic;
using System.Runtime.Remoting.Messaging;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using BelteTor;

namespace CaldeLor.Pages
{
    public abstract class PageProductTravel : Page
    {
        public delegate void CanvasMouseLeftButtonUpEvent(List<int> selKeys);
        public static CanvasMouseLeftButtonUpEvent CanvasMouseLeftButtonUp; //单选某键
        protected DeviceBase _currentDevice;
        protected MainWindow _mainWindow;

        public PageProductTravel()
        {
        }

        /// <summary>
        /// This is read on each access, so it follows profile switches on the device; it throws if
        /// _currentDevice is null.
        /// </summary>
        protected ProfileBase _currentProfile => _currentDevice.CurrentProfile;

        #region 子类继承的方法
        /// <summary>
        /// 键程页面初始化标签值
        /// </summary>
        /// <param name="device">当前选中的设备对象</param>
        /// <param name="mode">获得键程标签值的途径</param>
        /// <param name="travelData">下位机的数据包</param>
        public abstract void InitButtonInfo(DeviceBase device, byte mode, byte[] travelData);

        //键程模式下刷新标签值
        public abstract void RefreshLabel(byte mode, byte[] travelData);

        public abstract void ShowKeys(bool isShow);

        #endregion
    }
}
