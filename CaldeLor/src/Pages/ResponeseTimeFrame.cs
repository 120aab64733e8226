/*
 * Builds the collapsible response-time panel. After the base frame setup, the title and tip are
 * bound to language resources that follow language switches, and the frame shows a
 * ResponeseTimeModule for the device.
 */
using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages
{
    public class ResponeseTimeFrame : ParamFrameCollapsible
    {
        public ResponeseTimeFrame(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            InitializeComponent();
            InitControl(mainWindow, device, showTip, showToggle);
        }

        protected override void InitControl(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            base.InitControl(mainWindow, device, showTip, showToggle);

            lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.ResponseTime");
            btnTip.SetResourceReference(UiLibrary.ImageButtonBase.TipStringProperty, "LangKey.ResponseTimeTip");

            frameModule.Navigate(new ResponeseTimeModule(mainWindow, device));
        }

    }
}
