/*
 * Holds the shared state and device calls behind the key-travel pages: the set of selected keys,
 * the single key whose settings are shown, and the routines that turn travel distances into step
 * counts sent to the keyboard. Adding, removing or clearing keys in SelectKeyKeyParams runs
 * SelectKeys_CollectionChanged. That handler asks CheckShowParam for the highest-priority key and
 * assigns it to CurrentShowKeyParam, which raises SelectKeyChanged. SetSingleTrigger and
 * SetRTTrigger read the same selected-key collection, divide each travel by a device step size,
 * and pick a wire format by testing Device against concrete types and interfaces in a fixed order.
 * KeyParam stores raw step counts next to their formatted text, so its Step must be set before its
 * travel values.
 */
using BelteTor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ToolLibrary;

namespace CaldeLor.Pages
{
    /// <summary>
    /// The selection, display and trigger-writing logic is shared by every subclass and works
    /// against whatever Device is assigned. With Device left null, both Set methods send nothing
    /// and return true, and CheckShowParam builds its fallback KeyParam with a null device.
    /// </summary>
    public class PageTravelBase : Page
    {
        public enum SelectFunctionIndex
        {
            Performance = 0,//性能设置
            AxialBody,//轴体
            KeyCalibration,//键程校准
            RecommendCfg,//推荐配置
            None = -1// nothing selected (PageTravelKeyboard's initial value)
        }
        /// <summary>
        /// 触发开关类型
        /// </summary>
        public enum TriggerType
        {
            Normal = 0,//普通触发
            Single = 1,//SOCD单键触发
            RTNormal = 2,//RT普通触发
            RTAdvance = 3,//RT高级触发
        }

        /// <summary>
        /// Read by CheckShowParam, by both Set methods and, through KeyParam.device, by the text
        /// formatting, so it should be assigned before keys are selected.
        /// </summary>
        public DeviceBase Device;
        public delegate void SelectParamChangEvent(KeyParam keyParam);
        /// <summary>
        /// Raised only from the CurrentShowKeyParam setter, and only when a different KeyParam
        /// instance is assigned.
        /// </summary>
        public SelectParamChangEvent SelectKeyChanged;
        /// <summary>
        /// 选中轴体
        /// </summary>
        public delegate void AxisTypeSelectEvevt(AxisParam axisParam);
        /// <summary>
        /// hyohid 当前选中的轴体范围
        /// </summary>
        public static AxisTypeSelectEvevt AxisTypeSelectChanged;
        public delegate void TravelResetEvent();
        public TravelResetEvent TravelReset;
        /// <summary>
        /// Starts at Performance rather than None.
        /// </summary>
        public SelectFunctionIndex CurrentSelectFunc = SelectFunctionIndex.Performance;

        /// <summary>
        /// Each page instance gets its own list holding all four functions.
        /// </summary>
        private List<SelectFunctionIndex> _supportFunc = new List<SelectFunctionIndex>()
        {
            SelectFunctionIndex.Performance,SelectFunctionIndex.AxialBody, SelectFunctionIndex.KeyCalibration, SelectFunctionIndex.RecommendCfg
        };

        /// <summary>
        /// The base getter hands out the field itself, not a copy, so a caller that edits the
        /// returned list changes this page's list; subclasses override it to offer fewer functions.
        /// </summary>
        public virtual List<SelectFunctionIndex> SupportFunctionList
        {
            get
            {
                return _supportFunc;
            }
        }

        public class AxisParam : NotificationBase
        {
            public MagneticAxisType Type;
            private string _axisShortName;

            public string AxisShortName
            {
                get { return _axisShortName; }
                set
                {
                    if (_axisShortName != value)
                    {
                        _axisShortName = value;
                        NotifyPropertyChanged("AxisShortName");
                    }
                }
            }
            private string _axisName;

            public string AxisName
            {
                get { return _axisName; }
                set
                {
                    if (_axisName != value)
                    {
                        _axisName = value;
                        NotifyPropertyChanged("AxisName");
                    }
                }
            }

            /// <summary>
            /// AxisColor and AxisForeColor raise PropertyChanged on every set, even when the colour
            /// is unchanged, unlike the two name properties above.
            /// </summary>
            private System.Windows.Media.Color _axisColor;

            public System.Windows.Media.Color AxisColor
            {
                get { return _axisColor; }
                set
                {
                    _axisColor = value;
                    NotifyPropertyChanged("AxisColor");
                }
            }

