/*
 * Lets the user edit key travel settings for the connected keyboard with a set of sliders and
 * checkboxes: the trigger point, a dead zone, RT values (one shared value, or separate press and
 * release values), and an RT adaptive switch. InitPage sets slider ranges, steps and defaults from
 * whichever device type is present, HyOHIDKeyboard or TgKeyboard. SelectKeyChange shows the stored
 * values of the key picked on the parent travel page. Writes reach the device only on slider
 * mouse-up or on a focused checkbox change, through the parent page's SetRTTrigger or
 * SetSingleTrigger, or straight through IDeadZoneAdjust and IRTAdaptive. After each successful
 * trigger write the keyboard view on PageMnTravel is refreshed. Parent page events are handled
 * only while this page is loaded.
 */
using BelteTor;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageTravelPerformance.xaml 的交互逻辑
    /// </summary>
    public partial class PageTravelPerformance : PageTravelBase
    {
        /// <summary>
        /// Taken once from pageTravel.Device in the constructor. Every device-type branch below
        /// tests this reference, so a device that is neither HyOHIDKeyboard nor TgKeyboard leaves
        /// the sliders as declared.
        /// </summary>
        private DeviceBase _device;
        /// <summary>
        /// The parent travel page. It raises key-selection and reset events, holds the selected
        /// keys, and performs all trigger writes.
        /// </summary>
        private PageTravelBase _pageTravel;
        /// <summary>
        /// Only used to reach PageMnTravel.RefreshKeyboard after a trigger write returns true.
        /// </summary>
        private PageMAFunction _pageMAFunction;
        /// <summary>
        /// Mirrors the device's RT adaptive state. It is false when the device read fails, and it
        /// changes only after a successful SetRTAdapative.
        /// </summary>
        private bool _isRTAdapativeOpen = false;

        /// <summary>
        /// InitializeComponent must run before InitPage, because InitPage writes to the named
        /// sliders and grids it creates.
        /// </summary>
        public PageTravelPerformance(PageTravelBase pageTravel, PageMAFunction pageMAFunction)
        {
            InitializeComponent();
            _device = pageTravel.Device;
            _pageTravel = pageTravel;
            _pageMAFunction = pageMAFunction;
            this.Loaded += PageTravelPerformance_Loaded;
            this.Unloaded += PageTravelPerformance_Unloaded;
            InitPage();
        }

        /// <summary>
        /// Subscribing here and unsubscribing in Unloaded keeps at most one handler pair attached
        /// per load. An unloaded page then no longer reacts to the parent's selection or reset.
        /// </summary>
        private void PageTravelPerformance_Loaded(object sender, RoutedEventArgs e)
        {
            _pageTravel.SelectKeyChanged += SelectKeyChange;
            _pageTravel.TravelReset += TravelAllReset;
        }

        private void PageTravelPerformance_Unloaded(object sender, RoutedEventArgs e)
        {
            _pageTravel.SelectKeyChanged -= SelectKeyChange;
            _pageTravel.TravelReset -= TravelAllReset;
        }

        /// <summary>
        /// 所有按键初始化重置
        /// </summary>
        public void TravelAllReset()
        {
            InitPage();
        }

        /// <summary>
        /// 点击按键选择变化
        /// </summary>
        /// <param name="keyParam"></param>
        public void SelectKeyChange(KeyParam keyParam)
        {
            if (keyParam != null)
            {
                // Single and Normal are handled identically: only the trigger point is shown and
                // both RT checkboxes are cleared.
                if (keyParam.TriggerType == TriggerType.Single)
                {
                    if (_device is HyOHIDKeyboard)
                    {
                        HyOHIDKeyboard hYOHIDKeyboard = _device as HyOHIDKeyboard;
                        if (hYOHIDKeyboard != null)
                        {
                            sldTriggerPoint.Value = keyParam.InitTravel * hYOHIDKeyboard.TravelStep;
                        }
                    }
                    else if (_device is TgKeyboard)
                    {
                        TgKeyboard tgKeyboard = _device as TgKeyboard;
                        if (tgKeyboard != null)
                        {
                            sldTriggerPoint.Value = keyParam.InitTravel * tgKeyboard.TgTravelParam.Global_Step;
                        }
                    }
                    ckbRT.IsChecked = false;
                    cbxDynamicRT.IsChecked = false;
                }
                else if (keyParam.TriggerType == TriggerType.RTNormal)
                {
                    if (_device is HyOHIDKeyboard)
                    {
                        HyOHIDKeyboard hYOHIDKeyboard = _device as HyOHIDKeyboard;
                        if (hYOHIDKeyboard != null)
                        {
                            sldTriggerPoint.Value = keyParam.InitTravel * hYOHIDKeyboard.TravelStep;
                            sldRtNormal.Value = keyParam.ReleaseTravel * hYOHIDKeyboard.RTTravelStep;
                        }
                    }
                    else if (_device is TgKeyboard)
                    {
                        TgKeyboard tgKeyboard = _device as TgKeyboard;
                        if (tgKeyboard != null)
                        {
                            // For TgKeyboard in RT modes, the trigger point is scaled by RT_Step
                            // here, while the Single and Normal branches use Global_Step.
                            sldTriggerPoint.Value = keyParam.InitTravel * tgKeyboard.TgTravelParam.RT_Step;
                            sldRtNormal.Value = keyParam.ReleaseTravel * tgKeyboard.TgTravelParam.RT_Step;
                        }
                    }
                    // Setting ckbRT true raises ckbRT_Checked, which makes gdRT visible.
                    // cbxDynamicRT false keeps the single shared RT slider in view.
                    ckbRT.IsChecked = true;
                    cbxDynamicRT.IsChecked = false;
                }
                else if (keyParam.TriggerType == TriggerType.RTAdvance)
                {
                    if (_device is HyOHIDKeyboard)
                    {
                        HyOHIDKeyboard hYOHIDKeyboard = _device as HyOHIDKeyboard;
                        if (hYOHIDKeyboard != null)
                        {
                            sldTriggerPoint.Value = keyParam.InitTravel * hYOHIDKeyboard.TravelStep;
                            // In the advance mode, press and release have separate sliders, each
                            // scaled from its own stored count.
                            sldRtAdvancePress.Value = keyParam.PressedTravel * hYOHIDKeyboard.RTTravelStep;
                            sldRtAdvanceRelease.Value = keyParam.ReleaseTravel * hYOHIDKeyboard.RTTravelStep;
                        }
                    }
                    else if (_device is TgKeyboard)
                    {
                        TgKeyboard tgKeyboard = _device as TgKeyboard;
                        if (tgKeyboard != null)
                        {
                            sldTriggerPoint.Value = keyParam.InitTravel * tgKeyboard.TgTravelParam.RT_Step;
                            sldRtAdvancePress.Value = keyParam.PressedTravel * tgKeyboard.TgTravelParam.RT_Step;
                            sldRtAdvanceRelease.Value = keyParam.ReleaseTravel * tgKeyboard.TgTravelParam.RT_Step;
                        }
                    }
                    ckbRT.IsChecked = true;
                    cbxDynamicRT.IsChecked = true;
                }
                else if (keyParam.TriggerType == TriggerType.Normal)
                {
                    if (_device is HyOHIDKeyboard)
                    {
                        HyOHIDKeyboard hYOHIDKeyboard = _device as HyOHIDKeyboard;
                        if (hYOHIDKeyboard != null)
                        {
                            sldTriggerPoint.Value = keyParam.InitTravel * hYOHIDKeyboard.TravelStep;
                        }
                    }
                    else if (_device is TgKeyboard)
                    {
                        TgKeyboard tgKeyboard = _device as TgKeyboard;
                        if (tgKeyboard != null)
                        {
                            sldTriggerPoint.Value = keyParam.InitTravel * tgKeyboard.TgTravelParam.Global_Step;
                        }
                    }
                    ckbRT.IsChecked = false;
                    cbxDynamicRT.IsChecked = false;
                }
            }
        }

        #region ========触发行程=============
        private void sldTriggerPoint_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Shows the value with two decimals plus "mm", e.g. 1.5 becomes "1.50mm".
            sldTriggerPoint.Tag = string.Format("{0:f2}mm", sldTriggerPoint.Value);
        }

        /// <summary>
        /// Called from the constructor and on every parent reset. It sets ranges, ticks, default
        /// values and the proportions of the slider bands from the device, then returns the page to
        /// the single-trigger view. The two device branches are parallel, but each reads its limits
        /// from a different source: TravelArray and RTTravel on HyOHIDKeyboard, TgTravelParam on
        /// TgKeyboard.
        /// </summary>
        public void InitPage()
        {
            if (_device is HyOHIDKeyboard)
            {
                // HyO HID键盘
                HyOHIDKeyboard device = _device as HyOHIDKeyboard;
                // 行程设置初始化
                if (device != null)
                {
                    // TravelArray[0] is used as the minimum and TravelArray[1] as the maximum.
                    sldTriggerPoint.Minimum = device.TravelArray[0];
                    sldTriggerPoint.Maximum = device.TravelArray[1];
                    sldTriggerPoint.TickFrequency = device.TravelStep;
                    sldTriggerPoint.LeftTopText = string.Format("{0}", sldTriggerPoint.Minimum);
                    sldTriggerPoint.RightTopText = string.Format("{0}", sldTriggerPoint.Maximum);
                    // The band shares are fixed numbers divided by the travel span. Example: a
                    // span of 0.1 to 4.0 is 3.9, giving left about 0.103, right about 0.128 and
                    // middle about 0.769. The middle share stays non-negative only when the span
                    // is at least 0.9, and GridLength rejects negative or non-finite values.
                    double leftRate = 0.4 / (device.TravelArray[1] - device.TravelArray[0]);
                    double rightRate = 0.5 / (device.TravelArray[1] - device.TravelArray[0]);
                    double middleRate = 1 - leftRate - rightRate;
                    sldTriggerPoint.LeftLimitProportion = new GridLength(leftRate, GridUnitType.Star);
                    sldTriggerPoint.RightLimitProportion = new GridLength(rightRate, GridUnitType.Star);
                    sldTriggerPoint.MiddleLimitProportion = new GridLength(middleRate, GridUnitType.Star);
                    // The stored Dt_dB count times TravelStep gives the starting trigger point in
                    // slider units.
                    sldTriggerPoint.Value = device.KeySensitivities.Dt_dB * device.TravelStep;
                    // 快速启动设置初始化
                    sldRtNormal.Maximum = sldRtAdvancePress.Maximum = sldRtAdvanceRelease.Maximum = device.RTTravel[1];
                    sldRtNormal.Minimum = sldRtAdvancePress.Minimum = sldRtAdvanceRelease.Minimum = device.RTTravel[0];
                    sldRtNormal.TickFrequency = sldRtAdvancePress.TickFrequency = sldRtAdvanceRelease.TickFrequency = device.RTTravelStep;
                    // All three RT sliders start from DefaultSensitivities[1], so switching
                    // between the shared and dynamic views begins from the same value.
                    sldRtNormal.Value = sldRtAdvancePress.Value = sldRtAdvanceRelease.Value = device.DefaultSensitivities[1];
                    // The left band is the default divided by the RT span, and the middle band is
                    // the rest of 1. Example: a default of 0.5 over 0.1 to 2.0 gives 0.5 / 1.9,
                    // about 0.263, and a middle of about 0.737.
                    sldRtNormal.LeftLimitProportion = sldRtAdvancePress.LeftLimitProportion = sldRtAdvanceRelease.LeftLimitProportion = new GridLength(device.DefaultSensitivities[1] / (device.RTTravel[1] - device.RTTravel[0]), GridUnitType.Star);
                    double rightRTRate = 1 - device.DefaultSensitivities[1] / (device.RTTravel[1] - device.RTTravel[0]);
                    sldRtNormal.MiddleLimitProportion = sldRtAdvancePress.MiddleLimitProportion = sldRtAdvanceRelease.MiddleLimitProportion = new GridLength(rightRTRate, GridUnitType.Star);
                }
                // 死区调节
                if (device is IDeadZoneAdjust)
                {
                    IDeadZoneAdjust deadZoneAdjusD = device as IDeadZoneAdjust;
                    sldDeadZone.Minimum = deadZoneAdjusD.MinValue;
                    sldDeadZone.Maximum = deadZoneAdjusD.MaxValue;
                    sldDeadZone.TickFrequency = device.TravelStep;
                    sldDeadZone.Value = deadZoneAdjusD.CurrentValue;
                    sldDeadZone.LeftTopText = string.Format("{0}", sldDeadZone.Minimum);
                    sldDeadZone.RightTopText = string.Format("{0}", sldDeadZone.Maximum);
                    // The left band is 0.1 divided by the dead-zone maximum, e.g. a maximum of 1.0
                    // gives 0.1 left and 0.9 middle. The maximum must be positive for a finite
                    // share.
                    double leftRate = 0.1 / (sldDeadZone.Maximum);
                    double middleRate = 1 - leftRate;
                    sldDeadZone.LeftLimitProportion = new GridLength(leftRate, GridUnitType.Star);
                    sldDeadZone.MiddleLimitProportion = new GridLength(middleRate, GridUnitType.Star);
                    sldDeadZone.RightBottomText = "";
                }
                else
                {
                    // A device without dead-zone support gets a disabled, collapsed slider, so it
                    // cannot be changed.
                    sldDeadZone.IsEnabled = false;
                    spDeadZoneAdjust.Visibility = Visibility.Collapsed;
                }
                // RT自适应设置
                if (device is IRTAdaptive)
                {
                    gdRTAdaptive.Visibility = Visibility.Visible;
                    IRTAdaptive rTAdaptive = device as IRTAdaptive;
                    if (rTAdaptive != null)
                    {
                        bool value = false;
                        // GetRTAdapative reports success through its return value. When it fails,
                        // the switch is shown as off, whatever was written into value.
                        var res = rTAdaptive.GetRTAdapative(ref value);
                        _isRTAdapativeOpen = res ? value : false;
                        ckbRTAdaptive.IsChecked = _isRTAdapativeOpen;
                    }
                }
                else
                {
                    gdRTAdaptive.Visibility = Visibility.Collapsed;
                    // Besides collapsing the grid, the row holding it is set to zero height so it
                    // takes no space.
                    rdRTAdp.Height = new GridLength(0);
                }
                // The checkbox is cleared and gdRT is collapsed explicitly as well. If ckbRT is
                // already false, no Unchecked event fires to hide gdRT.
                ckbRT.IsChecked = false;
                gdRT.Visibility = Visibility.Collapsed;
                ShowRTDynamic(false);
            }
            else if (_device is TgKeyboard)
            {
                // TG键盘
                TgKeyboard tgVSeries = _device as TgKeyboard;
                if(tgVSeries != null)
                {
                    sldTriggerPoint.Minimum = tgVSeries.TgTravelParam.Single_Min;
                    sldTriggerPoint.Maximum = tgVSeries.TgTravelParam.Single_Max;
                    sldTriggerPoint.TickFrequency = tgVSeries.TgTravelParam.Single_Step;
                    sldTriggerPoint.LeftTopText = string.Format("{0}", sldTriggerPoint.Minimum);
                    sldTriggerPoint.RightTopText = string.Format("{0}", sldTriggerPoint.Maximum);
                    double leftRate = 0.4 / (tgVSeries.TgTravelParam.Single_Max - tgVSeries.TgTravelParam.Single_Min);
                    double rightRate = 0.5 / (tgVSeries.TgTravelParam.Single_Max - tgVSeries.TgTravelParam.Single_Min);
                    double middleRate = 1 - leftRate - rightRate;
                    sldTriggerPoint.LeftLimitProportion = new GridLength(leftRate, GridUnitType.Star);
                    sldTriggerPoint.RightLimitProportion = new GridLength(rightRate, GridUnitType.Star);
                    sldTriggerPoint.MiddleLimitProportion = new GridLength(middleRate, GridUnitType.Star);
                    // ITgTravel devices start from GlobalTravel and ITgTravelV2 or V3 devices from
                    // Short_GlobalTravel, both times Single_Step. Any other TgKeyboard keeps the
                    // slider's current value.
                    if(tgVSeries is ITgTravel)
                    {
                        sldTriggerPoint.Value = tgVSeries.TgTravelParam.GlobalTravel * tgVSeries.TgTravelParam.Single_Step;
                    }
                    else if(tgVSeries is ITgTravelV2 || tgVSeries is ITgTravelV3)
                    {
                        sldTriggerPoint.Value = tgVSeries.TgTravelParam.Short_GlobalTravel * tgVSeries.TgTravelParam.Single_Step;
                    }
                    // 快速启动设置初始化
                    sldRtNormal.Maximum = sldRtAdvancePress.Maximum = sldRtAdvanceRelease.Maximum = tgVSeries.TgTravelParam.RT_Max;
                    sldRtNormal.Minimum = sldRtAdvancePress.Minimum = sldRtAdvanceRelease.Minimum = tgVSeries.TgTravelParam.RT_Min;
                    sldRtNormal.TickFrequency = sldRtAdvancePress.TickFrequency = sldRtAdvanceRelease.TickFrequency = tgVSeries.TgTravelParam.RT_Step;
                    // Unlike the HyO branch, release starts from its own default while the shared
                    // and press sliders start from the pressed default.
                    sldRtAdvanceRelease.Value = tgVSeries.TgTravelParam.DefaultRtTravel_Release;
                    sldRtNormal.Value = sldRtAdvancePress.Value = tgVSeries.TgTravelParam.DefaultRtTravel_Pressed;
                    // Here the release default is offset by RT_Min before dividing by the span.
                    // Example: RT_Min 0.01, RT_Max 2.0 and a release of 0.1 give 0.09 / 1.99,
                    // about 0.045, and a middle of about 0.955.
                    sldRtNormal.LeftLimitProportion = sldRtAdvancePress.LeftLimitProportion = sldRtAdvanceRelease.LeftLimitProportion = new GridLength((tgVSeries.TgTravelParam.DefaultRtTravel_Release - tgVSeries.TgTravelParam.RT_Min) / (tgVSeries.TgTravelParam.RT_Max - tgVSeries.TgTravelParam.RT_Min), GridUnitType.Star);
                    double rightRTRate = 1 - (tgVSeries.TgTravelParam.DefaultRtTravel_Release - tgVSeries.TgTravelParam.RT_Min) / (tgVSeries.TgTravelParam.RT_Max - tgVSeries.TgTravelParam.RT_Min);
                    sldRtNormal.MiddleLimitProportion = sldRtAdvancePress.MiddleLimitProportion = sldRtAdvanceRelease.MiddleLimitProportion = new GridLength(rightRTRate, GridUnitType.Star);
                }
                // 死区调节
                if (tgVSeries is IDeadZoneAdjust)
                {
                    IDeadZoneAdjust deadZoneAdjusD = tgVSeries as IDeadZoneAdjust;
                    sldDeadZone.Minimum = deadZoneAdjusD.MinValue;
                    sldDeadZone.Maximum = deadZoneAdjusD.MaxValue;
                    if (tgVSeries is ITgTravelV3)
                    {
                        // ITgTravelV3 devices step the dead zone by twice Single_Step. Others step
                        // it by RT_Step.
                        sldDeadZone.TickFrequency = tgVSeries.TgTravelParam.Single_Step * 2;
                    }
                    else
                    {
                        sldDeadZone.TickFrequency = tgVSeries.TgTravelParam.RT_Step;
                    }
                    // The device reports the dead zone in steps, so it is scaled by RT_Step,
                    // matching the division done when it is written back. The Tag is set right
                    // away so the label shows the value as soon as the page is built.
                    sldDeadZone.Value = deadZoneAdjusD.GetDeadZoneValue() * tgVSeries.TgTravelParam.RT_Step;
                    sldDeadZone.Tag = string.Format("{0:f2}mm", sldDeadZone.Value);
                    sldDeadZone.LeftTopText = string.Format("{0}", sldDeadZone.Minimum);
                    sldDeadZone.RightTopText = string.Format("{0}", sldDeadZone.Maximum);
                    // Same band layout as the HyO branch, but with 0.04 divided by the maximum.
                    double leftRate = 0.04 / (sldDeadZone.Maximum);
                    double middleRate = 1 - leftRate;
                    sldDeadZone.LeftLimitProportion = new GridLength(leftRate, GridUnitType.Star);
                    sldDeadZone.MiddleLimitProportion = new GridLength(middleRate, GridUnitType.Star);
                    sldDeadZone.RightBottomText = "";
                }
                else
                {
                    spDeadZoneAdjust.Visibility = Visibility.Collapsed;
                    sldDeadZone.IsEnabled = false;

                }
                // RT自适应设置
                if (tgVSeries is IRTAdaptive)
                {
                    gdRTAdaptive.Visibility = Visibility.Visible;
                    IRTAdaptive rTAdaptive = tgVSeries as IRTAdaptive;
                    if (rTAdaptive != null)
                    {
                        bool value = false;
                        var res = rTAdaptive.GetRTAdapative(ref value);
                        _isRTAdapativeOpen = res ? value : false;
                        ckbRTAdaptive.IsChecked = _isRTAdapativeOpen;
                    }
                }
                else
                {
                    gdRTAdaptive.Visibility = Visibility.Collapsed;
                    rdRTAdp.Height = new GridLength(0);
                }
                ckbRT.IsChecked = false;
                gdRT.Visibility = Visibility.Collapsed;
                ShowRTDynamic(false);
            }
        }
        #endregion

        #region ========死区调节=============
        private void sldDeadZone_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Two-decimal label, e.g. 0.3 becomes "0.30mm".
            sldDeadZone.Tag = string.Format("{0:f2}mm", sldDeadZone.Value);
        }
        #endregion

        #region ========RT触发=============
        private void sldRtNormal_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ITgTravelV3 devices label the value with three decimals, e.g. 0.25 becomes
            // "0.250mm", while others give "0.25mm".
            if(_device is ITgTravelV3)
            {
                sldRtNormal.Tag = string.Format("{0:f3}mm", sldRtNormal.Value);
            }
            else
            {
                sldRtNormal.Tag = string.Format("{0:f2}mm", sldRtNormal.Value);
            }
        }

        /// <summary>
        /// The view always switches to show gdRT, but the device is written only on a real user
        /// toggle. That means the checkbox has focus, _pageTravel.IsMauslSelect is true and at
        /// least one key is selected. The &amp;&amp; chain stops before SetRTTrigger if any of
        /// these fails, and the shared RT value is sent as both press and release.
        /// </summary>
        private void ckbRT_Checked(object sender, RoutedEventArgs e)
        {
            gdRT.Visibility = Visibility.Visible;
            if (ckbRT.IsFocused &&
                _pageTravel.IsMauslSelect &&
                _pageTravel.SelectKeyKeyParams != null &&
                _pageTravel.SelectKeyKeyParams.Count > 0 &&
                _pageTravel.SetRTTrigger(sldTriggerPoint.Value, sldRtNormal.Value, sldRtNormal.Value))
            {
                // The keyboard view is refreshed only when the write reports success.
                _pageMAFunction.PageMnTravel.RefreshKeyboard();
            }
        }

        /// <summary>
        /// Mirrors ckbRT_Checked: it hides the RT panel and, on a focused user toggle with keys
        /// selected, sends only the trigger point as a single trigger.
        /// </summary>
        private void ckbRT_Unchecked(object sender, RoutedEventArgs e)
        {
            gdRT.Visibility = Visibility.Collapsed;
            if (ckbRT.IsFocused &&
                _pageTravel.IsMauslSelect &&
                _pageTravel.SelectKeyKeyParams != null &&
                _pageTravel.SelectKeyKeyParams.Count > 0 &&
                _pageTravel.SetSingleTrigger(sldTriggerPoint.Value))
            {
                _pageMAFunction.PageMnTravel.RefreshKeyboard();
            }
        }

        private void cbxDynamicRT_Checked(object sender, RoutedEventArgs e)
        {
            ShowRTDynamic(true);
        }

        private void cbxDynamicRT_Unchecked(object sender, RoutedEventArgs e)
        {
            ShowRTDynamic(false);
        }

        /// <summary>
        /// Swaps between the shared RT slider and the separate press and release sliders. It never
        /// writes to the device; the new values are sent on the next slider mouse-up.
        /// </summary>
        public void ShowRTDynamic(bool show)
        {
            if (show)
            {
                gdDynamicRTPress.Visibility = Visibility.Visible;
                gdDynamicRTRelease.Visibility = Visibility.Visible;
                gdNormalRT.Visibility = Visibility.Collapsed;
                if (cbxDynamicRT.IsFocused)
                {
                    // Only on a user toggle are the press and release sliders seeded from the
                    // shared value, so the dynamic view starts where the shared one was.
                    // Programmatic changes from SelectKeyChange keep the per-key values they set.
                    sldRtAdvancePress.Value = sldRtAdvanceRelease.Value = sldRtNormal.Value;
                }
            }
            else
            {
                gdDynamicRTPress.Visibility = Visibility.Collapsed;
                gdDynamicRTRelease.Visibility = Visibility.Collapsed;
                gdNormalRT.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region ========触发位置：触发行程=============
        /// <summary>
        /// Writes happen on mouse-up rather than in ValueChanged, so a drag sends one write instead
        /// of one per step. The mode comes from the checkboxes: RT with dynamic sends separate
        /// press and release, RT alone sends the shared value twice, and otherwise a single trigger
        /// is sent. These slider handlers do not check IsMauslSelect or the selected-key count
        /// themselves.
        /// </summary>
        private void sldTriggerPoint_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ckbRT.IsChecked.Value)
            {
                if (cbxDynamicRT.IsChecked.Value)
                {
                    if (_pageTravel.SetRTTrigger(sldTriggerPoint.Value, sldRtAdvancePress.Value, sldRtAdvanceRelease.Value))
                    {
                        _pageMAFunction.PageMnTravel.RefreshKeyboard();
                    }
                }
                else
                {
                    if (_pageTravel.SetRTTrigger(sldTriggerPoint.Value, sldRtNormal.Value, sldRtNormal.Value))
                    {
                        _pageMAFunction.PageMnTravel.RefreshKeyboard();
                    }
                }
            }
            else
            {
                if (_pageTravel.SetSingleTrigger(sldTriggerPoint.Value))
                {
                    _pageMAFunction.PageMnTravel.RefreshKeyboard();
                }
            }
        }
        #endregion

        #region ========触发位置：RT触发行程=============
        private void sldRtNormal_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The shared RT slider is always sent as both press and release, along with the
            // current trigger point.
            if (_pageTravel.SetRTTrigger(sldTriggerPoint.Value, sldRtNormal.Value, sldRtNormal.Value))
            {
                _pageMAFunction.PageMnTravel.RefreshKeyboard();
            }
        }
        #endregion

        #region ========RT快速启动：按下=============
        /// <summary>
        /// Same three-decimal versus two-decimal label rule as sldRtNormal_ValueChanged.
        /// </summary>
        private void sldRtAdvancePress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_device is ITgTravelV3)
            {
                sldRtAdvancePress.Tag = string.Format("{0:f3}mm", sldRtAdvancePress.Value);
            }
            else
            {
                sldRtAdvancePress.Tag = string.Format("{0:f2}mm", sldRtAdvancePress.Value);
            }
        }
        #endregion

        #region ========RT快速启动：释放=============
        private void sldRtAdvanceRelease_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_device is ITgTravelV3)
            {
                sldRtAdvanceRelease.Tag = string.Format("{0:f3}mm", sldRtAdvanceRelease.Value);
            }
            else
            {
                sldRtAdvanceRelease.Tag = string.Format("{0:f2}mm", sldRtAdvanceRelease.Value);
            }
        }
        #endregion

        #region ========RT快速启动触发行程：按下=============
        /// <summary>
        /// The press and release mouse-up handlers send the same triple, so moving either slider
        /// rewrites both values together with the trigger point.
        /// </summary>
        private void sldRtAdvancePress_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_pageTravel.SetRTTrigger(sldTriggerPoint.Value, sldRtAdvancePress.Value, sldRtAdvanceRelease.Value))
            {
                _pageMAFunction.PageMnTravel.RefreshKeyboard();
            }
        }
        #endregion

        #region ========RT快速启动触发行程：释放=============
        private void sldRtAdvanceRelease_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_pageTravel.SetRTTrigger(sldTriggerPoint.Value, sldRtAdvancePress.Value, sldRtAdvanceRelease.Value))
            {
                _pageMAFunction.PageMnTravel.RefreshKeyboard();
            }
        }
        #endregion

        /// <summary>
        /// Space is marked handled only while one of the two RT checkboxes has focus, and arrow
        /// keys only while one of the five sliders has focus. Other keys and other focus targets
        /// pass through untouched.
        /// </summary>
        private void PageTravelBase_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                if (cbxDynamicRT.IsFocused || ckbRT.IsFocused)
                {
                    e.Handled = true;
                }
            }
            if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                if (sldDeadZone.IsFocused || sldRtAdvancePress.IsFocused || sldRtAdvanceRelease.IsFocused || sldRtNormal.IsFocused || sldTriggerPoint.IsFocused)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Only a focused, user-made toggle reaches the device. The current IsChecked value is
        /// written, and the cached flag follows it only when SetRTAdapative reports success.
        /// </summary>
        private void ckbRTAdaptive_Checked(object sender, RoutedEventArgs e)
        {
            if (ckbRTAdaptive.IsFocused)
            {
                IRTAdaptive adaptive = _device as IRTAdaptive;
                if (adaptive != null)
                {
                    if (adaptive.SetRTAdapative(ckbRTAdaptive.IsChecked.Value))
                    {
                        _isRTAdapativeOpen = ckbRTAdaptive.IsChecked.Value;
                    }
                }
            }
        }

        /// <summary>
        /// 死区调节
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldDeadZone_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // TG键盘
            TgKeyboard tgVSeries = _device as TgKeyboard;
            // The dead zone is written directly through IDeadZoneAdjust rather than through the
            // parent page. Nothing is sent when the device lacks that interface.
            IDeadZoneAdjust deadZoneAdjus = _device as IDeadZoneAdjust;
            // TgKeyboard devices count the dead zone in RT_Step, HyO HID keyboards in TravelStep.
            if (deadZoneAdjus != null && _device is TgKeyboard)
            {
                // Rounded to whole steps. For example, 0.3mm with a step of 0.1 gives 3.
                byte value = (byte)Math.Round(sldDeadZone.Value / tgVSeries.TgTravelParam.RT_Step);
                // tgVSeries cannot be null here, because the condition above already confirmed
                // that _device is a TgKeyboard. The step count has to fit in a byte (0 to 255).
                deadZoneAdjus.SetDeadZoneValue(value);
            }
            else if (deadZoneAdjus != null && _device is HyOHIDKeyboard hyOKeyboard)
            {
                // Same rounding as the TgKeyboard branch, but by TravelStep, e.g. 0.5 with a step
                // of 0.1 gives 5.
                deadZoneAdjus.SetDeadZoneValue((byte)Math.Round(sldDeadZone.Value / hyOKeyboard.TravelStep));
            }
        }
    }
}
