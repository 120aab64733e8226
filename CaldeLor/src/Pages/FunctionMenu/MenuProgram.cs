/*
 * Lets a key open a program or file. ReLoad backs up the current button and shows its path. A pick
 * in the dialog becomes function 208 or 209 with the path in Context and goes through SetFunction,
 * and Cancel puts the backup back. The backup is taken only in ReLoad, so after several picks
 * Cancel returns to the button as it was loaded.
 */
using System;
using System.Windows;
using BelteTor;

namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// The detail menu of the function item RunProgram: the key opens the program or file picked
    /// in ProgrammSelectDlg, its path in Context, as MainWindow.VirtualFunctionProc carries it out
    /// (208 starts an .exe, 209 opens any other file or folder).
    /// </summary>
    public partial class MenuProgram : MenuBase
    {
        private const byte FUNCTION_OPEN_APP = 208;
        private const byte FUNCTION_OPEN_FILE = 209;

        public MenuProgram(MainWindow mainWindow, DeviceBase device)
        {
            InitializeComponent();
            InitParam(mainWindow, device);
        }

        public override void ReLoad()
        {
            buttonParamBackup = new KeyButtonParamBase(_currentDevice);
            buttonParamBackup.Copy(_currentDevice.CurrentButton);
            // Any other function shows an empty path.
            bool isProgram = buttonParamBackup.FunctionId == FUNCTION_OPEN_APP || buttonParamBackup.FunctionId == FUNCTION_OPEN_FILE;
            tbProgram.Text = isProgram ? buttonParamBackup.Context : string.Empty;
            btnCancel.IsEnabled = false;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            ProgrammSelectDlg dlg = new ProgrammSelectDlg(tbProgram.Text);
            dlg.Owner = Window.GetWindow(this);
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            KeyButtonParamBase param = new KeyButtonParamBase(_currentDevice);
            param.Copy(_currentDevice.CurrentButton);
            // The extension test ignores case: a path ending in .EXE gives 208, while a document
            // or a folder gives 209.
            param.FunctionId = dlg.ProgrammPath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? FUNCTION_OPEN_APP : FUNCTION_OPEN_FILE;
            // Data is zeroed, and the path travels only in Context.
            param.Data = new byte[5];
            param.Context = dlg.ProgrammPath;
            param.Name = dlg.ProgrammName;
            param.IsCustom = true;
            if (SetFunction(param))
            {
                tbProgram.Text = param.Context;
                btnCancel.IsEnabled = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (SetFunction(buttonParamBackup))
            {
                // ReLoad takes a fresh backup of the restored button and turns Cancel off again.
                ReLoad();
            }
        }
    }
}