            private System.Windows.Media.Color _axisForeColor;

            public System.Windows.Media.Color AxisForeColor
            {
                get { return _axisForeColor; }
                set
                {
                    _axisForeColor = value;
                    NotifyPropertyChanged("AxisForeColor");
                }
            }
        }

        /// <summary>
        /// Holds one key's trigger settings twice: as raw step counts, and as display strings
        /// derived from those counts multiplied by Step when they are set.
        /// </summary>
        public class KeyParam : NotificationBase
        {
            public DeviceBase device;

            public KeyParam(DeviceBase dev)
            {
                this.device = dev;
            }

            /// <summary>
            /// 触发类型
            /// </summary>
            private TriggerType _triggerType = TriggerType.Normal;

            public TriggerType TriggerType
            {
                get { return _triggerType; }
                set
                {
                    if (_triggerType != value)
                    {
                        _triggerType = value;
                        NotifyPropertyChanged("TriggerType");
                    }
                }
            }

            /// <summary>
            /// RT动态初始化范围,单位步长
            /// </summary>
            private short _initTravel = 0;
            /// <summary>
            /// RT按下距离,单位步长
            /// </summary>
            private short _pressedTravel = 0;
            /// <summary>
            /// RT释放速度，单位步长
            /// </summary>
            private short _releaseTravel = 0;

            /// <summary>
            /// TriggerValue is recomputed on every assignment, even when the count is unchanged,
            /// and always uses two decimals, e.g. a count of 40 with Step 0.01 gives "0.40". This
            /// lets a later assignment of the same count refresh the text after Step changes.
            /// </summary>
            public short InitTravel
            {
                get { return _initTravel; }
                set
                {
                    if (_initTravel != value)
                    {
                        _initTravel = value;
                        NotifyPropertyChanged("InitTravel");
                    }
                    TriggerValue = string.Format("{0:f2}", (value * Step));
                }
            }

            /// <summary>
            /// PressValue is refreshed only when the count actually changes. ITgTravelV3 devices
            /// get three decimals, others two: a count of 25 with Step 0.01 gives "0.250" or
            /// "0.25". Changing Step alone does not update the text.
            /// </summary>
            public short PressedTravel
            {
                get { return _pressedTravel; }
                set
                {
                    if (_pressedTravel != value)
                    {
                        _pressedTravel = value;
                        NotifyPropertyChanged("PressedTravel");
                        if (device is ITgTravelV3)
                        {
                            PressValue = string.Format("{0:f3}", value * Step);
                        }
                        else
                        {
                            PressValue = string.Format("{0:f2}", value * Step);
                        }
                    }
                }
            }

            /// <summary>
            /// Uses the same rule as PressedTravel: the text is refreshed only on change, with
            /// three decimals for ITgTravelV3 devices and two otherwise.
            /// </summary>
            public short ReleaseTravel
            {
                get { return _releaseTravel; }
                set
                {
                    if (_releaseTravel != value)
                    {
                        _releaseTravel = value;
                        NotifyPropertyChanged("ReleaseTravel");
                        if (device is ITgTravelV3)
                        {
                            ReleaseValue = string.Format("{0:f3}", value * Step);
                        }
                        else
                        {
                            ReleaseValue = string.Format("{0:f2}", value * Step);
                        }
                    }
                }
            }

            private string _backColor;

            public string BackColor
            {
                get { return _backColor; }
                set
                {
                    if (value != _backColor)
                    {
                        _backColor = value;
                        NotifyPropertyChanged("BackColor");
                    }
                }
            }
            /// <summary>
            /// 范围
            /// </summary>
            public double Step;
            /// <summary>
            /// 按键ID
            /// </summary>
            public short KeyCode;

            private string _triggerValue;

            public string TriggerValue
            {
                get { return _triggerValue; }
                set
                {
                    if (_triggerValue != value)
                    {
                        _triggerValue = value;
                        NotifyPropertyChanged("TriggerValue");
                    }
                }
            }

            private string _pressValue;

            public string PressValue
            {
                get
                {
                    return _pressValue;

                }
                set
                {
                    if (_pressValue != value)
                    {
                        _pressValue = value;
                        NotifyPropertyChanged("PressValue");
                    }
                }
            }

            private string _releaseValue;

