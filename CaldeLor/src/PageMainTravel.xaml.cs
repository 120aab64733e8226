/*
 * Hosts the key-travel screen: a function panel in one frame and a keyboard view in another. A
 * single PageTravelBase, holding the device and the selected-key list, is shared by every
 * sub-page. The performance keyboard page is always built, and the calibration, axis and
 * recommended-config pages are built only when the device implements the matching interface. The
 * page subscribes to profile changes while loaded, reading travel data again from the device and
 * redrawing the keyboard for the current selection.
 */
using System.Windows;
using System.Windows.Controls;
using CaldeLor.Pages;
using BelteTor;

namespace CaldeLor
{
    public partial class PageMainTravel : NavigationPage
    {
        /// <summary>
        /// Set in the constructor before InitPage runs, because every sub-page is built from it.
        /// </summary>
        public DeviceBase Device;
        public PageMAFunction _pageMAFunction = null;
        public PageTravelKeyboard _pageKbdPerformance = null;//性能区
        public PageTravelKeyboard _pageKbdCalibration = null;//校准区
        /// <summary>
        /// Shared state object passed to each sub-page, so they all see the same device and key
        /// selection.
        /// </summary>
        public PageTravelBase PageTravel = null;
        public PageTravelKeyboard _pageKbdAxisBody = null;//轴体调节
        public PageTravelKeyboard _pageKbdRecommandCfg = null;//推荐配置

        /// <summary>
        /// 切换键盘选择区
        /// </summary>
        private PageTravelBase.SelectFunctionIndex _SelectFunctionIndex = PageTravelBase.SelectFunctionIndex.Performance;

        public override PageIndex PageId
        {
            get { return PageIndex.KeyTravel; }
        }


        public PageMainTravel(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            Device = device;

            // The shared state must exist before InitPage, because the sub-pages receive this same
            // instance.
            PageTravel = new PageTravelBase();
            PageTravel.Device = device;
            InitPage();

            //载入/删除事件
            this.Loaded += PageMainTravel_Loaded;
            // Loaded and Unloaded are paired so the device event is only subscribed while the page
            // is in the visual tree.
            this.Unloaded += PageMainTravel_Unloaded;
        }

        /// <summary>
        /// 载入关闭事件订阅
        /// </summary>
        void PageMainTravel_Loaded(object sender, RoutedEventArgs e)
        {
            // Each time the page is loaded, travel values are read from the device again and any
            // keys selected on an earlier visit are cleared.
            if(Device != null)
            {
                //如果是可读行程的设备,则从设备里面读取一次!
                if (Device is TgDevice)
                {
                    TgKeyboard TgKbd = (TgKeyboard)Device;
                    if (TgKbd != null)
                    {
                        TgKbd.ReadTravelInformation();
                    }
                }

                //订阅/取消事件
                Device.ProfileSelectedChanged += ProfileSelectedChanged;
                //将界面所选的选择全部清除掉。
                if (PageTravel != null && PageTravel.SelectKeyKeyParams != null)
                {
                    PageTravel.SelectKeyKeyParams.Clear();
                }
            }
        }
        /// <summary>
        /// 载入关闭事件取消订阅
        /// </summary>
        void PageMainTravel_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Device != null)
            {
                // Removing the handler here stops an unloaded page from being refreshed by profile
                // changes.
                Device.ProfileSelectedChanged -= ProfileSelectedChanged;
            }
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public void InitPage()
        {
            //功能区界面
            _pageMAFunction = new PageMAFunction(Device, PageTravel, this);
            // The function panel gets a reference to this page, so it can call
            // RefreshKeyboard(index) to switch keyboard views.
            frameFunction.Navigate(_pageMAFunction);
            //键盘性能界面
            _pageKbdPerformance = new PageTravelKeyboard(Device, PageTravel, PageTravelBase.SelectFunctionIndex.Performance);
            frameKeyboard.Navigate(_pageKbdPerformance);
            // The optional keyboard pages are only created here, not shown. RefreshKeyboard
            // navigates to them later.
            if (Device is ITravelCalibration)
            {
                _pageKbdCalibration = new PageTravelKeyboard(Device, PageTravel, PageTravelBase.SelectFunctionIndex.KeyCalibration);
            }
            if (Device is IMultiAxisAdjust)
            {
                _pageKbdAxisBody = new PageTravelKeyboard(Device, PageTravel, PageTravelBase.SelectFunctionIndex.AxialBody);
            }
            if (Device is ITravelPreset)
            {
                _pageKbdRecommandCfg = new PageTravelKeyboard(Device, PageTravel, PageTravelBase.SelectFunctionIndex.RecommendCfg);
            }
        }

