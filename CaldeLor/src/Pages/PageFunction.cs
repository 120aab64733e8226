/*
 * Abstract base for function pages: reports PageIndex.Function as its id and makes subclasses
 * handle language and theme changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using UiLibrary;

namespace CaldeLor.Pages
{
    public abstract class PageFunction : NavigationPage
    {
        /// <summary>
        /// 语言选项改变
        /// </summary>
        public abstract void LanguageChanged();

        protected abstract void ThemeChanged();

        public override PageIndex PageId
        {
            get => PageIndex.Function;
        }
    }
}
