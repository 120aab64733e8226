using System;
using System.Collections.Generic;
using System.Windows;
using ToolLibrary;

namespace BelteTor
{
    /// <summary>
    /// One row of a macro: an event of the byte stream MacroBase parses (EventId 1 mouse buttons,
    /// 2 wheel, 4/5 key down/up, 0x0A-0x0C delays, 0x0D random delay). Mouse rows keep 0x100 plus
    /// the button number in Keycode and the mask of held buttons in KeyState; key rows keep the
    /// usage id. LinkId is the row of the press/release partner, -1 when none.
    /// </summary>
    [Serializable]
    public class MacroData : NotificationBase
    {
        /// <summary> Delay value (DelayParam(value, 0); a random delay is DelayParam(min, max)) </summary>
        [Serializable]
        public class DelayParam
        {
            public uint Delay;
            public uint MaxDelay;

            public DelayParam(uint delay, uint maxDelay)
            {
                Delay = delay;
                MaxDelay = maxDelay;
            }
        }

        private string _name;
        private bool _show;
        private float _delayValue;
        private bool _isDelayVisible;
        private bool _isLinkVisible;
        private bool _isSelected;
        private string _dragColorString;
        private string _hoverColorString;

        public List<DelayParam> listDelay = new List<DelayParam>();

        /// <summary> Constructor (theme: Global.theme) </summary>
        public MacroData(object theme, int eventId, string name)
        {
            EventId = eventId;
            _name = name;
            LinkId = -1;
            _isDelayVisible = eventId >= 0x0A && eventId <= 0x0D;
            SetTheme(theme);
        }

        public int ID { get; set; }
        public int EventId { get; set; }
        public int Keycode { get; set; }
        public bool Keydown { get; set; }
        public int KeyState { get; set; }
        public int LinkId { get; set; }

        public string Name
        {
            get { return _name; }
            set { SetValue(ref _name, value); }
        }

        public bool Show
        {
            get { return _show; }
            set { _show = value; NotifyPropertyChanged(nameof(Show)); }
        }

        public float DelayValue
        {
            get { return _delayValue; }
            set { SetValue(ref _delayValue, value); }
        }

        public Visibility DelayVisible
        {
            get { return _isDelayVisible ? Visibility.Visible : Visibility.Collapsed; }
            set { _isDelayVisible = value == Visibility.Visible; NotifyPropertyChanged(nameof(DelayVisible)); }
        }

        public Visibility LinkVisible
        {
            get { return _isLinkVisible ? Visibility.Visible : Visibility.Collapsed; }
            set { _isLinkVisible = value == Visibility.Visible; NotifyPropertyChanged(nameof(LinkVisible)); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetValue(ref _isSelected, value); }
        }

        public string DragColorString
        {
            get { return _dragColorString; }
            set { SetValue(ref _dragColorString, value); }
        }

        public string HoverColorString
        {
            get { return _hoverColorString; }
            set { SetValue(ref _hoverColorString, value); }
        }

        /// <summary>
        /// Row colours of the theme. The theme is the program's Global.theme, read by its Mode
        /// (UiLibrary.ThemeColorIndex: 1 is Light).
        /// </summary>
        public void SetTheme(object theme)
        {
            object mode = theme?.GetType().GetProperty("Mode")?.GetValue(theme);
            bool isLight = mode != null && Convert.ToInt32(mode) == 1;
            HoverColorString = isLight ? "#FFE5E5E5" : "#FF3C3C3C";
            DragColorString = HoverColorString;
        }
    }
}
