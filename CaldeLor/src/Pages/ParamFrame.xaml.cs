/*
 * Serves as the base for titled setting frames that host a ParamModule in frameModule and show an
 * optional tip button. InitControl stores the window and device that subclasses hand to the module
 * they host.
 */
namespace CaldeLor.Pages
{
    using BelteTor;
    using System.Windows;
    using System.Windows.Controls;
    using UiLibrary;

    /// <summary>
    /// ParamFrame.xaml 的交互逻辑
    /// </summary>
    public partial class ParamFrame : NotifyUserControl
    {
        protected MainWindow _mainWindow;
        protected DeviceBase _currentDevice;

        #region Members

        private Visibility _isTipVisible;

        #endregion

        #region Function

        protected virtual void InitControl(MainWindow mainWindow, DeviceBase device, bool showTip)
        {
            _mainWindow = mainWindow;
            _currentDevice = device;

            // The tip button binds to this frame, so IsTipVisible drives its visibility.
            this.btnTip.DataContext = this;
            this.IsTipVisible = (showTip) ? Visibility.Visible : Visibility.Collapsed;
        }

        public ParamModule GetControlModule()
        {
            // Returns null when the frame holds nothing or holds content that is not a
            // ParamModule.
            return this.frameModule.Content as ParamModule;
        }

        /// <summary>
        /// Forwards to the hosted module and does nothing when GetControlModule returns null.
        /// </summary>
        public void SetByProfile()
        {
            ParamModule paramModule = this.GetControlModule();
            if (paramModule != null)
            {
                paramModule.SetByProfile();
            }
        }

        #endregion

        #region Properties

        public Visibility IsTipVisible
        {
            get { return _isTipVisible; }
            set
            {
                this.SetValue<Visibility>(ref _isTipVisible, value, true);
            }
        }

        #endregion
    }
}
