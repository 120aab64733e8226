/*
 * Declares an empty MenuBase page whose constructor does nothing.
 */
namespace CaldeLor.Pages.FunctionMenu
{
    public class MenuSOCD : MenuBase
    {
        public MenuSOCD()
        {
        }
    }
}
