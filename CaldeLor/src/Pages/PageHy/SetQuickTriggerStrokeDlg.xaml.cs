using System.Windows;
using LangLibrary;

namespace CaldeLor.Pages.PageHy
{
    /// <summary>
    /// Picks the quick-trigger keys on the PageVirtualKeyboard below it; PageStrokeHy reads the
    /// picks from the keyboard page and saves them when the window has closed with DlgResult.
    /// </summary>
    public partial class SetQuickTriggerStrokeDlg : Window
    {
        public bool DlgResult;

        private PageVirtualKeyboard _virtualKeyboard;

        public SetQuickTriggerStrokeDlg(PageVirtualKeyboard pageVirtualKeyboard)
        {
            InitializeComponent();
            _virtualKeyboard = pageVirtualKeyboard;
            btnSelectAll.Content = LangLibrary.Language.GetText(LangKey.All);
            btnCancel.Content = LangLibrary.Language.GetText(LangKey.Cancel);
            btnOK.Content = LangLibrary.Language.GetText(LangKey.OK);
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            _virtualKeyboard.SelectAllKey();
        }

        private void btnCancelAll_Click(object sender, RoutedEventArgs e)
        {
            _virtualKeyboard.CancelSelectAll();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = false;
            Close();
        }

        private void btnSetOk_Click(object sender, RoutedEventArgs e)
        {
            DlgResult = true;
            Close();
        }
    }
}
