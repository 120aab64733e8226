/*
 * Builds a collapsible settings frame titled from the "LangKey.MouseProperties" resource that
 * hosts a MousePropertyModule page. The constructor runs InitializeComponent and then InitControl.
 */
using BelteTor;
using System.Windows;

namespace CaldeLor.Pages
{
    public class MousePropertyFrame : ParamFrameCollapsible
    {
        public MousePropertyFrame(MainWindow mainWindow,DeviceBase device, bool showTip,bool showToggle)
        {
            InitializeComponent();
            InitControl(mainWindow,device, showTip, showToggle);
        }

        protected override void InitControl(MainWindow mainWindow,DeviceBase device, bool showTip, bool showToggle)
        {
            // The base setup runs first, with the same arguments, before this override sets the
            // title and loads the page.
            base.InitControl(mainWindow,device, showTip, showToggle);
            this.lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.MouseProperties");
            // Unlike the report-rate frame, this module is created without the window or the
            // device.
            frameModule.Navigate(new MousePropertyModule());
        }
    }
}
