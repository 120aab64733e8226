/*
 * Shows any value's text form in a WPF message box, via an extension method.
 */
using System.Windows;

namespace CaldeLor
{
    public static class CTest
    {
        public static void ShowMsg<T>(this T t)
        {
            MessageBox.Show(string.Format("T = {0}", t));
        }
    }
}
