using System;
using ToolLibrary;

namespace CaldeLor
{
    /// <summary>
    /// Backs a macro delay editor in which the delay mode picks whether a fixed custom delay or a
    /// random range applies. Each number is kept both as its typed text and as its parsed double.
    /// Setting Mode re-derives the enable flags and the label opacity, whose getters read _mode
    /// directly, so their setters serve only to raise notifications. The two range strings clamp
    /// against each other so that the minimum never exceeds the maximum.
    /// </summary>
    public class MacroDelayMode : NotificationBase
    {
        double _delayValue;
        string _delayString;

        double _randomMaxValue;
        string _randomMaxString;
        double _randomMinValue;
        string _randomMinString;

        DelayModeIndex _mode;
        bool _enableInput;
        bool _enableRandom;

        double _labelOpacity;

        public MacroDelayMode()
        {
            Mode = DelayModeIndex.None;
            DelayString = "10";
            // Max is set before min: with min still 0, the value 500 is kept, and then 10 passes
            // the check against 500.
            RandomMaxString = "500";
            RandomMinString = "10";
        }

        public double DelayValue { get => _delayValue; set => SetValue(ref _delayValue, value); }

        public string DelayString
        {
            get => _delayString;
            set
            {
                // The text is stored even when it fails to parse; the value then falls back to 10
                // and the exception is passed on to the caller.
                SetValue(ref _delayString, value);
                try
                {
                    DelayValue = Convert.ToDouble(value);
                }
                catch (Exception err)
                {
                    DelayValue = 10;
                    throw err;
                }
            }
        }

        public double RandomMaxValue { get => _randomMaxValue; set => SetValue(ref _randomMaxValue, value); }

        public string RandomMaxString
        {
            get => _randomMaxString;
            set
            {
                try
                {
                    RandomMaxValue = Convert.ToDouble(value);
                    // A maximum below the minimum is raised to it and the text is rewritten; for
                    // example, min 10 and input "5" give 10 and "10". Unparseable text is kept as
                    // typed, with the value reset to 500.
                    if (RandomMinValue > RandomMaxValue) { RandomMaxValue = RandomMinValue; }
                    _randomMaxString = RandomMaxValue.ToString();
                }
                catch
                {
                    _randomMaxString = value;
                    RandomMaxValue = 500;
                }
                NotifyPropertyChanged("");
            }
        }

        public double RandomMinValue { get => _randomMinValue; set => SetValue(ref _randomMinValue, value); }

        public string RandomMinString
        {
            get => _randomMinString;
            set
            {
                try
                {
                    RandomMinValue = Convert.ToDouble(value);
                    // Likewise, a minimum above the maximum is lowered to it: with max 500, input
                    // "800" becomes 500.
                    if (RandomMinValue > RandomMaxValue) { RandomMinValue = RandomMaxValue; }
                    _randomMinString = RandomMinValue.ToString();
                }
                catch
                {
                    _randomMinString = value;
                    _randomMinValue = 10;
                }
                NotifyPropertyChanged("");
            }
        }

        public DelayModeIndex Mode
        {
            get => _mode;
            set
            {
                SetValue(ref _mode, value);
                // Custom enables the delay input, while Random enables the range inputs and full
                // label opacity; any other mode leaves both off at opacity 0.3.
                EnableInput = (DelayModeIndex.Custom == _mode);
                EnableRandom = (DelayModeIndex.Random == _mode);
                LabelOpacity = (DelayModeIndex.Random == _mode) ? 1 : 0.3;
            }
        }

        public bool EnableInput
        {
            get { return (DelayModeIndex.Custom == _mode); }
            set => SetValue(ref _enableInput, value);
        }

        public bool EnableRandom
        {
            get { return (DelayModeIndex.Random == _mode); }
            set => SetValue(ref _enableRandom, value);
        }

        public double LabelOpacity { get { return (DelayModeIndex.Random == _mode) ? 1 : 0.3; } set => SetValue(ref _labelOpacity, value); }
    }

}
