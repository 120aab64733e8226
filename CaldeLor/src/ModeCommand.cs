using System;
using System.Windows.Input;

namespace CaldeLor
{
    /// <summary>
    /// The Command of the settings radios: sets a mode from the radio's CommandParameter, the
    /// mode's name (UiLibrary.Boxes).
    /// </summary>
    public class ModeCommand : ICommand
    {
        private readonly Action<string> _setMode;

        public ModeCommand(Action<string> setMode)
        {
            _setMode = setMode;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _setMode(parameter as string);
        }
    }
}
