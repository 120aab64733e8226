/*
 * Code-behind for a page that sets a single trigger travel, in millimetres, on the selected keys
 * of a TgDevice. The constructor takes the device from a PageStroke and InitPage loads the slider
 * limits, step and default from the device's TgTravelParam. The slider and the tbkPress text box
 * mirror each other, and a tip appears near the maximum or for very small travel. On OK, the
 * slider value is converted to a step count and written to the keys that the PageStroke reports as
 * selected, and the parent page is refreshed when the write succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using LangLibrary;
using ToolLibrary;
using UiLibrary;
using Microsoft.Win32.SafeHandles;
using System.Windows.Threading;
using BelteTor;
using CaldeLor;

namespace CaldeLor.Pages
{
    /// <summary>
    /// PageSingleTriggerTg.xaml 的交互逻辑
    /// </summary>
    public partial class PageSingleTriggerTg : Page
    {
        /// <summary>
        /// Gates the near-maximum tip in sldStroke_ValueChanged. It is still false when InitPage
        /// assigns the default value, so that change shows no near-maximum tip.
        /// </summary>
        bool _isManual = false;
        PageStroke _pageStroke = null;
        DeviceBase _deviceBase = null;
        TgDevice _tgDevice = null;

        /// <summary>
        /// Leaves _tgDevice null. InitPage and every handler dereference it, so they rely on the
        /// PageStroke constructor.
        /// </summary>
        public PageSingleTriggerTg()
        {
            InitializeComponent();
        }

        public PageSingleTriggerTg(PageStroke pageStroke)
        {
            InitializeComponent();
            _pageStroke = pageStroke;
            _deviceBase = pageStroke.CurrentDevice;
            // The as-cast yields null for a device that is not a TgDevice, and the InitPage call
            // below then fails.
            _tgDevice = _deviceBase as TgDevice;
            InitPage();
        }

        public void InitPage()
        {
            sldStroke.Maximum = _tgDevice.TgTravelParam.Single_Max;
            sldStroke.Minimum = _tgDevice.TgTravelParam.Single_Min;
            sldStroke.TickFrequency = _tgDevice.TgTravelParam.Single_Step;
            sldStroke.Value = _tgDevice.TgTravelParam.DefaultRtTravel_Pressed;
            _isManual = false;
            tbkPress.Text = string.Format("{0:f2}", sldStroke.Value);
            _isManual = true;
            // The initial tip text covers the top 1.0 mm below Single_Max.
            tbkTravelTips.Text = string.Format("{0:f2}~{1:f2}mm", _tgDevice.TgTravelParam.Single_Max - 1.0, _tgDevice.TgTravelParam.Single_Max) + LangLibrary.Language.GetText(LangKey.atLowerSen);
        }

        /// <summary>
        /// 文本框输入限制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbk_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tbk = sender as TextBox;
            if (tbk != null)
            {
                // The selection is read so the candidate text can be built as if the typed text
                // replaced the selected range.
                int startIndex = tbk.SelectionStart;
                int length = tbk.SelectionLength;
                string orgString = tbk.Text;
                string newString = "";

                if (e.Text == ".")
                {
                    if (orgString.IndexOf(".") >= 0)  //已经存在小数点
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    double doubleValue;
                    if (!double.TryParse(e.Text, out doubleValue))  //输入不是数字
                    {
                        e.Handled = true;
                        return;
                    }
                }

                if (length > 0)
                {
                    newString = orgString.Substring(0, startIndex) + e.Text + orgString.Substring(length + startIndex);
                }
                else
                {
                    newString = orgString.Substring(0, startIndex) + e.Text + orgString.Substring(startIndex);
                }

                // This repeats the earlier decimal-point check, so a second "." never reaches the
                // parse step.
                if (orgString.IndexOf(".") >= 0 && e.Text == ".")
                {
                    e.Handled = true;
                    return;
                }
                double d;
                if (double.TryParse(newString, out d))
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }

                // The range check runs last, so its result decides e.Handled. Only 0 to Single_Max
                // is checked while typing, and the lower bound Single_Min is enforced when Enter
                // is pressed.
                if (d >= 0.0 && d <= _tgDevice.TgTravelParam.Single_Max) //范围区间检查
                {
                    e.Handled = false;
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 按下回车校验
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && tbkPress.IsFocused)
            {
                // An empty box becomes Single_Min. The check below then parses it, so pressing
                // Enter on an empty box moves the slider to the minimum.
                if (tbkPress.Text == "")
                {
                    tbkPress.Text = string.Format("{0:f2}", _tgDevice.TgTravelParam.Single_Min);
                    e.Handled = true;
                }

                double d;
                // The text is applied only when it parses and lies in [Single_Min, Single_Max].
                // Otherwise the slider keeps its value and the text stays as typed.
                if (double.TryParse(tbkPress.Text, out d) && d >= _tgDevice.TgTravelParam.Single_Min && d <= _tgDevice.TgTravelParam.Single_Max) //范围区间检查
                {
                    e.Handled = false;
                    sldStroke.Value = double.Parse(tbkPress.Text);
                }
                else
                {
                    e.Handled = true;
                }
            }
        }

        private void sldStroke_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            sldStroke.Tag = string.Format("{0:f2}mm", sldStroke.Value);
            tbkPress.Text = string.Format("{0:f2}", sldStroke.Value);

            // The near-maximum case is tested first. For example, with Single_Max 4.0 any value
            // from 3.0 up shows the 3.20~4.00mm tip once _isManual is true, and the 0.1–0.5
            // small-travel tip is checked only after that.
            if (sldStroke.Value >= _tgDevice.TgTravelParam.Single_Max - 1.0 && _isManual)
            {
                tbkTravelTips.Text = string.Format("{0:f2}~{1:f2}mm", _tgDevice.TgTravelParam.Single_Max - 0.8, _tgDevice.TgTravelParam.Single_Max) + LangLibrary.Language.GetText(LangKey.atLowerSen);
                gridTravelTips.Visibility = Visibility.Visible;
            }
            else if (sldStroke.Value >= 0.1 && sldStroke.Value <= 0.5)
            {
                tbkTravelTips.Text = LangLibrary.Language.GetText(LangKey.smallTravel);
                gridTravelTips.Visibility = Visibility.Visible;
            }
            else
            {
                gridTravelTips.Visibility = Visibility.Collapsed;
            }
        }

        private void btnResetSld_Click(object sender, RoutedEventArgs e)
        {
            // Setting Value raises sldStroke_ValueChanged, which updates the text box and tips.
            sldStroke.Value = _tgDevice.TgTravelParam.DefaultRtTravel_Pressed;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnSetOk_Click(object sender, RoutedEventArgs e)
        {
            // When no keys are selected the method returns without writing anything.
            List<byte> li = _pageStroke.GetSelectKeys();
            if (li.Count == 0)
            {
                return;
            }
            // The travel is sent as a count of steps. For example, 1.5 mm with a step of 0.1 gives
            // 15.
            ushort stroke = (ushort)Math.Round(sldStroke.Value / _tgDevice.TgTravelParam.Single_Step);
            bool writeOk = false;
            if (_tgDevice is ITgTravel)
            {
                 writeOk = _tgDevice.SetMultiKeySingleFunction(li.ToArray(), (byte)stroke);
                 // Because of the short-circuit ||, the second write happens only when the first
                 // returned false.
                 writeOk = writeOk || _tgDevice.SetMultiKeySingleFunction(li.ToArray(), (byte)stroke);//写2次应对写太快返回bug
            }

            else if (_tgDevice is ITgTravelV2 || _tgDevice is ITgTravelV3)
            {
                // V2 and V3 devices take the step count as a ushort, while ITgTravel devices
                // receive it narrowed to a byte.
                writeOk =_tgDevice.SetMultiKeySingleFunction(li.ToArray(), stroke);
                writeOk = writeOk || _tgDevice.SetMultiKeySingleFunction(li.ToArray(), stroke);
            }

            if (writeOk)
            {
                // The cast below requires _pageStroke to be a PageTgTravel at this point.
                _pageStroke.ReloadKeyboardInformation();
                ((PageTgTravel)_pageStroke).ShowNotIncludeKeyString();
            }
        }
    }
}
