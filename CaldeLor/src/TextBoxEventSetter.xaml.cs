/*
 * Code-behind for a resource dictionary that forwards text-input events it receives to a static
 * delegate that other code assigns.
 */
using System.Windows;
using System.Windows.Input;

namespace CaldeLor
{
    public partial class TextBoxEventSetter : ResourceDictionary
    {
        public delegate void PreviewTextInputEvent(object sender, TextCompositionEventArgs e);

        /// <summary>
        /// Being static, this is one handler slot for all text boxes. Plain assignment replaces the
        /// previous handler; += combines them.
        /// </summary>
        public static PreviewTextInputEvent PreviewTextInputEve;

        #region 实现文本框事件路由
        private void TextBox_PreviewTextInputEve(object sender, TextCompositionEventArgs e)
        {
            // When nothing is assigned, input passes through unhandled.
            if (PreviewTextInputEve != null)
            {
                PreviewTextInputEve(sender, e);
            }
        }
        #endregion
    }

}
