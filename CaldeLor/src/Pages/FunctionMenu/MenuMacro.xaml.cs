/*
 * Holds bindable state for a macro page: loop count, run mode, an input-enabled flag and the
 * selected text, each reported through NotifyPropertyChanged.
 */
using BelteTor;
using LangLibrary;
using System.Windows;
using System.Windows.Controls;
using ToolLibrary;

namespace CaldeLor.Pages.FunctionMenu
{
    public class MenuMacro : MenuBase
    {
        /// <summary>
        /// 循环运行次数
        /// </summary>
        private int _loopTime;
        public int LoopTime
        {
            get => _loopTime;
            // LoopTime and EnableInput notify on every set, even with the same value; SelectedText
            // notifies only when the text actually changes.
            set
            {
                _loopTime = value;
                NotifyPropertyChanged("LoopTime");
            }
        }
        /// <summary>
        /// RadioLoop is a public field, not a property, so replacing it raises no change
        /// notification.
        /// </summary>
        public MacroRunMode RadioLoop = new MacroRunMode();
        private bool _enableInput = true;

        public MenuMacro()
        {

        }

        public bool EnableInput
        {
            get => _enableInput;
            set
            {
                _enableInput = value;
                NotifyPropertyChanged("EnableInput");
            }
        }

        private string _selectedText;
        public string SelectedText
        {
            get
            {
                return _selectedText;
            }
            set
            {
                if (value != _selectedText)
                {
                    _selectedText = value;
                    NotifyPropertyChanged("SelectedText");
                }
            }
        }
    }
}
