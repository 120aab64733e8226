/*
 * Declares a page type deriving from NavigationPage that adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace CaldeLor.Pages
{
    public class PageKeyTravel : NavigationPage
    {
        public PageKeyTravel()
        {
        }
    }
}
