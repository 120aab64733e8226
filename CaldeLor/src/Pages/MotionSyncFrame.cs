/*
 * Builds the collapsible motion-sync panel. After the base frame setup, the title and tip are
 * bound to language resources that follow language switches, and the frame shows a
 * MotionSyncModule for the device.
 */
using BelteTor;
using LangLibrary;
using UiLibrary;

namespace CaldeLor.Pages
{
    public class MotionSyncFrame : ParamFrameCollapsible
    {
        public MotionSyncFrame(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            InitializeComponent();
            InitControl(mainWindow, device, showTip, showToggle);
        }

        protected override void InitControl(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            base.InitControl(mainWindow, device, showTip, showToggle);

            lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.MotionSync");
            btnTip.SetResourceReference(UiLibrary.ImageButtonBase.TipStringProperty, "LangKey.MotionSyncTip");

            frameModule.Navigate(new MotionSyncModule(mainWindow, device));
        }
    }
}