        /// <summary>
        /// 刷新键盘
        /// </summary>
        public void RefreshKeyboard()
        {
            // Shows and refreshes the page for the current index. If that page was never built
            // because the device lacks the capability, nothing happens and the frame keeps showing
            // its previous page. For example, choosing KeyCalibration on a device without
            // ITravelCalibration leaves the performance view in place.
            if (_SelectFunctionIndex == PageTravelBase.SelectFunctionIndex.Performance)
            {
                if (_pageKbdPerformance != null)
                {
                    frameKeyboard.Navigate(_pageKbdPerformance);
                    _pageKbdPerformance.RefreshKeyBoard(_SelectFunctionIndex);
                }
                return;
            }
            else if (_SelectFunctionIndex == PageTravelBase.SelectFunctionIndex.KeyCalibration)
            {
                if (_pageKbdCalibration != null)
                {
                    frameKeyboard.Navigate(_pageKbdCalibration);
                    _pageKbdCalibration.RefreshKeyBoard(_SelectFunctionIndex);
                }
                return;
            }
            else if (_SelectFunctionIndex == PageTravelBase.SelectFunctionIndex.AxialBody)
            {
                if (_pageKbdAxisBody != null)
                {
                    frameKeyboard.Navigate(_pageKbdAxisBody);
                    _pageKbdAxisBody.RefreshKeyBoard(_SelectFunctionIndex);
                }
                return;
            }
            else if (_SelectFunctionIndex == PageTravelBase.SelectFunctionIndex.RecommendCfg)
            {
                if (_pageKbdRecommandCfg != null)
                {
                    frameKeyboard.Navigate(_pageKbdRecommandCfg);
                    _pageKbdRecommandCfg.RefreshKeyBoard(_SelectFunctionIndex);
                }
                return;
            }          
        }

        /// <summary>
        /// 选择并刷新键盘
        /// </summary>
        /// <param name="index"></param>
        public void RefreshKeyboard(PageTravelBase.SelectFunctionIndex index)
        {
            // The index is stored even when no page exists for it. A later refresh, such as one
            // after a profile change, will still try that index.
            _SelectFunctionIndex = index;
            RefreshKeyboard();
        }

        /// <summary>
        /// 切换配置项被激活!
        /// </summary>
        /// <param name="profileID"></param>
        /// <param name="selectedId"></param>
        /// <param name="oldId"></param>
        private void ProfileSelectedChanged(byte profileID, int selectedId, int oldId)
        {
            //如果是可读行程的设备,则从设备里面读取一次!
            if (Device is TgDevice)
            {
                // Travel data is read from the device first, so the refresh below draws values
                // from the newly selected profile.
                TgKeyboard TgKbd = (TgKeyboard)Device;
                if (TgKbd != null)
                {
                    TgKbd.ReadTravelInformation();
                }
            }
            // Invoke runs the refresh on the page's UI thread and blocks the caller until it is
            // done, because the device event may be raised from another thread.
            this.Dispatcher.Invoke(() =>
            {
                RefreshKeyboard();
            });
            
        }

        /// <summary>
        /// 设置游戏的推荐配置
        /// </summary>
        /// <param name="type"></param>
        public void SetGameRecommendProfile(ProfileType type)
        {
            // Only TgDevice devices can apply a game preset. Other devices get no change and no
            // refresh.
            if (Device is TgDevice TgDev)
            {
                // Travel data is read again only when the preset was applied. The keyboard is
                // redrawn in either case.
                if (TgDev.SetRecomendTravel(type))
                {
                    TgKeyboard TgKbd = (TgKeyboard)Device;
                    if (TgKbd != null)
                    {
                        TgKbd.ReadTravelInformation();
                    }
                }

                this.Dispatcher.Invoke(() =>
                {
                    RefreshKeyboard();
                });
            }
        }
    }
}
