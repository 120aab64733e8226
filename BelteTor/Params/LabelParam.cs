using System;
using System.Windows;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// A key or button label drawn over the product picture (DeviceBase.ListLabelParams).
    /// </summary>
    public class LabelParamBase : NotificationBase
    {
        /// <summary>
        /// The device the label belongs to.
        /// </summary>
        public DeviceBase _deviceBase;

        private string _content;
        private bool _isEnabled = true;
        private bool _isCustom;
        private bool _unstorable;

        public int ID { get; set; }

        public int KeyId { get; set; }

        public string Content
        {
            get { return _content; }
            set { SetValue(ref _content, value); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetValue(ref _isEnabled, value); }
        }

        /// <summary>
        /// The key's assignment differs from the default.
        /// </summary>
        public bool IsCustom
        {
            get { return _isCustom; }
            set { SetValue(ref _isCustom, value); }
        }

        /// <summary>
        /// The assignment cannot be stored in the device's on-board profile.
        /// </summary>
        public bool Unstorable
        {
            get { return _unstorable; }
            set { SetValue(ref _unstorable, value); }
        }

        public string ToolTipUnstorability { get; set; }

        /// <summary>
        /// Text of the assignment, such as a launched program's path.
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// Outline of a key that is not a plain rectangle; null for plain keys.
        /// </summary>
        public string PathData { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Left { get; set; }

        public double Top { get; set; }

        /// <summary>
        /// Shows the assignment param (at list position id) of the key under the text keyString.
        /// </summary>
        public void SetKeyLabelParam(int id, KeyButtonParamBase param, string keyString, DeviceBase device)
        {
            ID = id;
            KeyId = param.KeyId;
            Content = keyString;
            Context = param.Context;
            IsCustom = param.IsCustom;
            IsEnabled = param.IsEnabled;
            _deviceBase = device;
        }

        /// <summary>
        /// Places the label at position, margin inside it on every side.
        /// </summary>
        protected void SetPosition(Rect position, double margin)
        {
            Left = position.Left + margin;
            Top = position.Top + margin;
            Width = Math.Max(0, position.Width - 2 * margin);
            Height = Math.Max(0, position.Height - 2 * margin);
        }
    }

    /// <summary>
    /// Label of a mouse button; colours are "#RRGGBB" strings.
    /// </summary>
    public class ButtonLabelParam : LabelParamBase
    {
        private string _fontColor;
        private Visibility _showUnstorability = Visibility.Hidden;

        public string FontColor
        {
            get { return _fontColor; }
            set { SetValue(ref _fontColor, value); }
        }

        public string LineColor { get; set; }

        public string PointColor { get; set; }

        public string ToolTipForground { get; set; }

        public string ToolTipBackground { get; set; }

        public HorizontalAlignment TextAlign { get; set; }

        /// <summary>
        /// Image of the assignment (pack path).
        /// </summary>
        public string ImgNormal { get; set; }

        public Visibility ShowUnstorability
        {
            get { return _showUnstorability; }
            set { SetValue(ref _showUnstorability, value); }
        }

        #region Turbo, custom and gesture display
        private Visibility _showTurbo = Visibility.Hidden;
        private Visibility _showCustomIcon = Visibility.Hidden;

        public Visibility ShowTurbo
        {
            get { return _showTurbo; }
            set { SetValue(ref _showTurbo, value); }
        }

        public string ToolTipTurbo { get; set; }

        public Visibility ShowCustomIcon
        {
            get { return _showCustomIcon; }
            set { SetValue(ref _showCustomIcon, value); }
        }

        /// <summary> Images of a gesture label: normal, pressed and checked (pack paths). </summary>
        public string ImgPressed { get; set; }

        public string ImgChecked { get; set; }

        public void SetGestureImage(string normal, string pressed, string check)
        {
            ImgNormal = normal;
            ImgPressed = pressed;
            ImgChecked = check;
        }
        #endregion
    }

    /// <summary>
    /// Label of a keyboard key.
    /// </summary>
    public class KeyLabelParam : LabelParamBase
    {
        private bool _isLockWin;
        private double _winLockImageSize;

        public string Description { get; set; }

        public string DisableTip { get; set; }

        /// <summary> Parameter bytes of the key's assignment. </summary>
        public byte[] Data { get; set; }

        public bool IsLockWin
        {
            get { return _isLockWin; }
            set { SetValue(ref _isLockWin, value); }
        }

        /// <summary>
        /// Size of the Win-lock image on the key; 0 shows none.
        /// </summary>
        public double WinLockImageSize
        {
            get { return _winLockImageSize; }
            set { SetValue(ref _winLockImageSize, value); }
        }

        /// <summary>
        /// A plain key at position.
        /// </summary>
        public void SetKeyLabelParam(int id, KeyButtonParamBase param, string keyString, DeviceBase device, double winLockImageSize, double margin, Rect position)
        {
            SetKeyLabelParam(id, param, keyString, device);
            Data = param.Data;
            WinLockImageSize = winLockImageSize;
            PathData = null;
            SetPosition(position, margin);
        }

        /// <summary>
        /// A key drawn with the outline pathData at position.
        /// </summary>
        public void SetKeyLabelParam(int id, KeyButtonParamBase param, string keyString, DeviceBase device, double margin, string pathData, Rect position)
        {
            SetKeyLabelParam(id, param, keyString, device);
            Data = param.Data;
            PathData = pathData;
            SetPosition(position, margin);
        }

        /// <summary>
        /// Takes the text of param's assignment: its context and, as description, its name.
        /// </summary>
        public void GetContextDescription(KeyButtonParamBase param, DeviceBase device)
        {
            Context = param.Context;
            Description = param.Name;
            _deviceBase = device;
        }

        /// <summary>
        /// Same key showing the same assignment in the same state.
        /// </summary>
        public bool Compare(KeyLabelParam param)
        {
            return param != null && KeyId == param.KeyId && Content == param.Content && Context == param.Context
                && IsCustom == param.IsCustom && IsEnabled == param.IsEnabled && Unstorable == param.Unstorable;
        }
    }

    /// <summary>
    /// Label of a key on the travel pages, as the pages that only place the keys read it.
    /// </summary>
    public class TravelLabelParam : LabelParamBase
    {
    }

    /// <summary>
    /// Label of a key on the travel (actuation) pages.
    /// </summary>
    public class KeyTravelLabelParam : TravelLabelParam
    {
        private Visibility _checkMarkVisibility = Visibility.Hidden;
        private bool _bChecked;
        private double _travelValue;

        public KeyTravelLabelParam()
        {
        }

        /// <summary>
        /// The travel label of the key label param, at matrix position matrixId, showing the travel value.
        /// </summary>
        public KeyTravelLabelParam(KeyLabelParam param, int matrixId, byte value)
        {
            ID = param.ID;
            KeyId = param.KeyId;
            Content = param.Content;
            Context = param.Context;
            IsEnabled = param.IsEnabled;
            PathData = param.PathData;
            Width = param.Width;
            Height = param.Height;
            Left = param.Left;
            Top = param.Top;
            _deviceBase = param._deviceBase;
            MatrixId = matrixId;
            SetTravelValue(value);
        }

        /// <summary>
        /// Index of the key in the device's matrix (the key's byte in the travel data).
        /// </summary>
        public int MatrixId { get; set; }

        public Visibility CheckMarkVisibility
        {
            get { return _checkMarkVisibility; }
            set { SetValue(ref _checkMarkVisibility, value); }
        }

        public bool BChecked
        {
            get { return _bChecked; }
            set { SetValue(ref _bChecked, value); }
        }

        /// <summary>
        /// Travel of the key in mm.
        /// </summary>
        public double TravelValue
        {
            get { return _travelValue; }
            set { SetValue(ref _travelValue, value); }
        }

        /// <summary>
        /// Takes the key's byte of the travel data, in steps of 0.1 mm.
        /// </summary>
        public void SetTravelValue(byte value)
        {
            TravelValue = value / 10.0;
        }

        /// <summary>
        /// Travel setting of the key on the Tg keyboards.
        /// </summary>
        public TgTravelKeyParam TgKeyTravelParam { get; set; }

        public byte FunctionId { get; set; }

        /// <summary>
        /// Travel function bound to the key (Hy keyboards).
        /// </summary>
        public HyKeyTravelFunctionIndex BindingType { get; set; }

        public HyKeyParam HyKeyTravelParam { get; set; }

        public string BackColor { get; set; }
    }
}