            public string ReleaseValue
            {
                get { return _releaseValue; }
                set
                {
                    if (_releaseValue != value)
                    {
                        _releaseValue = value;
                        NotifyPropertyChanged("ReleaseValue");
                    }
                }
            }

            private string _travelTrigger;
            public string TravelTrigger
            {
                get
                {
                    return _travelTrigger;
                }
                set
                {
                    if (_travelTrigger != value)
                    {
                        _travelTrigger = value;
                        NotifyPropertyChanged("TravelTrigger");
                    }
                }
            }
        }

        private ObservableCollection<KeyParam> _selectKeyKeyParams;

        /// <summary>
        /// The setter only swaps the reference; the CollectionChanged handler is attached in the
        /// constructor to the first collection, so a collection assigned here is not hooked up.
        /// </summary>
        public ObservableCollection<KeyParam> SelectKeyKeyParams
        {
            get { return _selectKeyKeyParams; }
            set
            {
                if (_selectKeyKeyParams != value)
                {
                    _selectKeyKeyParams = value;
                }
            }
        }

        /// <summary>
        /// 需要显示的配置参数
        /// </summary>
        private KeyParam _keyParam;

        /// <summary>
        /// Compares by reference, so assigning the instance already shown raises nothing.
        /// </summary>
        public KeyParam CurrentShowKeyParam
        {
            get { return _keyParam; }
            set
            {
                if (_keyParam != value)
                {
                    _keyParam = value;
                    //选中不同的按键，进行数据UI显示
                    if (SelectKeyChanged != null)
                    {
                        SelectKeyChanged(value);
                    }
                }
            }
        }
        /// <summary>
        /// hyohid 当前选中的键程数据
        /// </summary>
        public static HyOHIDCurrentCalibrationDataChanged HyOHIDCalibrationDataChanged;
        /// <summary>
        /// The static field above uses this delegate and is shared by all page instances rather
        /// than held per page.
        /// </summary>
        public delegate void HyOHIDCurrentCalibrationDataChanged(int[] tops, int[] bottoms);

        /// <summary>
        /// 多选按键时
        /// </summary>
        public bool IsMauslSelect = true;

