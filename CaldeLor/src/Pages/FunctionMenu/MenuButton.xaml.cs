/*
 * Declares a menu button type that derives from MenuBase and adds only an empty parameterless
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

using LangLibrary;


using BelteTor;


namespace CaldeLor.Pages.FunctionMenu
{
    /// <summary>
    /// MenuButton.xaml 的交互逻辑
    /// </summary>
    public class MenuButton : MenuBase
    {
        public MenuButton()
        {

        }
    }
}
