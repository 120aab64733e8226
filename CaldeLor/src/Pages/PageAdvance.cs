/*
 * Abstract navigation page with an empty, overridable Callback for returning to the main page.
 */
using BelteTor;

namespace CaldeLor.Pages
{
    public abstract class PageAdvance : NavigationPage
    {
        /// <summary>
        /// 子界面与主界面的回调，需要从子界面返回主界面时调用
        /// </summary>
        public virtual void Callback() { }
    }
}
