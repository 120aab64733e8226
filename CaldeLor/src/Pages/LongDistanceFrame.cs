/*
 * Builds the collapsible long-distance panel. After the base frame setup, the title and tip are
 * bound to language resources that update on language switches, and the frame shows a
 * LongDistanceModule for the device.
 */
using BelteTor;
using LangLibrary;

namespace CaldeLor.Pages
{
    public class LongDistanceFrame : ParamFrameCollapsible
    {
        public LongDistanceFrame(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            InitializeComponent();
            InitControl(mainWindow, device, showTip, showToggle);
        }

        protected override void InitControl(MainWindow mainWindow, DeviceBase device, bool showTip, bool showToggle)
        {
            base.InitControl(mainWindow, device, showTip, showToggle);

            lbTitle.SetResourceReference(System.Windows.Controls.ContentControl.ContentProperty, "LangKey.LongDistanceMode");
            btnTip.SetResourceReference(UiLibrary.ImageButtonBase.TipStringProperty, "LangKey.LongDistanceModeTip");

            frameModule.Navigate(new LongDistanceModule(mainWindow, device));
        }
    }
}