        /// <summary>
        /// The handler must be attached here so that every later Add, Remove or Clear updates the
        /// displayed key.
        /// </summary>
        public PageTravelBase()
        {
            SelectKeyKeyParams = new ObservableCollection<KeyParam>();
            SelectKeyKeyParams.CollectionChanged += SelectKeys_CollectionChanged;
        }
        /// <summary>
        /// Runs on any collection change, including Clear. When the collection ends up empty, the
        /// previously shown KeyParam stays in place.
        /// </summary>
        private void SelectKeys_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<KeyParam> keyParams = sender as ObservableCollection<KeyParam>;
            if (keyParams != null)
            {//多选时显示参数顺序，RT高级优先，RT，独立，普通触发优先级递减
                if (keyParams.Count > 0)
                {
                    KeyParam showParam = CheckShowParam(keyParams);
                    if (showParam != null)
                    {
                        CurrentShowKeyParam = showParam;
                    }
                }
            }

        }
        /// <summary>
        /// 找到需要显示数据的
        /// </summary>
        public KeyParam CheckShowParam(ObservableCollection<KeyParam> keyParams)
        {
            // Fallback returned only when keyParams is empty: a fresh KeyParam with TriggerType
            // Normal and zero travels.
            KeyParam keyParam = new KeyParam(Device);
            ObservableCollection<KeyParam> normals = new ObservableCollection<KeyParam>();
            ObservableCollection<KeyParam> singles = new ObservableCollection<KeyParam>();
            ObservableCollection<KeyParam> rtNormals = new ObservableCollection<KeyParam>();
            ObservableCollection<KeyParam> rtAdvances = new ObservableCollection<KeyParam>();
            // Sorts keys into four buckets by trigger type. The final else catches RTAdvance and
            // also any value outside the first three named members.
            foreach (KeyParam keyparam in keyParams)
            {
                if (keyparam.TriggerType == TriggerType.Normal)
                {
                    normals.Add(keyparam);
                }
                else if (keyparam.TriggerType == TriggerType.Single)
                {
                    singles.Add(keyparam);
                }
                else if (keyparam.TriggerType == TriggerType.RTNormal)
                {
                    rtNormals.Add(keyparam);
                }
                else
                {
                    rtAdvances.Add(keyparam);
                }
            }
            // Priority runs RT advanced, RT normal, single, then normal. The RT buckets yield
            // their first key, the others their last. For example, [Normal A, Single B, Single C]
            // shows C, and [Normal A, RTNormal B, RTAdvance C] shows C.
            if (rtAdvances != null && rtAdvances.Count > 0)
            {
                keyParam = rtAdvances.First();
                return keyParam;
            }
            else if (rtNormals != null && rtNormals.Count > 0)
            {
                keyParam = rtNormals.First();
                return keyParam;
            }
            else if (singles != null && singles.Count > 0)
            {
                keyParam = singles.Last();
                return keyParam;
            }
            else
            {
                if (normals != null && normals.Count > 0)
                {
                    keyParam = normals.Last();
                    return keyParam;
                }
            }
            return keyParam;
        }
        /// <summary>
        /// 设置单点触发
        /// </summary>
        public bool SetSingleTrigger(double travel)
        {
            bool isok = true;
            // The type test is HyOHIDDevice, but the cast is to HyOHIDKeyboard. If Device is not a
            // keyboard, nothing is sent and true is returned. The result of SaveKeysSingleTrigger
            // does not feed into isok.
            if (this.Device is HyOHIDDevice)
            { //单点
                HyOHIDKeyboard dbase = this.Device as HyOHIDKeyboard;
                if (dbase != null)
                {
                    // Each key code is cast to byte, so key ids are expected to fit 0–255.
                    var keyIds = new List<byte>();
                    foreach (PageTravelBase.KeyParam item in this.SelectKeyKeyParams)
                    {
                        keyIds.Add((byte)item.KeyCode);
                    }
                    double travel1 = travel;
                    // Travel is sent in 0.02 steps, rounded to the nearest step so that a
                    // quotient landing just below a whole number in double is not cut short.
                    short fun1 = (short)Math.Round((travel1) / 0.02);
                    dbase.SaveKeysSingleTrigger(keyIds, fun1);
                }
            }
            else if (this.Device is TgKeyboard)
            { //单点
                TgKeyboard dbase = this.Device as TgKeyboard;
                if (dbase != null)
                {
                    var keyIds = new List<byte>();
                    foreach (PageTravelBase.KeyParam item in this.SelectKeyKeyParams)
                    {
                        keyIds.Add((byte)item.KeyCode);
                    }
                    double travel1 = travel;
                    // The interfaces are tested in this order, and the first match wins. A
                    // TgKeyboard that implements none of them sends nothing and returns true.
                    if (dbase is ITgTravel)
                    {
                        // The step count is rounded, not truncated: with a step of 0.05, a travel
                        // of 1.2 gives 24. The byte overload then carries that count as a single
                        // byte.
                        ushort old = (ushort)Math.Round((travel1) / dbase.TgTravelParam.Single_Step);
                        byte fun1 = (byte)old;
                        isok = dbase.SetMultiKeySingleFunction(keyIds.ToArray(), fun1);
                        // The second call is made only when the first returned false, so isok
                        // reflects the last call that ran. The same pattern repeats for V2 and V3.
                        isok = isok || dbase.SetMultiKeySingleFunction(keyIds.ToArray(), fun1);
                    }
                    else if (dbase is ITgTravelV2)
                    {
                        ushort fun1 = (ushort)Math.Round((travel1) / dbase.TgTravelParam.Single_Step);
                        isok = dbase.SetMultiKeySingleFunction(keyIds.ToArray(), fun1);
                        isok = isok || dbase.SetMultiKeySingleFunction(keyIds.ToArray(), fun1);
                    }
                    else if (dbase is ITgTravelV3)
                    {
                        // V3 devices scale the single-trigger travel by RT_Step, not Single_Step.
                        ushort fun1 = (ushort)Math.Round((travel1) / dbase.TgTravelParam.RT_Step);
                        isok = dbase.SetMultiKeySingleFunction(keyIds.ToArray(), fun1);
                        isok = isok || dbase.SetMultiKeySingleFunction(keyIds.ToArray(), fun1);
                    }
                }
            }
            return isok;
        }
        /// <summary>
        /// 设置RT触发方式
        /// </summary>
        public bool SetRTTrigger(double initTravel, double pressTravel, double releaseTravel)
        {
            bool isok = true;
            // Uses the same type test and cast as SetSingleTrigger. A HyOHIDDevice that is not a
            // HyOHIDKeyboard sends nothing and returns true.
            if (Device is HyOHIDDevice)
            {
                HyOHIDKeyboard dbase = Device as HyOHIDKeyboard;
                if (dbase != null)
                {
                    List<byte> keyIds = new List<byte>();
                    foreach (PageTravelBase.KeyParam item in SelectKeyKeyParams)
                    {
                        keyIds.Add((byte)item.KeyCode);
                    }
                    // Press and release use RTTravelStep, while init uses TravelStep. For example,
                    // with both steps at 0.01, init 0.5, press 0.1 and release 0.2 give 50, 10 and
                    // 20. These are packed as 50 | 10<<8 | 20<<16 = 1313330.
                    byte press = (byte)Math.Round(pressTravel / dbase.RTTravelStep);
                    byte release = (byte)Math.Round(releaseTravel / dbase.RTTravelStep);
                    int fun1 = ((byte)Math.Round(initTravel / dbase.TravelStep) & 0xff) | ((press & 0xff) << 8) | ((release & 0xff) << 16);
                    dbase.SaveRTTrigger(keyIds, fun1);
                    // Only this path clears the selection after sending. Clear raises
                    // CollectionChanged with an empty collection, so CurrentShowKeyParam keeps its
                    // last value.
                    SelectKeyKeyParams.Clear();
                }
            }
            else if (Device is TgDevice)
            {
                // The type test above is TgDevice, but the cast is to TgKeyboard. A TgDevice that
                // is not a TgKeyboard skips sending and returns true.
                TgKeyboard dbase = Device as TgKeyboard;
                if (dbase != null)
                {
                    if (Device is ITgTravel)
                    {
                        List<byte> keyIds = new List<byte>();
                        foreach (PageTravelBase.KeyParam item in SelectKeyKeyParams)
                        {
                            keyIds.Add((byte)item.KeyCode);
                        }
                        // ITgTravel packs all three counts, each scaled by RT_Step, into one int
                        // with the same byte layout as the HyOHID path.
                        byte press = (byte)Math.Round(pressTravel / dbase.TgTravelParam.RT_Step);
                        byte release = (byte)Math.Round(releaseTravel / dbase.TgTravelParam.RT_Step);
                        int fun1 = ((byte)Math.Round(initTravel / dbase.TgTravelParam.RT_Step) & 0xff) | ((press & 0xff) << 8) | ((release & 0xff) << 16);
                        isok = dbase.SetMultiKeyRTFunction(keyIds.ToArray(), fun1);
                    }
                    else if (Device is ITgTravelV2 || Device is ITgTravelV3)
                    {
                        var keyIds = new List<byte>();
                        foreach (PageTravelBase.KeyParam item in SelectKeyKeyParams)
                        {
                            keyIds.Add((byte)item.KeyCode);
                        }
                        // V2 and V3 send three separate ushort counts in the order init, press,
                        // release, so a count can exceed 255. Only one call is made, with no
                        // second attempt.
                        ushort press = (ushort)Math.Round(pressTravel / dbase.TgTravelParam.RT_Step);
                        ushort release = (ushort)Math.Round(releaseTravel / dbase.TgTravelParam.RT_Step);
                        ushort init = (ushort)Math.Round(initTravel / dbase.TgTravelParam.RT_Step);
                        ushort[] fun1 = new ushort[] { init, press, release };

                        isok = dbase.SetMultiKeyRTFunction(keyIds.ToArray(), fun1);
                    }
                }
            }
            return isok;
        }


        /// <summary>
        /// Per-key record with its layout position, display text, and whether its top and bottom
        /// readings have been taken; both statuses start false.
        /// </summary>
        public class TravelCaliInformation
        {
            public short KeyId;
            public int BitmapIndex;
            public int Row;
            public int Col;
            public bool BottomStatus = false;
            public bool TopStatus = false;
            public string KeyText;
        }

        public class TgTravelCalibration
        {
            public int KeyId;
            /// <summary>
            /// Starts at 0.
            /// </summary>
            public int CalibrationFlag = 0;
        }

        public class AxisKeyParam
        {
            public int KeyId;
            /// <summary>
            /// Starts at -1 cast to the enum instead of the enum's default of 0.
            /// </summary>
            public MagneticAxisType AxisType = (MagneticAxisType)(-1);
        }
    }
}
